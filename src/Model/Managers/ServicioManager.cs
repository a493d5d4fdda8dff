/*
 * Four managers with the same shape each cover one two-column lookup table (id, nombre): servicio,
 * tipocasa, tipococina and tipoconstruccion. Each one reads all rows, or one row by id, from
 * Master_Manager.DataBase. Its loadData bulk-writes an array of DTOs after creating the table if
 * it is missing, and loadIdFromDB lists the stored ids. ServicioManager can also fetch a set of
 * ids in one query. Names are escaped with SqlText.Escape, declared in PublicidadManager.cs in
 * this same namespace.
 */
using System.Data;

namespace SolraRix.Model.Managers
{
    public class ServicioManager : Manager
    {
        public ServicioManager() : base() { }

        /// <summary>
        /// Returns every servicio row in database order. An empty table gives an empty array, never
        /// null.
        /// </summary>
        public DTO.ServicioDTO[] GetData()
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id, nombre FROM servicio;").Rows;
            DTO.ServicioDTO[] result = new DTO.ServicioDTO[rows.Count];
            int i = 0;
            foreach(DataRow r in rows)
            {
                result[i] = new DTO.ServicioDTO();
                result[i].id = (long)r.ItemArray[0];
                // nombre is cast directly, which matches the NOT NULL constraint loadData puts on
                // the column.
                result[i].nombre = (string)r.ItemArray[1];
                i++;
            }

