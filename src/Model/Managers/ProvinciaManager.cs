using System;
using System.Data;
using System.Linq;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
    /// <summary>
    /// Provée los servicios básicos del o los ProvinciaDTO de la aplicación
    /// </summary>
    public class ProvinciaManager: Manager
    {
        /// <summary>
        /// Constructor vacio
        /// </summary>
        public ProvinciaManager():base() { }

        /// <summary>
        /// Obtiene todos los datos del ProvinciaDTO
        /// </summary>
        /// <returns>Retorna un array con todos los datos existentes del ProvinciaDTO</returns>
        public ProvinciaDTO[] GetData()
        {
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "SELECT Provincia.id, Provincia.nombre from Provincia ORDER BY Provincia.nombre"
                ).Rows;

            ProvinciaDTO[] provincias = new ProvinciaDTO[drs.Count];
            int i = 0;
            foreach (DataRow dr in drs)
            {
                provincias[i] = new ProvinciaDTO();
                provincias[i].id = (long)dr.ItemArray[0];
                provincias[i].nombre = (string)dr.ItemArray[1];
                // -1 marks that this query does not count houses, unlike the GetData_Ventas
                // family, which fills a real count.
                provincias[i].cantidad_casas = -1;

                i++;
            }
            return provincias;
        }

        /// <summary>
        /// Obtiene todos los datos del ProvinciaDTO
        /// </summary>
        /// <param name="id">El Id de la provincia deseada</param>
        /// <returns>Retorna los datos de la ProvinciaDTO con el id correspondiente</returns>
        public ProvinciaDTO GetData(long id)
        {
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "SELECT Provincia.id, Provincia.nombre from Provincia WHERE Provincia.id = " + 
                id.ToString()+
                " ORDER BY Provincia.nombre"
                ).Rows;

            // An unknown id gives null rather than an empty DTO.
            if (drs.Count == 0)
                return null;
            
            ProvinciaDTO provincia = new ProvinciaDTO();
            provincia.id = (long)drs[0].ItemArray[0];
            provincia.nombre = (string)drs[0].ItemArray[1];
            provincia.cantidad_casas = -1;

            return provincia;
        }

        /// <summary>
        /// Obtiene todos los datos del ProvinciaDTO que tengan casas en venta
        /// </summary>
        /// <returns>Retorna un array con todos los datos existentes del ProvinciaDTO</returns>
        public ProvinciaDTO[] GetData_Ventas()
        {
            // The inner join drops provinces with no matching house. Only provinces with at least
            // one shown, for-sale house expiring after today appear. cantidad_casas is that
            // per-province count. A house expiring today is left out because the comparison is
            // strict.
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "select distinct(Provincia.id), Provincia.nombre, count(*) as \"cantidad_casas\" "+
                "from (Provincia "+
                "inner join Casa on Casa.id_provincia = Provincia.id and Casa.mostrar = 1 and Casa.vende = 1 and Casa.fecha_vencimiento > '" +
                Utils.ConvertDateTimeToDateBD(DateTime.Today) +
                "') group by Provincia.id ORDER BY Provincia.nombre"
                ).Rows;

            ProvinciaDTO[] provincias = new ProvinciaDTO[drs.Count];
            int i = 0;
            foreach (DataRow dr in drs)
            {
                provincias[i] = new ProvinciaDTO();
                provincias[i].id = (long)dr.ItemArray[0];
                provincias[i].nombre = (string)dr.ItemArray[1];
                // count(*) is read as long, so any other integer type coming back from the
                // database would make this unboxing throw.
                provincias[i].cantidad_casas = (long)dr.ItemArray[2];

                i++;
            }
            return provincias;
        }

        /// <summary>
        /// Obtiene todos los datos del ProvinciaDTO que tengan casas en renta
        /// </summary>
        /// <returns>Retorna un array con todos los datos existentes del ProvinciaDTO</returns>
        public ProvinciaDTO[] GetData_Rentas()
        {
            // Same query as the sales version, filtered on Casa.renta instead of Casa.vende.
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "select distinct(Provincia.id), Provincia.nombre, count(*) as \"cantidad_casas\" " +
                "from (Provincia " +
                "inner join Casa on Casa.id_provincia = Provincia.id and Casa.mostrar = 1 and Casa.renta = 1 and Casa.fecha_vencimiento > '" +
                Utils.ConvertDateTimeToDateBD(DateTime.Today) +
                "') group by Provincia.id ORDER BY Provincia.nombre"
                ).Rows;

            ProvinciaDTO[] provincias = new ProvinciaDTO[drs.Count];
            int i = 0;
            foreach (DataRow dr in drs)
            {
                provincias[i] = new ProvinciaDTO();
                provincias[i].id = (long)dr.ItemArray[0];
                provincias[i].nombre = (string)dr.ItemArray[1];
                provincias[i].cantidad_casas = (long)dr.ItemArray[2];

                i++;
            }
            return provincias;
        }

        /// <summary>
        /// Obtiene todos los datos del ProvinciaDTO que tengan casas en Permuta
        /// </summary>
        /// <returns>Retorna un array con todos los datos existentes del ProvinciaDTO</returns>
        public ProvinciaDTO[] GetData_Permuta()
        {
            // Same query as the sales version, filtered on Casa.permuta instead of Casa.vende.
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "select distinct(Provincia.id), Provincia.nombre, count(*) as \"cantidad_casas\" " +
                "from (Provincia " +
                "inner join Casa on Casa.id_provincia = Provincia.id and Casa.mostrar = 1 and Casa.permuta = 1 and Casa.fecha_vencimiento > '" +
                Utils.ConvertDateTimeToDateBD(DateTime.Today) +
                "') group by Provincia.id ORDER BY Provincia.nombre"
                ).Rows;

            ProvinciaDTO[] provincias = new ProvinciaDTO[drs.Count];
            int i = 0;
            foreach (DataRow dr in drs)
            {
                provincias[i] = new ProvinciaDTO();
                provincias[i].id = (long)dr.ItemArray[0];
                provincias[i].nombre = (string)dr.ItemArray[1];
                provincias[i].cantidad_casas = (long)dr.ItemArray[2];

                i++;
            }
            return provincias;
        }

        /// <summary>
        /// Provée el servicio para setear los datos de las provincias a mano
        /// </summary>
        internal void loadData(ProvinciaDTO[] provincias)
        {
            string query;
            // An empty array returns before the DELETE, so the existing rows stay.
            if (provincias.Length == 0)
                return;

            // Builds one multi-row INSERT. Two provinces with ids 1 and 2 give
            // VALUES(1,'x'),(2,'y');
            query = "INSERT INTO Provincia (id,nombre) VALUES(" +
                provincias[0].id + ",'" + EscapeText(provincias[0].nombre) +
                "')";
            for (int i = 1; i < provincias.Length; i++)
            {
                query += ",(" + provincias[i].id + ",'" + EscapeText(provincias[i].nombre) +
                "')";
            }
            query += ";";

            // The DELETE runs first, so afterwards the table holds exactly the given provinces.
            Master_Manager.DataBase.set_Query("DELETE FROM \"Provincia\"");
            Master_Manager.DataBase.set_Query(query);
        }

        /// <summary>
        /// Escapa las comillas simples de un texto para insertarlo en la consulta
        /// </summary>
        private static string EscapeText(string text)
        {
            // Doubling quotes turns a'b into a''b. A null passes through, and concatenation writes
            // it into the query as an empty string.
            return text == null ? null : text.Replace("'", "''");
        }

        /// <summary>
        /// Essta función nirve para obtener el id de los provincias guardadas en la base de datos.
        /// </summary>
        /// <returns>Array de long que contiene los ids de los provincias almacenados</returns>
        internal long[] loadIdFromDB()
        {
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "SELECT id FROM Provincia"
                ).Rows;

            // The order follows whatever the database returns, since the query has no ORDER BY.
            long[] ids = new long[drs.Count];

            int i = 0;
            foreach (DataRow dr in drs)
            {
                ids[i] = (long)dr.ItemArray[0];
                i++;
            }
            return ids;
        }
    }
}
