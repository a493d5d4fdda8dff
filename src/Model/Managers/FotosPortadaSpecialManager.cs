using System;
using System.Text;

namespace SolraRix.Model.Managers
{
    public class FotosPortadaSpecialManager : Manager
    {
        private DataBase db = null;

        public byte[] Image = null;

        public FotosPortadaSpecialManager()
        {
            // Built from the main database in the constructor, so Master_Manager.DataBase must
            // already be initialized when this manager is created.
            db = new DataBase(Master_Manager.DataBase);
        }

        /// <summary>
        /// Fills Image for the casa. It tries the casa's own cover photo first and then the
        /// fallback lookup. Only when neither finds a row is casa.fotos set to 0 and Image set to
        /// null.
        /// </summary>
        public void GetData(Int64 idcasa)
        {
            /* busca a ver si la casa tiene imagen de portada propia */
            var rows = db.LoadData("SELECT a.foto FROM foto a, casa b WHERE a.id_casa = b.id AND a.id_casa = " + idcasa + " AND portada = 1;").Rows;
            if (rows.Count > 0)
            {
                // When several cover rows exist, the first one returned is used.
                Image = (Byte[])rows[0].ItemArray[0];
                return;
            }
            /*  si no tiene imagen, busca a ver si tiene otra casa parecida en la misma localidad */

            rows = db.LoadData(StringResources.GetString(-114122045) + idcasa + ";").Rows;

            if (rows.Count > 0)
            {
                Int64 idloc = (Int64)rows[0].ItemArray[0];
                db.set_Query(StringResources.GetString(-114122508) + idloc + ";");

                rows = db.LoadData(StringResources.GetString(-114122705) + idloc + ";").Rows;
                if (rows.Count > 0)
                {
                    Image = (Byte[])rows[0].ItemArray[0];
                }
                // Once the fallback lookup finds a row, the method returns here whether or not an
                // image was found.
                return;
            }

            /*  si no tiene imagen de ninguna casa de la localidad, sera null */

            db.set_Query("UPDATE casa SET fotos=0 WHERE id =" + idcasa + ";");
            Image = null;
            return;
        }
    }
}
