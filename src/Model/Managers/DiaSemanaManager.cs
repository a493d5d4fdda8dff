/*
 * Reads the diasemana table into DiaSemanaDTO objects through Master_Manager.DataBase, either all
 * rows ordered by id or a single row by id.
 */
using System.Data;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
    public class DiaSemanaManager : Manager
    {

        public DiaSemanaManager()
        {
        }

        /// <summary>
        /// Returns all rows in id order, or an empty array for an empty table. A NULL nombre throws
        /// InvalidCastException because it is cast straight to string.
        /// </summary>
        public DiaSemanaDTO[] GetData()
        {
            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT * FROM diasemana ORDER BY id;").Rows;
            DiaSemanaDTO[] returnedData = new DiaSemanaDTO[filas.Count];

            int i=0;
            foreach(DataRow fila in filas)
            {
                returnedData[i] = new DiaSemanaDTO();
                returnedData[i].id = (long)fila.ItemArray[0];
                returnedData[i].nombre = (string)fila.ItemArray[1];

                i++;
            }

            return returnedData;
        }

        /// <summary>
        /// Returns null when no row has the id; otherwise maps the first row.
        /// </summary>
        public DiaSemanaDTO GetData(long id)
        {
            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT * FROM diasemana WHERE id=" + id.ToString() + ";").Rows;
            DiaSemanaDTO returnedData;

            if (filas.Count == 0)
            {
                returnedData = null;
            }
            else
            {
                returnedData = new DiaSemanaDTO();
                returnedData.id = (long)filas[0].ItemArray[0];
                returnedData.nombre = (string)filas[0].ItemArray[1];
            }

            return returnedData;
        }
    }
}
