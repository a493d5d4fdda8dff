/*
 * Loads localidad rows joined to their municipio and provincia and returns them as LocalidadDTO
 * objects. Each object's Localizable chain holds the municipio and then the provincia. The
 * filtered overloads and the Ventas, Rentas and Permutas variants share one pattern: validate the
 * municipio ids, turn them into an OR chain on localidad.lf, run the query, and map columns 0 to 5
 * by position. The three variants also read a house count from column 6. loadData replaces the
 * whole localidad table from a DTO array, loadIdFromDB lists the stored ids, and every call goes
 * through Master_Manager.DataBase.
 */
using System;
using System.Text;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
    public class LocalidadManager : Manager
    {
        public LocalidadManager() : base() { }

        public LocalidadDTO[] GetData()
        {
            // The unfiltered list is ordered by municipio name, while the filtered queries below
            // order by localidad name.
            var rows = Master_Manager.DataBase.LoadData("SELECT a.id, a.nombre, a.lf, b.nombre, c.id, c.nombre FROM localidad a, municipio b, provincia c WHERE a.lf = b.id AND b.id_localizacion = c.id ORDER BY b.nombre").Rows;

            LocalidadDTO[] res = new LocalidadDTO[rows.Count];

            int i = 0;
            foreach (System.Data.DataRow row in rows)
            {
                res[i] = new LocalidadDTO();
                res[i].id = (Int64)row.ItemArray[0];
                // Name columns must be non-null: they are cast straight to string, and a DBNull
                // value would throw InvalidCastException.
                res[i].nombre = (string)row.ItemArray[1];
                // Column 2 is localidad.lf, the municipio key, so it fills both id_municipio and
                // the id of the first Localizable level.
                res[i].id_municipio = (Int64)row.ItemArray[2];
                res[i].Localizable = new LocalizableDTO();
                res[i].Localizable.id = (Int64)row.ItemArray[2];
                res[i].Localizable.nombre = (string)row.ItemArray[3];
                res[i].Localizable.Localizable = new LocalizableDTO();
                res[i].Localizable.Localizable.id = (Int64)row.ItemArray[4];
                res[i].Localizable.Localizable.nombre = (string)row.ItemArray[5];

                i++;
            }

            return res;
        }

        public LocalidadDTO[] GetData(Int64[] id_municipios)
        {
            string cond_id_municipios = string.Empty;

            // A null or empty list means no filter, so the call falls through to the parameterless
            // GetData and its municipio-name ordering.
            if (id_municipios == null || id_municipios.Length == 0) return GetData();

            for(int j = 0; j < id_municipios.Length; j++)
            {
                // A zero id aborts the whole call with ArgumentException even if the other ids are
                // valid; negative or repeated ids pass through unchecked.
                if (id_municipios[j] != 0)
                {
                    // Each id adds one OR term, followed by a separating space except after the
                    // last, so {5, 7} gives " OR localidad.lf = 5  OR localidad.lf = 7".
                    cond_id_municipios += " OR localidad.lf = " + id_municipios[j].ToString() + (j == id_municipios.Length - 1 ? string.Empty : " ");
                }
                else { throw new ArgumentException("municipio == 0"); }
            }
            
            // The group opens with the false 0 = 1 so that every term can begin with OR; {5, 7}
            // gives (0 = 1 OR localidad.lf = 5  OR localidad.lf = 7).
            var rows = Master_Manager.DataBase.LoadData("SELECT localidad.id, localidad.nombre, localidad.lf, municipio.nombre, l.id, l.nombre FROM localidad, municipio, provincia l WHERE localidad.lf = municipio.id AND municipio.id_localizacion =l.id AND (0 = 1" + cond_id_municipios + ") ORDER BY localidad.nombre ;").Rows;

            LocalidadDTO[] res = new LocalidadDTO[rows.Count];

            int i = 0;
            foreach (System.Data.DataRow row in rows)
            {
                res[i] = new LocalidadDTO();
                res[i].id = (Int64)row.ItemArray[0];
                res[i].nombre = (string)row.ItemArray[1];
                res[i].id_municipio = (Int64)row.ItemArray[2];
                res[i].Localizable = new LocalizableDTO();
                res[i].Localizable.id = (Int64)row.ItemArray[2];
                res[i].Localizable.nombre = (string)row.ItemArray[3];
                res[i].Localizable.Localizable = new LocalizableDTO();
                res[i].Localizable.Localizable.id = (Int64)row.ItemArray[4];
                res[i].Localizable.Localizable.nombre = (string)row.ItemArray[5];

                i++;
            }

            return res;
        }

        public LocalidadDTO GetData(Int64 id)
        {
            var rows = Master_Manager.DataBase.LoadData("SELECT a.id, a.nombre, a.lf, b.nombre, c.id, c.nombre FROM localidad a, municipio b, provincia c WHERE a.lf = b.id AND b.id_localizacion = c.id AND a.id = " + id + ";").Rows;

            // A missing id yields null, and only the first row is mapped.
            if (rows.Count == 0) return null;

            LocalidadDTO res = new LocalidadDTO();
            
            res.id = (Int64)rows[0].ItemArray[0];
            res.nombre = (string)rows[0].ItemArray[1];
            res.id_municipio = (Int64)rows[0].ItemArray[2];
            res.Localizable = new LocalizableDTO();
            res.Localizable.id = (Int64)rows[0].ItemArray[2];
            res.Localizable.nombre = (string)rows[0].ItemArray[3];
            res.Localizable.Localizable = new LocalizableDTO();
            res.Localizable.Localizable.id = (Int64)rows[0].ItemArray[4];
            res.Localizable.Localizable.nombre = (string)rows[0].ItemArray[5];

            return res;
        }

        public LocalidadDTO[] GetData_Ventas(Int64[] id_municipios)
        {
            string cond_id_municipios = string.Empty;

            // The empty-list fallback returns GetData() results, which never assign
            // cantidad_casas, so every row carries that field's default value.
            if (id_municipios == null || id_municipios.Length == 0) return GetData();

            for(int j = 0; j < id_municipios.Length; j++)
            {
                if (id_municipios[j] != 0)
                {
                    cond_id_municipios += " OR localidad.lf = " + id_municipios[j].ToString() + (j == id_municipios.Length - 1 ? string.Empty : " ");
                }
                else { throw new ArgumentException("municipio == 0"); }
            }
            
            // The query text includes today's date as formatted by Utils.ConvertDateTimeToDateBD,
            // so the same ids can return different rows on different days. The OR terms are placed
            // just before the appended closing parenthesis.
            var rows = Master_Manager.DataBase.LoadData(StringResources.GetString(-114121468) + Utils.ConvertDateTimeToDateBD(DateTime.Today) + StringResources.GetString(-114121512) + cond_id_municipios + ") ORDER BY localidad.nombre ;").Rows;

            LocalidadDTO[] res = new LocalidadDTO[rows.Count];

            int i = 0;
            foreach (System.Data.DataRow row in rows)
            {
                res[i] = new LocalidadDTO();
                res[i].id = (Int64)row.ItemArray[0];
                res[i].nombre = (string)row.ItemArray[1];
                res[i].id_municipio = (Int64)row.ItemArray[2];
                res[i].Localizable = new LocalizableDTO();
                res[i].Localizable.id = (Int64)row.ItemArray[2];
                res[i].Localizable.nombre = (string)row.ItemArray[3];
                res[i].Localizable.Localizable = new LocalizableDTO();
                res[i].Localizable.Localizable.id = (Int64)row.ItemArray[4];
                res[i].Localizable.Localizable.nombre = (string)row.ItemArray[5];
                // Column 6 must hold a 64-bit integer, or the cast throws.
                res[i].cantidad_casas = (Int64)row.ItemArray[6];

                i++;
            }

            return res;
        }

        public LocalidadDTO[] GetData_Rentas(Int64[] id_municipios)
        {
            string cond_id_municipios = string.Empty;

            // Validation and filter building match GetData_Ventas; only the exception message is
            // taken from a resource here.
            if (id_municipios == null || id_municipios.Length == 0) return GetData();

            for (int j = 0; j < id_municipios.Length; j++)
            {
                if (id_municipios[j] != 0)
                {
                    cond_id_municipios += " OR localidad.lf = " + id_municipios[j].ToString() + (j == id_municipios.Length - 1 ? string.Empty : " ");
                }
                else { throw new ArgumentException(StringResources.GetString(-114121659)); }
            }

            // Differs from GetData_Ventas only in the leading fragment; the date and the shared
            // second fragment are spliced in the same way.
            var rows = Master_Manager.DataBase.LoadData(StringResources.GetString(-114121613) + Utils.ConvertDateTimeToDateBD(DateTime.Today) + StringResources.GetString(-114121512) + cond_id_municipios + ") ORDER BY localidad.nombre ;").Rows;

            LocalidadDTO[] res = new LocalidadDTO[rows.Count];

            int i = 0;
            foreach (System.Data.DataRow row in rows)
            {
                res[i] = new LocalidadDTO();
                res[i].id = (Int64)row.ItemArray[0];
                res[i].nombre = (string)row.ItemArray[1];
                res[i].id_municipio = (Int64)row.ItemArray[2];
                res[i].Localizable = new LocalizableDTO();
                res[i].Localizable.id = (Int64)row.ItemArray[2];
                res[i].Localizable.nombre = (string)row.ItemArray[3];
                res[i].Localizable.Localizable = new LocalizableDTO();
                res[i].Localizable.Localizable.id = (Int64)row.ItemArray[4];
                res[i].Localizable.Localizable.nombre = (string)row.ItemArray[5];
                res[i].cantidad_casas = (Int64)row.ItemArray[6];

                i++;
            }

            return res;
        }

        public LocalidadDTO[] GetData_Permutas(Int64[] id_municipios)
        {
            string cond_id_municipios = string.Empty;

            if (id_municipios == null || id_municipios.Length == 0) return GetData();

            for (int j = 0; j < id_municipios.Length; j++)
            {
                if (id_municipios[j] != 0)
                {
                    cond_id_municipios += " OR localidad.lf = " + id_municipios[j].ToString() + (j == id_municipios.Length - 1 ? string.Empty : " ");
                }
                else { throw new ArgumentException(StringResources.GetString(-114121659)); }
            }

            // Same shape as the Rentas query, with its own leading fragment.
            var rows = Master_Manager.DataBase.LoadData(StringResources.GetString(-114119881) + Utils.ConvertDateTimeToDateBD(DateTime.Today) + StringResources.GetString(-114121512) + cond_id_municipios + ") ORDER BY localidad.nombre ;").Rows;

            LocalidadDTO[] res = new LocalidadDTO[rows.Count];

            int i = 0;
            foreach (System.Data.DataRow row in rows)
            {
                res[i] = new LocalidadDTO();
                res[i].id = (Int64)row.ItemArray[0];
                res[i].nombre = (string)row.ItemArray[1];
                res[i].id_municipio = (Int64)row.ItemArray[2];
                res[i].Localizable = new LocalizableDTO();
                res[i].Localizable.id = (Int64)row.ItemArray[2];
                res[i].Localizable.nombre = (string)row.ItemArray[3];
                res[i].Localizable.Localizable = new LocalizableDTO();
                res[i].Localizable.Localizable.id = (Int64)row.ItemArray[4];
                res[i].Localizable.Localizable.nombre = (string)row.ItemArray[5];
                res[i].cantidad_casas = (Int64)row.ItemArray[6];

                i++;
            }

            return res;
        }

        internal void loadData(LocalidadDTO[] l)
        {
            // An empty array returns before the DELETE, so the existing table is left as it was.
            if (l.Length == 0) return;

            // Builds one multi-row statement, with quotes in names doubled and a null name stored
            // as ''. For ids 1 and 2 with names A and B in municipios 10 and 20, it ends as VALUES
            // (1,'A',10), (2,'B',20);
            string cad = "INSERT OR IGNORE INTO localidad (id, nombre, lf) VALUES (" + l[0].id + ",'" + (l[0].nombre ?? string.Empty).Replace("'", "''") + "'," + l[0].id_municipio + ")";
            for (int i = 1; i < l.Length; i++)
            {
                cad += ", (" + l[i].id + ",'" + (l[i].nombre ?? string.Empty).Replace("'", "''") + "'," + l[i].id_municipio + ")";
            }
            cad += ";";

            // The table is emptied first so that, after the insert, it holds exactly the rows of
            // l, minus any that OR IGNORE skips for breaking a constraint.
            Master_Manager.DataBase.set_Query("DELETE FROM localidad;");
            Master_Manager.DataBase.set_Query(cad);
        }

        internal Int64[] loadIdFromDB()
        {
            // There is no ORDER BY, so ids come back in whatever order the database returns them.
            var rows = Master_Manager.DataBase.LoadData("SELECT id FROM localidad;").Rows;

            Int64[] res = new Int64[rows.Count];

            int i = 0;
            foreach (System.Data.DataRow row in rows)
            {
                res[i] = (Int64)row.ItemArray[0];
                i++;
            }

            return res;
        }
    }
}
