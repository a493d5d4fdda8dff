using System;
using System.Data;
using System.Linq;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
    /// <summary>
    /// Provée los servicios básicos del o los MunicipioDTO de la aplicación
    /// </summary>
    public class MunicipioManager: Manager
    {
        /// <summary>
        /// Constructor vacio
        /// </summary>
        public MunicipioManager():base() { }

        /// <summary>
        /// Obtiene todos los datos del MunicipioDTO
        /// </summary>
        /// <returns>Retorna un array con todos los datos existentes del MunicipioDTO</returns>
        public MunicipioDTO[] GetData()
        {
            // There is no ORDER BY here, so the array follows whatever order the database returns,
            // unlike the filtered overload that sorts by province name.
            DataRowCollection drs = Master_Manager.DataBase.LoadData("SELECT Municipio.id, Municipio.nombre, Municipio.id_localizacion, Provincia.nombre from Municipio inner join Provincia on Municipio.id_localizacion = Provincia.id").Rows;

            // The array is sized from the row count, so an empty table yields an empty array,
            // never null.
            MunicipioDTO[] municipios = new MunicipioDTO[drs.Count];
            int i = 0;
            foreach (DataRow dr in drs)
            {
                municipios[i] = new MunicipioDTO();
                // These casts unbox, so id and id_localizacion must arrive as 64-bit integers and
                // the names must not be NULL. Otherwise the cast throws.
                municipios[i].id = (long)dr.ItemArray[0];
                municipios[i].nombre = (string)dr.ItemArray[1];
                municipios[i].id_provincia = (long)dr.ItemArray[2];
                
                //El DTO localizable
                municipios[i].Localizable = new LocalizableDTO();
                // Localizable carries the province. Its id is the same column as id_provincia, and
                // its name comes from the joined Provincia row.
                municipios[i].Localizable.id = (long)dr.ItemArray[2];
                municipios[i].Localizable.nombre = (string)dr.ItemArray[3];                

                i++;
            }
            return municipios;
        }

        /// <summary>
        /// Obtiene todos los datos del MunicipioDTO que pertenezcan a las provincias dadas
        /// </summary>
        /// <param name="id_provincias">
        /// El id de las provincias dadas. De no proporcionarse ninguna, 
        /// el método devuelve todos los datos del MunicipioDTO
        /// </param>
        /// <returns>Retorna un array con todos los datos existentes del MunicipioDTO que cumplan con la condición</returns>
        public MunicipioDTO[] GetData(long[] id_provincias)
        {
            //Para manejar el caso en que no se quieran devolver todos los municipios, sino de una provincia dada
            if (id_provincias == null || id_provincias.Length == 0)
                return GetData();

            string cond_id_provincias = string.Empty;
            for (int i = 0; i < id_provincias.Length; i++)
            {
                // A zero id throws before any query runs, even when earlier ids were valid.
                // Negative ids are not checked and pass into the condition.
                if (id_provincias[i] != 0)
                {
                    // The " or" goes after every id except the last. So {3, 7} yields "
                    // Municipio.id_localizacion=3 or Municipio.id_localizacion=7" with no trailing
                    // operator. A duplicate id only repeats a condition.
                    cond_id_provincias += " Municipio.id_localizacion=" +
                        id_provincias[i].ToString() +
                        ((i == id_provincias.Length - 1) ? string.Empty : " or");
                }
                else
                    throw new ArgumentException("El id de la provincia no puede ser 0");
            }

            // The WHERE holds only the or-joined conditions, so no parentheses are needed. The
            // results are sorted by province name.
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "SELECT Municipio.id, Municipio.nombre, Municipio.id_localizacion, Provincia.nombre from Municipio " +
                "inner join Provincia on Municipio.id_localizacion = Provincia.id WHERE " +
                cond_id_provincias +
                " ORDER BY Provincia.nombre"
                ).Rows;

            MunicipioDTO[] municipios = new MunicipioDTO[drs.Count];
            int j = 0;
            foreach (DataRow dr in drs)
            {
                municipios[j] = new MunicipioDTO();
                municipios[j].id = (long)dr.ItemArray[0];
                municipios[j].nombre = (string)dr.ItemArray[1];
                municipios[j].id_provincia = (long)dr.ItemArray[2];

                //El DTO localizable
                municipios[j].Localizable = new LocalizableDTO();
                municipios[j].Localizable.id = (long)dr.ItemArray[2];
                municipios[j].Localizable.nombre = (string)dr.ItemArray[3];

                j++;
            }            

            return municipios;
        }

        /// <summary>
        /// Obtiene los datos del MunicipioDTO con el id dado
        /// </summary>
        /// <param name="id">El id del municipio</param>
        /// <returns>Retorna los datos del MunicipioDTO que cumpla con la condición, o null si no existe ninguno</returns>
        public MunicipioDTO GetData(long id)
        {
            // Only the first row is read if several come back.
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "SELECT Municipio.id, Municipio.nombre, Municipio.id_localizacion, Provincia.nombre from Municipio " +
                "inner join Provincia on Municipio.id_localizacion = Provincia.id WHERE " +
                "Municipio.id = " +
                id +
                " ORDER BY Provincia.nombre"
                ).Rows;

            // An unknown id returns null rather than throwing.
            if (drs.Count == 0)
                return null;
            
            MunicipioDTO municipio = new MunicipioDTO();
            {
                municipio.id = (long)drs[0].ItemArray[0];
                municipio.nombre = (string)drs[0].ItemArray[1];
                municipio.id_provincia = (long)drs[0].ItemArray[2];

                //El DTO localizable
                municipio.Localizable = new LocalizableDTO();
                municipio.Localizable.id = (long)drs[0].ItemArray[2];
                municipio.Localizable.nombre = (string)drs[0].ItemArray[3];
            }
                       

            return municipio;
        }

        /// <summary>
        /// Obtiene todos los datos del MunicipioDTO que pertenezcan a las provincias dadas y que 
        /// tengan ventas activas
        /// </summary>
        /// <param name="id_provincias">
        /// El id de las provincias dadas. De no proporcionarse ninguna, 
        /// el método devuelve todos los datos del MunicipioDTO
        /// </param>
        /// <returns>Retorna un array con todos los datos existentes del MunicipioDTO que cumplan con la condición</returns>
        public MunicipioDTO[] GetData_Ventas(long[] id_provincias)
        {
            //Para manejar el caso en que no se quieran devolver todos los municipios, sino de una provincia dada
            if (id_provincias == null || id_provincias.Length == 0)
                return GetData();

            // Reaching here means at least one id was given. A null or empty array has already
            // returned GetData(), which ignores houses and leaves cantidad_casas at its default.
            string cond_id_provincias = string.Empty;
            for (int i = 0; i < id_provincias.Length; i++)
            {
                if (id_provincias[i] != 0)
                {
                    cond_id_provincias += " Municipio.id_localizacion=" +
                        id_provincias[i].ToString() +
                        ((i == id_provincias.Length - 1) ? string.Empty : " or");
                }
                else
                    throw new ArgumentException("El id de la provincia no puede ser 0");
            }

            
            // The inner join with Casa keeps only municipios that have at least one house that is
            // shown, for sale and expiring strictly after today. count(*) per group gives how many
            // such houses there are. Municipios with none are absent from the result, not returned
            // with a count of zero.
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "select distinct(Municipio.id), Municipio.nombre, Municipio.id_localizacion, Provincia.nombre, count(*) as \"cantidad_casas\" "+
                "from Municipio inner join Provincia on Municipio.id_localizacion = Provincia.id "+
                "inner join Casa on Casa.id_municipio = Municipio.id and Casa.mostrar = 1 and Casa.vende = 1 and Casa.fecha_vencimiento > '" +
                Utils.ConvertDateTimeToDateBD(DateTime.Today) + "' WHERE (" +
                cond_id_provincias +
                ") group by Municipio.id"
                ).Rows;

            MunicipioDTO[] municipios = new MunicipioDTO[drs.Count];
            int j = 0;
            foreach (DataRow dr in drs)
            {
                municipios[j] = new MunicipioDTO();
                municipios[j].id = (long)dr.ItemArray[0];
                municipios[j].nombre = (string)dr.ItemArray[1];
                municipios[j].id_provincia = (long)dr.ItemArray[2];

                //El DTO localizable
                municipios[j].Localizable = new LocalizableDTO();
                municipios[j].Localizable.id = (long)dr.ItemArray[2];
                municipios[j].Localizable.nombre = (string)dr.ItemArray[3];

                // Unboxing with (long) requires the count to come back as a 64-bit integer. Any
                // other numeric type throws InvalidCastException.
                municipios[j].cantidad_casas = (long)dr.ItemArray[4];

                j++;
            }

            return municipios;
        }


        /// <summary>
        /// Obtiene todos los datos del MunicipioDTO que pertenezcan a las provincias dadas y que 
        /// tengan rentas activas
        /// </summary>
        /// <param name="id_provincias">
        /// El id de las provincias dadas. De no proporcionarse ninguna, 
        /// el método devuelve todos los datos del MunicipioDTO
        /// </param>
        /// <returns>Retorna un array con todos los datos existentes del MunicipioDTO que cumplan con la condición</returns>
        public MunicipioDTO[] GetData_Rentas(long[] id_provincias)
        {
            //Para manejar el caso en que no se quieran devolver todos los municipios, sino de una provincia dada
            if (id_provincias == null || id_provincias.Length == 0)
                return GetData();

            string cond_id_provincias = string.Empty;
            for (int i = 0; i < id_provincias.Length; i++)
            {
                if (id_provincias[i] != 0)
                {
                    cond_id_provincias += " Municipio.id_localizacion=" +
                        id_provincias[i].ToString() +
                        ((i == id_provincias.Length - 1) ? string.Empty : " or");
                }
                else
                    throw new ArgumentException("El id de la provincia no puede ser 0");
            }

            // This is the same query as for sales but filtered on Casa.renta. The WHERE is in
            // parentheses so the or-chain stays a single condition.
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "select distinct(Municipio.id), Municipio.nombre, Municipio.id_localizacion, Provincia.nombre, count(*) as \"cantidad_casas\" 				" +
                "from Municipio inner join Provincia on Municipio.id_localizacion = Provincia.id " +
                "inner join Casa on Casa.id_municipio = Municipio.id and Casa.mostrar = 1 and Casa.renta = 1 and Casa.fecha_vencimiento > '" +
                Utils.ConvertDateTimeToDateBD(DateTime.Today) + "' WHERE (" +
                cond_id_provincias +
                ") group by Municipio.id"
                ).Rows;

            MunicipioDTO[] municipios = new MunicipioDTO[drs.Count];
            int j = 0;
            foreach (DataRow dr in drs)
            {
                municipios[j] = new MunicipioDTO();
                municipios[j].id = (long)dr.ItemArray[0];
                municipios[j].nombre = (string)dr.ItemArray[1];
                municipios[j].id_provincia = (long)dr.ItemArray[2];

                //El DTO localizable
                municipios[j].Localizable = new LocalizableDTO();
                municipios[j].Localizable.id = (long)dr.ItemArray[2];
                municipios[j].Localizable.nombre = (string)dr.ItemArray[3];
                municipios[j].cantidad_casas = (long)dr.ItemArray[4];


                j++;
            }

            return municipios;
        }

        /// <summary>
        /// Obtiene todos los datos del MunicipioDTO que pertenezcan a las provincias dadas y que 
        /// tengan permutas activas
        /// </summary>
        /// <param name="id_provincias">
        /// El id de las provincias dadas. De no proporcionarse ninguna, 
        /// el método devuelve todos los datos del MunicipioDTO
        /// </param>
        /// <returns>Retorna un array con todos los datos existentes del MunicipioDTO que cumplan con la condición</returns>
        public MunicipioDTO[] GetData_Permuta(long[] id_provincias)
        {
            //Para manejar el caso en que no se quieran devolver todos los municipios, sino de una provincia dada
            if (id_provincias == null || id_provincias.Length == 0)
                return GetData();

            string cond_id_provincias = string.Empty;
            for (int i = 0; i < id_provincias.Length; i++)
            {
                if (id_provincias[i] != 0)
                {
                    cond_id_provincias += " Municipio.id_localizacion=" +
                        id_provincias[i].ToString() +
                        ((i == id_provincias.Length - 1) ? string.Empty : " or");
                }
                else
                    throw new ArgumentException("El id de la provincia no puede ser 0");
            }

            // This is the same query shape again, filtered on Casa.permuta.
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "select distinct(Municipio.id), Municipio.nombre, Municipio.id_localizacion, Provincia.nombre, count(*) as \"cantidad_casas\" 				" +
                "from Municipio inner join Provincia on Municipio.id_localizacion = Provincia.id " +
                "inner join Casa on Casa.id_municipio = Municipio.id and Casa.mostrar = 1 and Casa.permuta = 1 and Casa.fecha_vencimiento > '" +
                Utils.ConvertDateTimeToDateBD(DateTime.Today) + "' WHERE (" +
                cond_id_provincias +
                ") group by Municipio.id"
                ).Rows;

            MunicipioDTO[] municipios = new MunicipioDTO[drs.Count];
            int j = 0;
            foreach (DataRow dr in drs)
            {
                municipios[j] = new MunicipioDTO();
                municipios[j].id = (long)dr.ItemArray[0];
                municipios[j].nombre = (string)dr.ItemArray[1];
                municipios[j].id_provincia = (long)dr.ItemArray[2];

                //El DTO localizable
                municipios[j].Localizable = new LocalizableDTO();
                municipios[j].Localizable.id = (long)dr.ItemArray[2];
                municipios[j].Localizable.nombre = (string)dr.ItemArray[3];
                municipios[j].cantidad_casas = (long)dr.ItemArray[4];


                j++;
            }

            return municipios;
        }

        /// <summary>
        /// Provée el servicio para setear los datos de los municipios a mano
        /// </summary>
        internal void loadData(MunicipioDTO[] municipios)
        {
            string query;
            // An empty array returns before the DELETE, so the existing rows are left in place.
            if (municipios.Length == 0)
                return;
            
            // The first row is written without a leading comma and each later row adds ",(...)".
            // Two entries give e.g. "VALUES(1,'a',2),(3,'b',4);".
            query = "INSERT INTO Municipio (id,nombre,id_localizacion) VALUES(" +
                municipios[0].id + ",'" + EscapeText(municipios[0].nombre) + "'," + municipios[0].id_provincia +
                ")";
            for (int i = 1; i < municipios.Length; i++)
            {
                query += ",(" + municipios[i].id + ",'" + EscapeText(municipios[i].nombre) + "'," + municipios[i].id_provincia +
                ")";
            }
            query += ";";
            
            // The table is emptied first so the supplied rows replace its contents completely
            // instead of being added to them.
            Master_Manager.DataBase.set_Query("DELETE FROM \"Municipio\"");
            Master_Manager.DataBase.set_Query(query);
        }

        /// <summary>
        /// Escapa las comillas simples de un texto para insertarlo en la consulta
        /// </summary>
        private static string EscapeText(string text)
        {
            // Each single quote is doubled, so "a'b" becomes "a''b" inside the SQL literal. A null
            // name returns null, which the string concatenation turns into an empty string, so ''
            // is stored.
            return text == null ? null : text.Replace("'", "''");
        }

        /// <summary>
        /// Essta función nirve para obtener el id de los municipios guardados en la base de datos.
        /// </summary>
        /// <returns>Array de long que contiene los ids de los municipios almacenados</returns>
        internal long[] loadIdFromDB()
        {
            // There is no ORDER BY, so the ids come back in database order.
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "SELECT id FROM Municipio"
                ).Rows;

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
