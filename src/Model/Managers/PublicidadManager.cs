/*
 * Maps rows of the publicidad table to PublicidadDTO objects and writes them back as SQL text, run
 * through the shared Master_Manager.DataBase or a DataBase passed in. GetData reads every row,
 * turning NULL text into empty strings and NULL dates into DateTime.MinValue. The writers turn
 * DateTime.MinValue back into SQL NULL through FormatDate, so reading a row and writing it again
 * keeps missing dates missing. Text values go through SqlText.Escape before being placed between
 * single quotes, and the two photo byte arrays are handed to insertBinary separately from the
 * statement text. compare builds an UPDATE statement holding only the columns that differ between
 * two DTOs with the same id.
 */
using System;
using System.Data;

namespace SolraRix.Model.Managers
{
    /// <summary>
    /// Shared helper for every manager in this namespace that places user text inside quoted SQL
    /// literals.
    /// </summary>
    internal static class SqlText
    {
        internal static string Escape(string value)
        {
            // Doubles each single quote so the value stays one literal: O'Neil becomes O''Neil.
            // Null stays null; when a caller concatenates that null into the statement, C# treats
            // it as an empty string, so the column is stored as ''.
            return value == null ? null : value.Replace("'", "''");
        }
    }

    public class PublicidadManager : Manager
    {
        public PublicidadManager()
            : base()
        {

        }

        /// <summary>
        /// Returns one DTO per row of publicidad, in the order the database returns them. The two
        /// photo columns are read only when either flag is set: load_as_ImagesBrush fills
        /// foto_banner and foto with image brushes, and load_as_Raw fills foto_banner_raw and
        /// foto_raw with the stored bytes. Both flags may be set together.
        /// </summary>
        public DTO.PublicidadDTO[] GetData(bool load_as_ImagesBrush, bool load_as_Raw)
        {
            // Column order here fixes the ItemArray indexes used below: 0 to 12 for the plain
            // columns, and 13 (foto_banner) and 14 (foto) only when the photo columns are
            // appended.
            string query = "SELECT " +
                                "id, " +
                                "id_usuario, " +
                                "nombre, " +
                                "telefono, " +
                                "link, " +
                                "lugares_en_app, " +
                                "server_resource, " +
                                "descripcion, " +
                                "prioridad, " +
                                "fecha_creado, " +
                                "fecha_modificado, " +
                                "fecha_vencimiento, " +
                                "mostrar " +
                                (load_as_ImagesBrush || load_as_Raw ? " ,foto_banner, foto " : string.Empty) +
                            "FROM publicidad;";

            DataRowCollection Rows = Master_Manager.DataBase.LoadData(query).Rows;

            // The array is sized from the row count up front and filled through the running index
            // i.
            DTO.PublicidadDTO[] Result = new DTO.PublicidadDTO[Rows.Count];
            int i = 0;
            foreach (DataRow row in Rows)
            {
                Result[i] = new DTO.PublicidadDTO();

                // id, id_usuario and prioridad are cast straight to long, so a NULL in these
                // columns throws here rather than defaulting.
                Result[i].id = (long)row.ItemArray[0];
                Result[i].id_usuario = (long)row.ItemArray[1];
                // A NULL text column arrives as DBNull, which fails the is string test and becomes
                // string.Empty.
                Result[i].nombre = row.ItemArray[2] is string ? (string)row.ItemArray[2] : string.Empty;
                Result[i].telefono = row.ItemArray[3] is string ? (string)row.ItemArray[3] : string.Empty;
                Result[i].link = row.ItemArray[4] is string ? (string)row.ItemArray[4] : string.Empty;
                Result[i].lugares_en_app = row.ItemArray[5] is string ? (string)row.ItemArray[5] : string.Empty;
                // lugares is filled only when lugares_en_app has text; for an empty value it keeps
                // whatever the DTO starts with. A value such as 1,4,7 becomes the three strings 1,
                // 4 and 7, with no trimming.
                if (Result[i].lugares_en_app != string.Empty)
                    Result[i].lugares = Result[i].lugares_en_app.Split(',');
                Result[i].server_resource = row.ItemArray[6] is string ? (string)row.ItemArray[6] : string.Empty;
                Result[i].descripcion = row.ItemArray[7] is string ? (string)row.ItemArray[7] : string.Empty;
                Result[i].prioridad = (long)row.ItemArray[8];
                // NULL dates become DateTime.MinValue, which FormatDate writes back as SQL NULL.
                Result[i].fecha_creado = row.ItemArray[9] is DateTime ? (DateTime)row.ItemArray[9] : DateTime.MinValue;
                Result[i].fecha_modificado = row.ItemArray[10] is DateTime ? (DateTime)row.ItemArray[10] : DateTime.MinValue;
                Result[i].fecha_vencimiento = row.ItemArray[11] is DateTime ? (DateTime)row.ItemArray[11] : DateTime.MinValue;
                // Any non-zero stored value counts as shown: 0 gives false, and 1 or 2 give true.
                Result[i].mostrar = (long)row.ItemArray[12] == 0 ? false : true;
                // Any failure while building the banner brush is swallowed, leaving foto_banner
                // null and the rest of the row intact. The banner column is not checked for DBNull
                // here.
                try
                {
                    Result[i].foto_banner = load_as_ImagesBrush ? Utils.fromBytesToImageBrush((byte[])row.ItemArray[13]) : null;
                }
                catch {}
                Result[i].foto_banner_raw = load_as_Raw ? (byte[])row.ItemArray[13] : null;
                try
                {
                    // foto, unlike the banner, is checked for DBNull first, so a missing photo
                    // gives null without reaching the conversion.
                    Result[i].foto = load_as_ImagesBrush ? row.ItemArray[14] is DBNull ? null : Utils.fromBytesToImageBrush((byte[])row.ItemArray[14]) : null;
                }
                catch { }
                // With load_as_Raw, a NULL foto column gives a null array instead of a failed
                // cast.
                Result[i].foto_raw = load_as_Raw ? row.ItemArray[14] is DBNull ? null : (byte[])row.ItemArray[14] : null;

                i++;
            }

            return Result;
        }

