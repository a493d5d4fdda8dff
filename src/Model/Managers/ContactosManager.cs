/*
 * Maps rows of the Contacto table, joined with their avatar image, to ContactoDTO objects and
 * writes contacts back through Master_Manager.DataBase using SQL text built by string
 * concatenation. The four readers share one column layout. Indexes 0–14 are the contact's own
 * columns and index 15 is the avatar blob added by the LEFT JOIN. NULL text becomes an empty
 * string and any non-date value becomes DateTime.MinValue. UpdateContacto replaces one contact by
 * deleting and then inserting it, while loadData inserts a whole array in one multi-row INSERT
 * after passing it to IdBatchDeleter. SaveContactoAvatar stores the image in the avatar table and
 * then links the contact to that avatar row.
 */
using System;
using System.Data;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
    public class ContactosManager : Manager
    {
        /// <summary>
        /// Table name used by every query in this class except the UPDATE in SaveContactoAvatar,
        /// which names the contacto table directly.
        /// </summary>
        private string tabla_contacto = "Contacto";

        public ContactosManager()
        {

        }

        /// <summary>
        /// Returns every contact ordered by id, and an empty table gives an empty array. Because of
        /// the LEFT JOIN, a contact with no avatar row still appears, with DBNull in the last
        /// column, and a contact matched by several avatar rows appears once per match.
        /// </summary>
        public ContactoDTO[] Get_Data()
        {

            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT c.*, avatar.avatar FROM " + tabla_contacto + " c LEFT JOIN avatar ON avatar.id_contacto = c.id ORDER BY c.id;").Rows;
            ContactoDTO[] contactos = new ContactoDTO[filas.Count];

            for (int i = 0; i < contactos.Length; i++)
            {
                contactos[i] = new ContactoDTO();
                // id, presentador and id_avatarimage are unboxed straight to long, so a NULL or a
                // non-long value in these columns throws InvalidCastException.
                contactos[i].id = (long)filas[i].ItemArray[0];
                // Text columns map NULL to string.Empty, so callers never get null from these
                // fields; for example, a NULL web becomes "".
                contactos[i].nombre = (filas[i].ItemArray[1] is DBNull) ? string.Empty : (string)filas[i].ItemArray[1];
                contactos[i].direccion = (filas[i].ItemArray[2] is DBNull) ? string.Empty : (string)filas[i].ItemArray[2];
                contactos[i].correos = (filas[i].ItemArray[3] is DBNull) ? string.Empty : (string)filas[i].ItemArray[3];
                contactos[i].web = (filas[i].ItemArray[4] is DBNull) ? string.Empty : (string)filas[i].ItemArray[4];
                contactos[i].telefonos = (filas[i].ItemArray[5] is DBNull) ? string.Empty : (string)filas[i].ItemArray[5];
                contactos[i].horario = (filas[i].ItemArray[6] is DBNull) ? string.Empty : (string)filas[i].ItemArray[6];
                contactos[i].dias = (filas[i].ItemArray[7] is DBNull) ? string.Empty : (string)filas[i].ItemArray[7];
                // Any value that is not a DateTime, NULL included, becomes DateTime.MinValue
                // instead of throwing.
                contactos[i].fecha_creado = (filas[i].ItemArray[8] is DateTime) ? (DateTime)filas[i].ItemArray[8] : DateTime.MinValue;
                contactos[i].fecha_modificado = (filas[i].ItemArray[9] is DateTime) ? (DateTime)filas[i].ItemArray[9] : DateTime.MinValue;
                contactos[i].slogan = (filas[i].ItemArray[10] is DBNull) ? string.Empty : (string)filas[i].ItemArray[10];
                contactos[i].servicios = (filas[i].ItemArray[11] is DBNull) ? string.Empty : (string)filas[i].ItemArray[11];
                contactos[i].presentador = (long)filas[i].ItemArray[12];
                contactos[i].avatarserver = (filas[i].ItemArray[13] is DBNull) ? string.Empty : (string)filas[i].ItemArray[13];
                contactos[i].id_avatarimage = (long)filas[i].ItemArray[14];

                // The blob at index 15 is read only when the contact points to an avatar; with
                // id_avatarimage 0, avatar_raw keeps whatever a new ContactoDTO holds.
                if (contactos[i].id_avatarimage != 0)
                {
                    contactos[i].avatar_raw = (filas[i].ItemArray[15] is DBNull) ? null : (byte[])filas[i].ItemArray[15];
                }
            }

            return contactos;
        }

        /// <summary>
        /// Same query and column mapping as Get_Data() but visible only inside the assembly, so a
        /// change to the column layout has to be made in both.
        /// </summary>
        internal ContactoDTO[] loadDataFromDB()
        {

            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT c.*, avatar.avatar FROM " + tabla_contacto + " c LEFT JOIN avatar ON avatar.id_contacto = c.id ORDER BY c.id;").Rows;
            ContactoDTO[] contactos = new ContactoDTO[filas.Count];

            for (int i = 0; i < contactos.Length; i++)
            {
                contactos[i] = new ContactoDTO();
                contactos[i].id = (long)filas[i].ItemArray[0];
                contactos[i].nombre = (filas[i].ItemArray[1] is DBNull) ? string.Empty : (string)filas[i].ItemArray[1];
                contactos[i].direccion = (filas[i].ItemArray[2] is DBNull) ? string.Empty : (string)filas[i].ItemArray[2];
                contactos[i].correos = (filas[i].ItemArray[3] is DBNull) ? string.Empty : (string)filas[i].ItemArray[3];
                contactos[i].web = (filas[i].ItemArray[4] is DBNull) ? string.Empty : (string)filas[i].ItemArray[4];
                contactos[i].telefonos = (filas[i].ItemArray[5] is DBNull) ? string.Empty : (string)filas[i].ItemArray[5];
                contactos[i].horario = (filas[i].ItemArray[6] is DBNull) ? string.Empty : (string)filas[i].ItemArray[6];
                contactos[i].dias = (filas[i].ItemArray[7] is DBNull) ? string.Empty : (string)filas[i].ItemArray[7];
                contactos[i].fecha_creado = (filas[i].ItemArray[8] is DateTime) ? (DateTime)filas[i].ItemArray[8] : DateTime.MinValue;
                contactos[i].fecha_modificado = (filas[i].ItemArray[9] is DateTime) ? (DateTime)filas[i].ItemArray[9] : DateTime.MinValue;
                contactos[i].slogan = (filas[i].ItemArray[10] is DBNull) ? string.Empty : (string)filas[i].ItemArray[10];
                contactos[i].servicios = (filas[i].ItemArray[11] is DBNull) ? string.Empty : (string)filas[i].ItemArray[11];
                contactos[i].presentador = (long)filas[i].ItemArray[12];
                contactos[i].avatarserver = (filas[i].ItemArray[13] is DBNull) ? string.Empty : (string)filas[i].ItemArray[13];
                contactos[i].id_avatarimage = (long)filas[i].ItemArray[14];

                if (contactos[i].id_avatarimage != 0)
                {
                    contactos[i].avatar_raw = (filas[i].ItemArray[15] is DBNull) ? null : (byte[])filas[i].ItemArray[15];
                }
            }

            return contactos;
        }

        /// <summary>
        /// Returns the contact with the given id, or null when no row matches. Only the first row
        /// is mapped, so any further avatar row joined to the same contact is ignored.
        /// </summary>
        public ContactoDTO Get_Data(long id)
        {

            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT c.*, avatar.avatar FROM " + tabla_contacto + " c LEFT JOIN avatar ON avatar.id_contacto = c.id WHERE c.id=" + id.ToString() + ";").Rows;
            ContactoDTO contacto = null;

            if (filas.Count != 0)
            {
                contacto = new ContactoDTO();
                contacto.id = (long)filas[0].ItemArray[0];
                contacto.nombre = (filas[0].ItemArray[1] is DBNull) ? string.Empty : (string)filas[0].ItemArray[1];
                contacto.direccion = (filas[0].ItemArray[2] is DBNull) ? string.Empty : (string)filas[0].ItemArray[2];
                contacto.correos = (filas[0].ItemArray[3] is DBNull) ? string.Empty : (string)filas[0].ItemArray[3];
                contacto.web = (filas[0].ItemArray[4] is DBNull) ? string.Empty : (string)filas[0].ItemArray[4];
                contacto.telefonos = (filas[0].ItemArray[5] is DBNull) ? string.Empty : (string)filas[0].ItemArray[5];
                contacto.horario = (filas[0].ItemArray[6] is DBNull) ? string.Empty : (string)filas[0].ItemArray[6];
                contacto.dias = (filas[0].ItemArray[7] is DBNull) ? string.Empty : (string)filas[0].ItemArray[7];
                contacto.fecha_creado = (filas[0].ItemArray[8] is DateTime) ? (DateTime)filas[0].ItemArray[8] : DateTime.MinValue;
                contacto.fecha_modificado = (filas[0].ItemArray[9] is DateTime) ? (DateTime)filas[0].ItemArray[9] : DateTime.MinValue;
                contacto.slogan = (filas[0].ItemArray[10] is DBNull) ? string.Empty : (string)filas[0].ItemArray[10];
                contacto.servicios = (filas[0].ItemArray[11] is DBNull) ? string.Empty : (string)filas[0].ItemArray[11];
                contacto.presentador = (long)filas[0].ItemArray[12];
                contacto.avatarserver = (filas[0].ItemArray[13] is DBNull) ? string.Empty : (string)filas[0].ItemArray[13];
                contacto.id_avatarimage = (long)filas[0].ItemArray[14];

                if (contacto.id_avatarimage != 0)
                {
                    contacto.avatar_raw = (filas[0].ItemArray[15] is DBNull) ? null : (byte[])filas[0].ItemArray[15];
                }

            }

            return contacto;
        }

        /// <summary>
        /// Looks a contact up by exact name and returns the first matching row, or null. The name
        /// is quote-escaped before it goes into the literal, so L'Aula becomes 'L''Aula'.
        /// </summary>
        public ContactoDTO Get_Data(string nombre)
        {

            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT c.*, avatar.avatar FROM " + tabla_contacto + " c LEFT JOIN avatar ON avatar.id_contacto = c.id WHERE c.nombre='" + EscapeSql(nombre) + "';").Rows;
            ContactoDTO contacto = null;

            if (filas.Count != 0)
            {
                contacto = new ContactoDTO();
                contacto.id = (long)filas[0].ItemArray[0];
                contacto.nombre = (filas[0].ItemArray[1] is DBNull) ? string.Empty : (string)filas[0].ItemArray[1];
                contacto.direccion = (filas[0].ItemArray[2] is DBNull) ? string.Empty : (string)filas[0].ItemArray[2];
                contacto.correos = (filas[0].ItemArray[3] is DBNull) ? string.Empty : (string)filas[0].ItemArray[3];
                contacto.web = (filas[0].ItemArray[4] is DBNull) ? string.Empty : (string)filas[0].ItemArray[4];
                contacto.telefonos = (filas[0].ItemArray[5] is DBNull) ? string.Empty : (string)filas[0].ItemArray[5];
                contacto.horario = (filas[0].ItemArray[6] is DBNull) ? string.Empty : (string)filas[0].ItemArray[6];
                contacto.dias = (filas[0].ItemArray[7] is DBNull) ? string.Empty : (string)filas[0].ItemArray[7];
                contacto.fecha_creado = (filas[0].ItemArray[8] is DateTime) ? (DateTime)filas[0].ItemArray[8] : DateTime.MinValue;
                contacto.fecha_modificado = (filas[0].ItemArray[9] is DateTime) ? (DateTime)filas[0].ItemArray[9] : DateTime.MinValue;
                contacto.slogan = (filas[0].ItemArray[10] is DBNull) ? string.Empty : (string)filas[0].ItemArray[10];
                contacto.servicios = (filas[0].ItemArray[11] is DBNull) ? string.Empty : (string)filas[0].ItemArray[11];
                contacto.presentador = (long)filas[0].ItemArray[12];
                contacto.avatarserver = (filas[0].ItemArray[13] is DBNull) ? string.Empty : (string)filas[0].ItemArray[13];
                contacto.id_avatarimage = (long)filas[0].ItemArray[14];

                if (contacto.id_avatarimage != 0)
                {
                    contacto.avatar_raw = (filas[0].ItemArray[15] is DBNull) ? null : (byte[])filas[0].ItemArray[15];
                }

            }

            return contacto;
        }

        /// <summary>
        /// COUNT(*) always yields exactly one row, so filas[0] exists even for an empty table,
        /// where the result is 0. The cast assumes the database returns the count as a long.
        /// </summary>
        public long Get_GestoresCount()
        {

            DataRowCollection filas = Master_Manager.DataBase.LoadData("SELECT COUNT(*) FROM " + tabla_contacto + ";").Rows;
            
            return (long)filas[0].ItemArray[0];
        }

        /// <summary>
        /// Stores a contact by removing any row with the same id and inserting the DTO's values, so
        /// every listed column is overwritten. avatar_raw is not written here.
        /// </summary>
        internal void UpdateContacto(ContactoDTO contacto)
        {

            // An id of 0 is rejected before any query runs.
            if (contacto.id == 0)
            {
                throw new ArgumentException("El gestor no tiene ningún ID asociado!");
            }

            // Primero obtenemos el contacto
            ContactoDTO datos_gestor = Get_Data(contacto.id);

            // Debemos eliminarlo y guardar los datos que le llegaron
            if (datos_gestor != null && datos_gestor.id != 0)
            {
                // The delete runs only when Get_Data found the row; otherwise the insert alone
                // creates the row under the supplied id.
                Master_Manager.DataBase.set_Query("DELETE FROM " + tabla_contacto + " WHERE id=" + contacto.id + ";");
            }

            // A null text field is stored as '' because concatenating a null string adds nothing
            // between the quotes. Dates are formatted by Utils.ConvertDateTimeToDateBD and written
            // as quoted text.
            Master_Manager.DataBase.set_Query(
                "INSERT INTO " + tabla_contacto +
                "(id, nombre, direccion, correos, web, telefonos, horario, dias, fecha_creado, fecha_modificado, slogan, servicios, presentador, avatarserver, id_avatarimage)" +
                "VALUES" + "(" +
                contacto.id + "," +
                "'" + EscapeSql(contacto.nombre) + "'," +
                "'" + EscapeSql(contacto.direccion) + "'," +
                "'" + EscapeSql(contacto.correos) + "'," +
                "'" + EscapeSql(contacto.web) + "'," +
                "'" + EscapeSql(contacto.telefonos) + "'," +
                "'" + EscapeSql(contacto.horario) + "'," +
                "'" + EscapeSql(contacto.dias) + "'," +
                "'" + Utils.ConvertDateTimeToDateBD(contacto.fecha_creado) + "'," +
                "'" + Utils.ConvertDateTimeToDateBD(contacto.fecha_modificado) + "'," +
                "'" + EscapeSql(contacto.slogan) + "'," +
                "'" + EscapeSql(contacto.servicios) + "'," +
                contacto.presentador + "," +
                "'" + EscapeSql(contacto.avatarserver) + "'," +
                contacto.id_avatarimage + ")");
        }

        /// <summary>
        /// Removes every row of the contact table; the avatar table is not touched.
        /// </summary>
        internal void DeleteData()
        {

            Master_Manager.DataBase.set_Query("DELETE FROM " + tabla_contacto + ";");
        }

        /// <summary>
        /// Inserts the whole array in one statement. An empty array returns before
        /// ValidateContactosBatch or any query runs.
        /// </summary>
        internal void loadData(ContactoDTO[] contacto)
        {

            if (contacto.Length == 0)
            {
                return;
            }

            // The batch and table name go to IdBatchDeleter.DeleteByIdInBatches before the INSERT
            // text is built, so the insert is attempted only after that call returns.
            ValidateContactosBatch(contacto);

            string query = string.Empty;
            // The first contact opens the VALUES list, and the loop below appends the rest.
            query = "INSERT INTO " + tabla_contacto +
                "(id, nombre, direccion, correos, web, telefonos, horario, dias, fecha_creado, fecha_modificado, slogan, servicios, presentador, avatarserver, id_avatarimage )" +
                "VALUES" + "(" +
                contacto[0].id + "," +
                "'" + EscapeSql(contacto[0].nombre) + "'," +
                "'" + EscapeSql(contacto[0].direccion) + "'," +
                "'" + EscapeSql(contacto[0].correos) + "'," +
                "'" + EscapeSql(contacto[0].web) + "'," +
                "'" + EscapeSql(contacto[0].telefonos) + "'," +
                "'" + EscapeSql(contacto[0].horario) + "'," +
                "'" + EscapeSql(contacto[0].dias) + "'," +
                "'" + Utils.ConvertDateTimeToDateBD(contacto[0].fecha_creado) + "'," +
                "'" + Utils.ConvertDateTimeToDateBD(contacto[0].fecha_modificado) + "'," +
                "'" + EscapeSql(contacto[0].slogan) + "'," +
                "'" + EscapeSql(contacto[0].servicios) + "'," +
                contacto[0].presentador + "," +
                "'" + EscapeSql(contacto[0].avatarserver) + "'," +
                contacto[0].id_avatarimage + ")";

            // Each further contact appends " , (...)"; for example, three contacts give VALUES(a)
            // , (b) , (c), followed by the ';' added below.
            for (int i = 1; i < contacto.Length; i++)
            {
                query += " , (" +
                    contacto[i].id + "," +
                    "'" + EscapeSql(contacto[i].nombre) + "'," +
                    "'" + EscapeSql(contacto[i].direccion) + "'," +
                    "'" + EscapeSql(contacto[i].correos) + "'," +
                    "'" + EscapeSql(contacto[i].web) + "'," +
                    "'" + EscapeSql(contacto[i].telefonos) + "'," +
                    "'" + EscapeSql(contacto[i].horario) + "'," +
                    "'" + EscapeSql(contacto[i].dias) + "'," +
                    "'" + Utils.ConvertDateTimeToDateBD(contacto[i].fecha_creado) + "'," +
                    "'" + Utils.ConvertDateTimeToDateBD(contacto[i].fecha_modificado) + "'," +
                    "'" + EscapeSql(contacto[i].slogan) + "'," +
                    "'" + EscapeSql(contacto[i].servicios) + "'," +
                    contacto[i].presentador + "," +
                    "'" + EscapeSql(contacto[i].avatarserver) + "'," +
                    contacto[i].id_avatarimage + ")";
            }

            query += ";";
            
            try
            {
                // Any exception from the query is rethrown unchanged to the caller.
                Master_Manager.DataBase.set_Query(query);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Passes the array and tabla_contacto to IdBatchDeleter.DeleteByIdInBatches and makes no
        /// other check itself.
        /// </summary>
        internal void ValidateContactosBatch(ContactoDTO[] contacto)
        {
            IdBatchDeleter.DeleteByIdInBatches(contacto, tabla_contacto);
        }

        /// <summary>
        /// Static, so it uses the DataBase passed in rather than Master_Manager. It writes the
        /// avatar row first and then points the contact at it.
        /// </summary>
        internal static void SaveContactoAvatar(ContactoDTO contacto, DataBase dataBase)
        {
            // Contact ids below 1 throw ArgumentException before anything is written.
            if (contacto.id < 1)
            {
                throw new ArgumentException("Debe ser >= 1 !");
            }

            //el avatar se guarda con el id del contacto si aun no tiene uno
            if (contacto.id_avatarimage == 0)
                contacto.id_avatarimage = contacto.id;

            try
            {
                // The VALUES list is positional: avatar id, contact id, avatarserver, then the
                // binary parameter @value bound to avatar_raw. INSERT OR REPLACE overwrites a row
                // with a colliding key instead of failing. For example, contact 7 with
                // id_avatarimage 0 gets avatar row 7.
                dataBase.insertBinary("INSERT OR REPLACE INTO avatar VALUES(" + contacto.id_avatarimage + "," + contacto.id + ",'" + EscapeSql(contacto.avatarserver) + "',@value);", contacto.avatar_raw);
                // Links the contact to the avatar id chosen above; that id was also written into
                // the DTO the caller passed in.
                dataBase.set_Query("UPDATE contacto SET id_avatarimage = " + contacto.id_avatarimage + " WHERE id = " + contacto.id + ";");
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, so it's
        /// becomes it''s; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        
    }
}
