/*
 * Reads and writes rows of the foto table through the shared Master_Manager.DataBase and maps each
 * result row to a FotoDTO marked as portada. Both GetData overloads build their SELECT from the
 * same resource fragments and read five columns by position: id, id_casa, descripcion, nombre and
 * then image bytes in column 4. The two flags decide whether the extra fragment is added, whether
 * column 4 is read, and whether it becomes an ImageBrush, raw bytes or both.
 */
using System;
using System.Text;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
    public class FotosPortadaManager : Manager
    {
        public FotosPortadaManager() : base() { }

        public FotoDTO[] GetData(CasaDTO casa, bool load_as_ImagesBrush, bool load_as_Raw)
        {
            // The middle fragment is added only when a flag is set, which is also the only case
            // where column 4 is read below.
            string query = StringResources.GetString(-114122113) + (load_as_ImagesBrush || load_as_Raw ? StringResources.GetString(-114115389) : string.Empty) + StringResources.GetString(-114122324) + casa.id.ToString() + ";";

            var rows = Master_Manager.DataBase.LoadData(query).Rows;

            FotoDTO[] res = new FotoDTO[rows.Count];

            int i = 0;
            foreach (System.Data.DataRow row in rows)
            {
                res[i] = new FotoDTO();
                res[i].id = (Int64)row.ItemArray[0];
                res[i].id_casa = (Int64)row.ItemArray[1];
                // Non-string values, such as DBNull for a missing description, become an empty
                // string instead of failing the cast.
                res[i].descripcion = row.ItemArray[2] is string ? (string)row.ItemArray[2] : string.Empty;
                // portada is set without reading the row, so every returned photo reports itself
                // as a cover photo.
                res[i].portada = true;
                res[i].nombre = row.ItemArray[3] is string ? (string)row.ItemArray[3] : string.Empty;
                // With both flags set, foto and foto_raw are built from the same byte array in
                // column 4.
                res[i].foto = load_as_ImagesBrush ? Utils.fromBytesToImageBrush((Byte[])row.ItemArray[4]) : null;
                res[i].foto_raw = load_as_Raw ? (Byte[])row.ItemArray[4] : null;
                i++;
            }

            return res;
        }

        public FotoDTO GetData(Int64 id_foto, bool load_as_ImagesBrush, bool load_as_Raw)
        {
            string query = StringResources.GetString(-114122113) + (load_as_ImagesBrush || load_as_Raw ? StringResources.GetString(-114115389) : string.Empty) + StringResources.GetString(-114122301) + id_foto.ToString() + ";";

            var rows = Master_Manager.DataBase.LoadData(query).Rows;

            // No match yields null rather than an empty DTO, and only the first row is mapped.
            if (rows.Count == 0) return null;

            FotoDTO res = new FotoDTO();
            res.id = (Int64)rows[0].ItemArray[0];
            res.id_casa = (Int64)rows[0].ItemArray[1];
            res.descripcion = rows[0].ItemArray[2] is string ? (string)rows[0].ItemArray[2] : string.Empty;
            res.portada = true;
            res.nombre = rows[0].ItemArray[3] is string ? (string)rows[0].ItemArray[3] : string.Empty;
            res.foto = load_as_ImagesBrush ? Utils.fromBytesToImageBrush((Byte[])rows[0].ItemArray[4]) : null;
            res.foto_raw = load_as_Raw ? (Byte[])rows[0].ItemArray[4] : null;

            return res;
        }

        public void SetData(FotoDTO f)
        {
            // A zero id_casa is rejected before any SQL runs.
            if (f.id_casa == 0) throw new ArgumentException("id_casa == 0");

            // Single quotes in the text values are doubled, so a name like O'Hara is stored as
            // written. The image bytes go in through the ? placeholder handed to insertBinary with
            // foto_raw, and portada is written as 1.
            Master_Manager.DataBase.insertBinary("INSERT INTO foto (id_casa, portada, descripcion, nombre, foto) VALUES (" + f.id_casa + ",1,'" + (f.descripcion ?? string.Empty).Replace("'", "''") + "','" + (f.nombre ?? string.Empty).Replace("'", "''") + "',?)", f.foto_raw);
        }

        /// <summary>
        /// Clears the portada flag on every foto row, not just the rows of one house.
        /// </summary>
        internal void ResetQuery() { Master_Manager.DataBase.set_Query("UPDATE foto SET portada = 0;"); }

        internal bool ExistsByKey(string code)
        {
            // True when at least one photo belongs to a casa whose nombre equals code; a null code
            // is compared as an empty string.
            return Master_Manager.DataBase.LoadData("SELECT b.id FROM foto a, casa b WHERE a.id_casa = b.id AND b.nombre = '" + (code ?? string.Empty).Replace("'", "''") + "';").Rows.Count != 0;
        }

        internal bool ExistsByKeyAndId(string code, Int64 refau)
        {
            return (Master_Manager.DataBase.LoadData(StringResources.GetString(-114122621) + refau + StringResources.GetString(-114121988) + (code ?? string.Empty).Replace("'", "''") + "';").Rows.Count != 0);
        }
    }
}