        public void SetData(DTO.PublicidadDTO p)
        {
            // Ids below 1 are rejected before any SQL is built, so 0, the default for a new DTO,
            // never reaches the table.
            if (p.id < 1)
                throw new ArgumentException("ID de publicidad invalido");

            Master_Manager.DataBase.insertBinary("INSERT INTO publicidad ( " +
                                                            "id, " +
                                                            "id_usuario, " +
                                                            "nombre, " +
                                                            "telefono, " +
                                                            "link, " +
                                                            "lugares_en_app, " +
                                                            "server_resource, " +
                                                            "descripcion, " +
                                                            "prioridad, " +
                                                            "fecha_creado, " +
                                                            "fecha_modificado, " +
                                                            "fecha_vencimiento, " +
                                                            "mostrar, " +
                                                            "foto_banner, " +
                                                            "foto " +
                                                        ") VALUES ( " +
                                                            p.id + "," +
                                                            p.id_usuario + ",'" +
                                                            SqlText.Escape(p.nombre) + "','" +
                                                            SqlText.Escape(p.telefono) + "','" +
                                                            SqlText.Escape(p.link) + "','" +
                                                            SqlText.Escape(p.lugares_en_app) + "','" +
                                                            SqlText.Escape(p.server_resource) + "','" +
                                                            SqlText.Escape(p.descripcion) + "'," +
                                                            p.prioridad + "," +
                                                            FormatDate(p.fecha_creado) + "," +
                                                            FormatDate(p.fecha_modificado) + "," +
                                                            FormatDate(p.fecha_vencimiento) + "," +
                                                            (p.mostrar? "1": "0") + "," +
                                                            "@value0," +
                                                            "@value1" +
                                                        ")", p.foto_banner_raw, p.foto_raw);
        }
        /// <summary>
        /// Same INSERT as the instance method, but run against the DataBase given by the caller
        /// instead of Master_Manager.DataBase. Because it is static, it can be used without
        /// creating a manager.
        /// </summary>
        public static void SetData(DTO.PublicidadDTO p, DataBase db)
        {
            if (p.id < 1)
                throw new ArgumentException("ID de publicidad invalido");
            // Any exception from insertBinary is rethrown unchanged with throw, which keeps its
            // original stack trace.
            try
            {
                db.insertBinary("INSERT INTO publicidad ( " +
                                                            "id, " +
                                                            "id_usuario, " +
                                                            "nombre, " +
                                                            "telefono, " +
                                                            "link, " +
                                                            "lugares_en_app, " +
                                                            "server_resource, " +
                                                            "descripcion, " +
                                                            "prioridad, " +
                                                            "fecha_creado, " +
                                                            "fecha_modificado, " +
                                                            "fecha_vencimiento, " +
                                                            "mostrar, " +
                                                            "foto_banner, " +
                                                            "foto " +
                                                        ") VALUES ( " +
                                                            p.id + "," +
                                                            p.id_usuario + ",'" +
                                                            SqlText.Escape(p.nombre) + "','" +
                                                            SqlText.Escape(p.telefono) + "','" +
                                                            SqlText.Escape(p.link) + "','" +
                                                            SqlText.Escape(p.lugares_en_app) + "','" +
                                                            SqlText.Escape(p.server_resource) + "','" +
                                                            SqlText.Escape(p.descripcion) + "'," +
                                                            p.prioridad + "," +
                                                            FormatDate(p.fecha_creado) + "," +
                                                            FormatDate(p.fecha_modificado) + "," +
                                                            FormatDate(p.fecha_vencimiento) + "," +
                                                            (p.mostrar ? "1" : "0") + "," +
                                                            "@value0," +
                                                            "@value1" +
                                                        ")", p.foto_banner_raw, p.foto_raw);
            }
            catch (Exception)
            { throw; }
        }
        /// <summary>
        /// Builds and runs the same INSERT statement, with the same id check, as SetData.
        /// </summary>
        public void InsertData(DTO.PublicidadDTO p)
        {
            if (p.id < 1)
                throw new ArgumentException("ID de publicidad invalido");

            Master_Manager.DataBase.insertBinary("INSERT INTO publicidad ( " +
                                                            "id, " +
                                                            "id_usuario, " +
                                                            "nombre, " +
                                                            "telefono, " +
                                                            "link, " +
                                                            "lugares_en_app, " +
                                                            "server_resource, " +
                                                            "descripcion, " +
                                                            "prioridad, " +
                                                            "fecha_creado, " +
                                                            "fecha_modificado, " +
                                                            "fecha_vencimiento, " +
                                                            "mostrar, " +
                                                            "foto_banner, " +
                                                            "foto " +
                                                        ") VALUES ( " +
                                                            p.id + "," +
                                                            p.id_usuario + ",'" +
                                                            SqlText.Escape(p.nombre) + "','" +
                                                            SqlText.Escape(p.telefono) + "','" +
                                                            SqlText.Escape(p.link) + "','" +
                                                            SqlText.Escape(p.lugares_en_app) + "','" +
                                                            SqlText.Escape(p.server_resource) + "','" +
                                                            SqlText.Escape(p.descripcion) + "'," +
                                                            p.prioridad + "," +
                                                            FormatDate(p.fecha_creado) + "," +
                                                            FormatDate(p.fecha_modificado) + "," +
                                                            FormatDate(p.fecha_vencimiento) + "," +
                                                            (p.mostrar ? "1" : "0") + "," +
                                                            "@value0," +
                                                            "@value1" +
                                                        ")", p.foto_banner_raw, p.foto_raw);
        }
 
