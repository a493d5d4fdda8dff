/*
 * Reads and replaces rows of the extras table through Master_Manager.DataBase, mapping each row to
 * an ExtrasDTO holding id and nombre. Lookups fetch all rows, one id, or a list of ids. loadData
 * replaces the whole table with a given array, and loadIdFromDB returns the stored ids in
 * ascending order.
 */
using System;
using System.Data;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
    public class ExtrasManager : Manager
    {
        public ExtrasManager()
        {

        }

        public ExtrasDTO[] GetData()
        {
            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT * FROM extras ORDER BY id;").Rows;
            ExtrasDTO[] returnedData = new ExtrasDTO[filas.Count];

            int i = 0;
            foreach (DataRow fila in filas)
            {
                returnedData[i] = new ExtrasDTO();
                returnedData[i].id = (long)fila.ItemArray[0];
                returnedData[i].nombre = (string)fila.ItemArray[1];

                i++;
            }

            return returnedData;
        }

        public ExtrasDTO GetData(long id)
        {
            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT * FROM extras WHERE id=" + id.ToString() + ";").Rows;
            ExtrasDTO returnedData;

            if (filas.Count == 0)
            {
                returnedData = null;
            }
            else
            {
                returnedData = new ExtrasDTO();
                returnedData.id = (long)filas[0].ItemArray[0];
                returnedData.nombre = (string)filas[0].ItemArray[1];
            }

            return returnedData;
        }

        /// <summary>
        /// Returns the extras whose ids appear in the array, in whatever order the database returns
        /// them. Ids with no row are skipped, so the result can be shorter than the input, and a
        /// repeated id still matches its row only once.
        /// </summary>
        public ExtrasDTO[] GetData(long[] id)
        {
            if (id.Length == 0)
            {
                return new ExtrasDTO[0];
            }

            // WHERE 0 is false, so only the OR terms select rows; for example, ids {3, 5} build
            // "SELECT * FROM extras WHERE 0 OR id=3  OR id=5;".
            string query = "SELECT * FROM extras WHERE 0";
            for (int counter = 0; counter < id.Length; counter++)
            {
                query = query + " OR id=" + id[counter].ToString();

                if (counter != (id.Length - 1))
                {
                    query += ' ';
                }
            }

            query = query + ";";

            DataRowCollection filas = Master_Manager.DataBase.LoadData(query).Rows;

            if (filas.Count == 0)
            {
                return new ExtrasDTO[0];
            }

            ExtrasDTO[] extras = new ExtrasDTO[filas.Count];

            for (int counter = 0; counter < filas.Count; counter++)
            {
                extras[counter] = new ExtrasDTO();
                extras[counter].id = (long)filas[counter].ItemArray[0];
                extras[counter].nombre = (string)filas[counter].ItemArray[1];
            }

            return extras;
        }

        /// <summary>
        /// Replaces the table's contents with the given array. An empty array returns early and
        /// leaves the existing rows in place.
        /// </summary>
        internal void loadData(ExtrasDTO[] extras)
        {
            if (extras.Length == 0)
            {
                return;
            }

            string query = "INSERT INTO extras(id, nombre) VALUES(" + extras[0].id + ",'" + EscapeSql(extras[0].nombre) + "')";

            for (int i = 1; i < extras.Length; i++)
            {
                query += ", (" + extras[i].id + ",'" + EscapeSql(extras[i].nombre) + "')";
            }

            query += ";";

            // The delete runs only once the insert text is built and immediately before it, so the
            // table is cleared only when there is something to insert.
            Master_Manager.DataBase.set_Query("DELETE FROM extras;");
            Master_Manager.DataBase.set_Query(query);
        }

        /// <summary>
        /// Returns all stored ids in ascending order, or an empty array when the table is empty.
        /// </summary>
        internal long[] loadIdFromDB()
        {
            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT id FROM extras ORDER BY id;").Rows;
            long[] returnedValue = new long[filas.Count];

            int i = 0;
            foreach (DataRow fila in filas)
            {
                returnedValue[i] = (long)fila.ItemArray[0];
                i++;
            }

            return returnedValue;
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted literal; null stays null, which the
        /// concatenation in loadData turns into ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
