/*
 * Reads and writes rows of OasisVisitasVirtuales through Master_Manager.DataBase, and updates the
 * casa table, CasasLocalStorage and the CasaDTO fields visita_virtual and visita_virtual_server
 * alongside them. SetData stores a row for a casa, Delete removes it and saves its name to
 * CasasLocalStorage, and GetData reads it back. All values except the image go into the SQL text,
 * with quotes doubled by Escape.
 */
using System;
using System.Linq;
using System.Drawing.Imaging;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
    /// <summary>
    /// Gets and Sets visitaVirtual images and info.
    /// </summary>
    public class VisitaVirtualManager:Manager
    {
        public VisitaVirtualManager ()
	    {
	    }

        /// <summary>
        /// Gets visita virtual info and image by casa id
        /// </summary>
        /// <param name="id_casa"></param>
        /// <returns></returns>
        public VisitaVirtualDTO GetData(long id_casa)
        {
            string query = "select id_casa,descripcion,visita,nombre from OasisVisitasVirtuales where id_casa = " + id_casa + ";";
            System.Data.DataRowCollection nData = Master_Manager.DataBase.LoadData(query).Rows;
            VisitaVirtualDTO v;

            if (nData.Count == 0)
                return null;

            // Only the first row is read. A non-string descripcion or nombre becomes empty, and a
            // non-byte[] visita, such as DBNull, becomes null; id_casa is cast without a check.
            v = new VisitaVirtualDTO();
            v.id_casa = (long)nData[0].ItemArray[0];
            v.descripcion = nData[0].ItemArray[1] is string ? (string)nData[0].ItemArray[1] : string.Empty;
            v.visita = nData[0].ItemArray[2] is byte[] ? (byte[])nData[0].ItemArray[2] : null;
            v.nombre = nData[0].ItemArray[3] is string ? (string)nData[0].ItemArray[3] : string.Empty;
            return v;
        }

        /// <summary>
        /// delete de data like: the info and image
        /// </summary>
        /// <param name="c">Casa</param>
        public void Delete(CasaDTO c)
        {
            try
            {
                VisitaVirtualDTO existing = this.GetData(c.id);
                // Read before the row is deleted, and the stored nombre wins over
                // c.visita_virtual_server. Trim throws if the chosen value is null, and the catch
                // passes that on.
                string nombreLocal = (existing != null ? existing.nombre : c.visita_virtual_server).Trim();
                
                Master_Manager.DataBase.set_Query ("update CasasLocalStorage set nombreLocal = '" + Escape(nombreLocal) + "' where id_casa =" + c.id + ";");

                // Only the DTO flag is cleared; Delete leaves the casa table as it is.
                c.visita_virtual = false;

                Master_Manager.DataBase.set_Query("delete from OasisVisitasVirtuales where id_casa = " + c.id + ";");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Save or update visitaVirtual (info and image).
        /// </summary>
        /// <param name="v"></param>
        /// <param name="c"></param>
        public void SetData(VisitaVirtualDTO v, CasaDTO c)
        {

            // With the flag set, any existing row is deleted and replaced. On failure the server
            // name goes to CasasLocalStorage, the DTO flag is cleared and the exception is not
            // rethrown.
            if (c.visita_virtual)
            {
                try
                {
                    Master_Manager.DataBase.set_Query("delete from OasisVisitasVirtuales where id_casa = " + c.id + ";");
                    // Values are positional (id, the image bound to ?, nombre, then descripcion),
                    // so they follow the table's column order.
                    Master_Manager.DataBase.insertBinary("insert into OasisVisitasVirtuales values(" + c.id + ", ?, '" + Escape(v.nombre) + "', '" + Escape(v.descripcion) + "');", v.visita);

                    Master_Manager.DataBase.set_Query("update casa set visita_virtual = 1 where id = " + c.id + ";");
                    c.visita_virtual_server = string.Empty;
                }
                catch
                {
                    Master_Manager.DataBase.set_Query("update CasasLocalStorage set nombreLocal = '" + Escape(c.visita_virtual_server) + "' where id_casa =" + c.id + ";");
                    c.visita_virtual = false;
                }
            }
            else
            {
                try
                {
                    // Without the flag, errors propagate, and the DTO fields change only after
                    // both statements succeed.
                    Master_Manager.DataBase.insertBinary("insert into OasisVisitasVirtuales values(" + c.id + ", ?, '" + Escape(v.nombre) + "', '" + Escape(v.descripcion) + "');", v.visita);
                    Master_Manager.DataBase.set_Query("update casa set visita_virtual = 1 where id = " + c.id + ";");

                    c.visita_virtual = true;
                    c.visita_virtual_server = string.Empty;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// True when at least one row for this casa has exactly this nombre.
        /// </summary>
        internal bool ExistsWithNameForCasa(string nombre, long id_casa)
        {
            return Master_Manager.DataBase.LoadData("select 1 from OasisVisitasVirtuales where id_casa = " + id_casa + " and [nombre] = '" + Escape(nombre) + "';").Rows.Count != 0;
        }

        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