        /// <summary>
        /// Removes every row from publicidad. No filter and no confirmation step are applied.
        /// </summary>
        internal void ClearQuery()
        {
            Master_Manager.DataBase.set_Query("DELETE FROM publicidad");
        }
        /// <summary>
        /// Reports whether a row with the given id exists. The id arrives as text and is parsed
        /// before use.
        /// </summary>
        internal bool RecordExists(String _id)
        {
            long id;
            // Text that does not parse as a long, such as abc or an empty string, gives false
            // without touching the database. Only the parsed number is placed into the query.
            if (!long.TryParse(_id, out id))
                return false;
            return Master_Manager.DataBase.LoadData("SELECT id FROM publicidad WHERE id=" + id + ";").Rows.Count != 0;
        }
        internal static String FormatDate(DateTime date)
        {
            // DateTime.MinValue, the marker used for a missing date, becomes the bare word NULL.
            // Any other value keeps only its date part, with month and day padded to two digits:
            // year Y, month 3, day 7 becomes DATE('Y-03-07'). The year is printed as it is,
            // without padding.
            return date == DateTime.MinValue ? "NULL" : string.Format("DATE('{0}-{1}-{2}')", date.Year, date.Month < 10 ? "0" + date.Month.ToString() : date.Month.ToString(), date.Day < 10 ? "0" + date.Day.ToString() : date.Day.ToString());
        }
        /// <summary>
        /// Returns an UPDATE statement that sets, to x's values, every compared column where x
        /// differs from y, or an empty string when none differ. x carries the new values and y the
        /// stored ones. server_resource and the photo columns are not compared.
        /// </summary>
        public static String compare(DTO.PublicidadDTO x, DTO.PublicidadDTO y)
        {
            // Both DTOs must describe the same row, because the WHERE clause uses x.id. Different
            // ids throw ArgumentException.
            if (x.id != y.id)
                throw new ArgumentException();
            Concatenater c = new Concatenater();
            // Becomes true once any SET clause has been added. Each later clause checks it to
            // decide whether a comma goes before it, so no leading or trailing comma ever appears.
            Boolean first_data_has_change = false;

            c.Add("UPDATE publicidad SET ");

            if (x.id_usuario != y.id_usuario)
            {
                c.Add("id_usuario=" + x.id_usuario);
                first_data_has_change = true;
            }
            if (x.descripcion != y.descripcion)
            {
                if (first_data_has_change)
                    c.Add(",");
                c.Add("descripcion='" + SqlText.Escape(x.descripcion) + "'");
                first_data_has_change = true;
            }
            // Only x's date is truncated to its day before comparing; y's value is compared in
            // full, time of day included.
            if (x.fecha_creado.Date != y.fecha_creado)
            {
                if (first_data_has_change)
                    c.Add(",");
                c.Add("fecha_creado=" + FormatDate(x.fecha_creado));
                first_data_has_change = true;
            }
            if (x.fecha_modificado.Date != y.fecha_modificado)
            {
                if (first_data_has_change)
                    c.Add(",");
                c.Add("fecha_modificado=" + FormatDate(x.fecha_modificado));
                first_data_has_change = true;
            }
            if (x.fecha_vencimiento.Date != y.fecha_vencimiento)
            {
                if (first_data_has_change)
                    c.Add(",");
                c.Add("fecha_vencimiento=" + FormatDate(x.fecha_vencimiento));
                first_data_has_change = true;
            }
            if (x.link != y.link)
            {
                if (first_data_has_change)
                    c.Add(",");
                c.Add("link='" + SqlText.Escape(x.link) + "'");
                first_data_has_change = true;
            }
            if (x.lugares_en_app != y.lugares_en_app)
            {
                if (first_data_has_change)
                    c.Add(",");
                c.Add("lugares_en_app='" + SqlText.Escape(x.lugares_en_app) + "'");
                first_data_has_change = true;
            }
            if (x.mostrar != y.mostrar)
            {
                if (first_data_has_change)
                    c.Add(",");
                c.Add("mostrar=" + (x.mostrar ? "1" : "0"));
                first_data_has_change = true;
            }
            if (x.nombre != y.nombre)
            {
                if (first_data_has_change)
                    c.Add(",");
                c.Add("nombre='" + SqlText.Escape(x.nombre) + "'");
                first_data_has_change = true;
            }
            if (x.prioridad != y.prioridad)
            {
                if (first_data_has_change)
                    c.Add(",");
                c.Add("prioridad=" + x.prioridad);
                first_data_has_change = true;
            }
            if (x.telefono != y.telefono)
            {
                if (first_data_has_change)
                    c.Add(",");
                c.Add("telefono='" + SqlText.Escape(x.telefono) + "'");
                first_data_has_change = true;
            }

            // Example: if only nombre and prioridad differ for id 7, the result is UPDATE
            // publicidad SET nombre='...',prioridad=5 WHERE id=7;
            if (first_data_has_change)
                c.Add(" WHERE id=" + x.id + ";");

            // An empty string here means nothing to update. The half-built UPDATE publicidad SET
            // prefix is discarded.
            return first_data_has_change ? c.Concatenate() : string.Empty;
        }
    }
}