            return result;
        }
        public DTO.ServicioDTO GetData(long id)
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id, nombre FROM servicio WHERE id=" + id.ToString() + ";").Rows;
            // Returns null when no row has the id; otherwise it uses the first row returned.
            return rows.Count == 0 ? null: new DTO.ServicioDTO()
            {
                id = (long)rows[0].ItemArray[0],
                nombre = (string)rows[0].ItemArray[1]
            };
        }
        /// <summary>
        /// Fetches all rows whose id appears in the array, using one query with one OR term per id.
        /// Results come in database order, not input order. Ids with no row are simply missing from
        /// the result, and a repeated id still yields a single row.
        /// </summary>
        public DTO.ServicioDTO[] GetData(long[] id)
        {
            // An empty array returns early, since the loop below would otherwise leave the WHERE
            // clause with no condition.
            if (id.Length == 0)
                return new DTO.ServicioDTO[0];

            string query = "SELECT id, nombre FROM servicio WHERE ";
            // For ids {3, 8}: i=0 adds (id=3 and, not being last, ) OR; i=1 adds (id=8. The
            // closing ); then gives WHERE (id=3) OR (id=8);
            for (int i = 0; i < id.Length; i++)
            {
                query += "(id=" + id[i].ToString();
                if (i != id.Length - 1)
                    query += ") OR ";
            }
            query += ");";

            DataRowCollection rows = Master_Manager.DataBase.LoadData(query).Rows;

            if (rows.Count == 0)
                return new DTO.ServicioDTO[0];

            DTO.ServicioDTO[] result = new DTO.ServicioDTO[rows.Count];
            for (int i = 0; i < rows.Count; i++)
            {
                result[i] = new DTO.ServicioDTO();
                result[i].id = (long)rows[i].ItemArray[0];
                result[i].nombre = (string)rows[i].ItemArray[1];
            }

            return result;
        }

        /// <summary>
        /// Writes all given rows in one REPLACE statement, so a row whose id already exists is
        /// overwritten. Rows already in the table whose ids are not in the array are left alone. An
        /// empty array does nothing and does not create the table.
        /// </summary>
        internal void loadData(DTO.ServicioDTO[] rows)
        {
            if (rows.Length == 0)
                return;

            // The first tuple is written without a leading comma and the rest with one. Two rows
            // give VALUES ('1','a'),('2','b'); Ids are quoted like text and stored in the INT8
            // column.
            string q = "REPLACE INTO servicio (id, nombre) VALUES ('" + rows[0].id + "','" + SqlText.Escape(rows[0].nombre) + "')";
            for (int i = 1; i < rows.Length; i++)
                q += ",('" + rows[i].id + "','" + SqlText.Escape(rows[i].nombre) + "')";
            q += ";";

            // Creates the table before the REPLACE runs, so loading into a fresh database works.
            // The UNIQUE ON CONFLICT REPLACE on id also lets a repeated id within one call keep
            // the last value.
            Master_Manager.DataBase.set_Query("CREATE TABLE IF NOT EXISTS servicio (	id INT8 NOT NULL UNIQUE ON CONFLICT REPLACE, 	nombre TEXT NOT NULL, 	PRIMARY KEY(id));");
            Master_Manager.DataBase.set_Query(q);
        }
        /// <summary>
        /// Returns just the ids stored in servicio, in database order.
        /// </summary>
        internal long[] loadIdFromDB()
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id FROM servicio;").Rows;
            long[] result = new long[rows.Count];
            int i = 0;

            foreach(DataRow r in rows)
            {
                result[i] = (long)r.ItemArray[0];
                i++;
            }
            
            return result;
        }
    }

    /// <summary>
    /// Same pattern as ServicioManager, applied to the tipocasa table, but without the multi-id
    /// lookup.
    /// </summary>
    public class TipoCasaManager : Manager
    {
        public TipoCasaManager() : base() { }

        public DTO.TipoCasaDTO[] GetData()
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id, nombre FROM tipocasa;").Rows;
            DTO.TipoCasaDTO[] result = new DTO.TipoCasaDTO[rows.Count];
            int i = 0;
            foreach (DataRow r in rows)
            {
                result[i] = new DTO.TipoCasaDTO();
                result[i].id = (long)r.ItemArray[0];
                result[i].nombre = (string)r.ItemArray[1];
                i++;
            }

            return result;
        }
        public DTO.TipoCasaDTO GetData(long id)
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id, nombre FROM tipocasa WHERE id=" + id.ToString() + ";").Rows;
            // Returns null when no row has the id.
            return rows.Count == 0 ? null : new DTO.TipoCasaDTO()
            {
                id = (long)rows[0].ItemArray[0],
                nombre = (string)rows[0].ItemArray[1]
            };
        }

        /// <summary>
        /// One REPLACE statement for all rows, run after creating tipocasa if it is missing. An
        /// empty array returns before either step.
        /// </summary>
        internal void loadData(DTO.TipoCasaDTO[] rows)
        {
            if (rows.Length == 0)
                return;

            string q = "REPLACE INTO tipocasa (id, nombre) VALUES ('" + rows[0].id + "','" + SqlText.Escape(rows[0].nombre) + "')";
            for (int i = 1; i < rows.Length; i++)
                q += ",('" + rows[i].id + "','" + SqlText.Escape(rows[i].nombre) + "')";
            q += ";";

            Master_Manager.DataBase.set_Query("CREATE TABLE IF NOT EXISTS tipocasa (	id INT8 NOT NULL UNIQUE ON CONFLICT REPLACE, 	nombre TEXT NOT NULL, 	PRIMARY KEY(id));");
            Master_Manager.DataBase.set_Query(q);
        }
        internal long[] loadIdFromDB()
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id FROM tipocasa;").Rows;
            long[] result = new long[rows.Count];
            int i = 0;

            foreach (DataRow r in rows)
            {
                result[i] = (long)r.ItemArray[0];
                i++;
            }

            return result;
        }
    }

    /// <summary>
    /// Same pattern as TipoCasaManager, for the tipococina table.
    /// </summary>
    public class TipoCocinaManager : Manager
    {
        public TipoCocinaManager() : base() { }

        public DTO.TipoCocinaDTO[] GetData()
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id, nombre FROM tipococina;").Rows;
            DTO.TipoCocinaDTO[] result = new DTO.TipoCocinaDTO[rows.Count];
            int i = 0;
            foreach (DataRow r in rows)
            {
                result[i] = new DTO.TipoCocinaDTO();
                result[i].id = (long)r.ItemArray[0];
                result[i].nombre = (string)r.ItemArray[1];
                i++;
            }

            return result;
        }
        public DTO.TipoCocinaDTO GetData(long id)
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id, nombre FROM tipococina WHERE id=" + id.ToString() + ";").Rows;
            return rows.Count == 0 ? null : new DTO.TipoCocinaDTO()
            {
                id = (long)rows[0].ItemArray[0],
                nombre = (string)rows[0].ItemArray[1]
            };
        }

        /// <summary>
        /// Creates tipococina if it is missing, then overwrites or adds each given row by id. An
        /// empty array does nothing.
        /// </summary>
        internal void loadData(DTO.TipoCocinaDTO[] rows)
        {
            if (rows.Length == 0)
                return;

            string q = "REPLACE INTO tipococina (id, nombre) VALUES ('" + rows[0].id + "','" + SqlText.Escape(rows[0].nombre) + "')";
            for (int i = 1; i < rows.Length; i++)
                q += ",('" + rows[i].id + "','" + SqlText.Escape(rows[i].nombre) + "')";
            q += ";";

            Master_Manager.DataBase.set_Query("CREATE TABLE IF NOT EXISTS tipococina (	id INT8 NOT NULL UNIQUE ON CONFLICT REPLACE, 	nombre TEXT NOT NULL, 	PRIMARY KEY(id));");
            Master_Manager.DataBase.set_Query(q);
        }
        internal long[] loadIdFromDB()
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id FROM tipococina;").Rows;
            long[] result = new long[rows.Count];
            int i = 0;

            foreach (DataRow r in rows)
            {
                result[i] = (long)r.ItemArray[0];
                i++;
            }

            return result;
        }
    }

    /// <summary>
    /// Same pattern as TipoCasaManager, for the tipoconstruccion table.
    /// </summary>
    public class TipoConstruccionManager : Manager
    {
        public TipoConstruccionManager() : base() { }

        public DTO.TipoConstruccionDTO[] GetData()
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id, nombre FROM tipoconstruccion;").Rows;
            DTO.TipoConstruccionDTO[] result = new DTO.TipoConstruccionDTO[rows.Count];
            int i = 0;
            foreach (DataRow r in rows)
            {
                result[i] = new DTO.TipoConstruccionDTO();
                result[i].id = (long)r.ItemArray[0];
                result[i].nombre = (string)r.ItemArray[1];
                i++;
            }

            return result;
        }
        public DTO.TipoConstruccionDTO GetData(long id)
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id, nombre FROM tipoconstruccion WHERE id=" + id.ToString() + ";").Rows;
            return rows.Count == 0 ? null : new DTO.TipoConstruccionDTO()
            {
                id = (long)rows[0].ItemArray[0],
                nombre = (string)rows[0].ItemArray[1]
            };
        }

        /// <summary>
        /// Creates tipoconstruccion if it is missing, then overwrites or adds each given row by id
        /// in one statement. An empty array does nothing.
        /// </summary>
        internal void loadData(DTO.TipoConstruccionDTO[] rows)
        {
            if (rows.Length == 0)
                return;

            string q = "REPLACE INTO tipoconstruccion (id, nombre) VALUES ('" + rows[0].id + "','" + SqlText.Escape(rows[0].nombre) + "')";
            for (int i = 1; i < rows.Length; i++)
                q += ",('" + rows[i].id + "','" + SqlText.Escape(rows[i].nombre) + "')";
            q += ";";

            Master_Manager.DataBase.set_Query("CREATE TABLE IF NOT EXISTS tipoconstruccion (	id INT8 NOT NULL UNIQUE ON CONFLICT REPLACE, 	nombre TEXT NOT NULL, 	PRIMARY KEY(id));");
            Master_Manager.DataBase.set_Query(q);
        }
        /// <summary>
        /// Lists the stored tipoconstruccion ids in database order. An empty table gives an empty
        /// array.
        /// </summary>
        internal long[] loadIdFromDB()
        {
            DataRowCollection rows = Master_Manager.DataBase.LoadData("SELECT id FROM tipoconstruccion;").Rows;
            long[] result = new long[rows.Count];
            int i = 0;

            foreach (DataRow r in rows)
            {
                result[i] = (long)r.ItemArray[0];
                i++;
            }

            return result;
        }
    }
}
