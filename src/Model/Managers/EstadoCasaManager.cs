/*
 * Maps the estadocasa table to EstadoCasaDTO objects through Master_Manager.DataBase. The readers
 * run SELECT queries and read column 0 as id and column 1 as nombre, so they depend on that column
 * order. loadData replaces the table's contents with a DELETE followed by one multi-row INSERT.
 */
using System;
using SolraRix.Model.DTO;
using System.Data;

namespace SolraRix.Model.Managers
{
    public class EstadoCasaManager : Manager
    {
        public EstadoCasaManager()
        {
        }

        public EstadoCasaDTO[] GetData()
        {

            // ORDER BY id keeps the returned array sorted by id; the cast to long throws if the
            // database returns id as another numeric type.
            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT * FROM estadocasa ORDER BY id;").Rows;
            EstadoCasaDTO[] returnedData = new EstadoCasaDTO[filas.Count];

            int i = 0;
            foreach(DataRow fila in filas){
                returnedData[i] = new EstadoCasaDTO();
                returnedData[i].id = (long)fila.ItemArray[0];
                returnedData[i].nombre = (string)fila.ItemArray[1];

                i++;
            }

            return returnedData;
        }

        public EstadoCasaDTO GetData(long id)
        {

            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT * FROM estadocasa WHERE id=" + id.ToString() + ";").Rows;
            EstadoCasaDTO returnedData;

            // An id with no matching row gives null rather than an exception.
            if (filas.Count == 0)
            {
                returnedData = null;
            }
            else
            {
                returnedData = new EstadoCasaDTO();
                returnedData.id = (long)filas[0].ItemArray[0];
                returnedData.nombre = (string)filas[0].ItemArray[1];
            }

            return returnedData;
        }

        internal void loadData(EstadoCasaDTO[] casas)
        {
            // An empty array returns before the DELETE runs, so the table keeps its old rows.
            if (casas.Length == 0)
            {
                return;
            }

            // The first tuple opens the VALUES list and each later one is appended after a comma,
            // e.g. two DTOs give VALUES(1,'a'), (2,'b');
            string query = "INSERT INTO estadocasa(id, nombre) VALUES(" + casas[0].id + ",'" + EscapeSql(casas[0].nombre) + "')";

            for (int i = 1; i < casas.Length; i++)
            {
                query += ", (" + casas[i].id + ",'" + EscapeSql(casas[i].nombre) + "')";
            }

            query += ";";

            // Deleting first means the table ends up holding only the rows passed in.
            Master_Manager.DataBase.set_Query("DELETE FROM estadocasa;");
            Master_Manager.DataBase.set_Query(query);
        }

        internal long[] loadIdFromDB()
        {
            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT id FROM estadocasa ORDER BY id;").Rows;
            long[] returnedValue = new long[filas.Count];

            int i = 0;
            foreach(DataRow fila in filas)
            {
                returnedValue[i] = (long)fila.ItemArray[0];
                i++;    
            }

            return returnedValue;
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote so a name stays inside its SQL string literal, e.g. it's
            // becomes it''s.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
