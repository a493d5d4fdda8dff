/*
 * Holds one publicidad record: contact texts, placement texts, two images each kept as ImageBrush
 * and raw bytes, a mostrar flag, owner id, prioridad and three dates. CompareTo always throws
 * NotSupportedException, so any sort that relies on IComparable fails. The type defines == and !=
 * over its plain data fields.
 */
using System;
using System.Windows.Media;

namespace SolraRix.Model.DTO
{
    public class PublicidadDTO : DTO, IComparable
    {
        public String nombre = String.Empty;
        public String telefono = String.Empty;
        public String link = String.Empty;
        public String server_resource = String.Empty;
        public String lugares_en_app = String.Empty;

        public ImageBrush foto_banner = null;
        public ImageBrush foto = null;
        public bool mostrar = false;

        public byte[] foto_banner_raw = null;
        public byte[] foto_raw = null;

        public String[] lugares = null;

        public long id_usuario = 0;

        public DateTime fecha_creado = DateTime.MinValue, fecha_modificado = DateTime.MinValue, fecha_vencimiento = DateTime.MinValue;
        public long prioridad = 0;

        public PublicidadDTO():base() { }

        public int CompareTo(object obj)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Null is detected by reading a.id and b.id in try/catch: two nulls are equal and one null
        /// is not. Otherwise the texts, ids, dates, mostrar and prioridad are compared. Images, raw
        /// bytes and the lugares array are ignored.
        /// </summary>
        public static bool operator ==(PublicidadDTO a, PublicidadDTO b)
        {
           bool anull = false, bnull = false;
            try
            {
                long test = a.id;
            }
            catch { anull = true; }

            try
            {
                long test = b.id;
            }
            catch { bnull = true; }

            if (anull || bnull)
            {
                if (anull && bnull)
                    return true;
                else
                    return false;
            }
            else
               return (a.id == b.id && a.id_usuario == b.id_usuario && a.descripcion == b.descripcion && a.fecha_creado == b.fecha_creado &&
                    a.fecha_modificado == b.fecha_modificado && a.fecha_vencimiento == b.fecha_vencimiento && a.link == b.link &&
                    a.lugares_en_app == b.lugares_en_app && a.mostrar == b.mostrar && a.nombre == b.nombre && a.prioridad == b.prioridad &&
                    a.server_resource == b.server_resource && a.telefono == b.telefono);
        }

        public static bool operator !=(PublicidadDTO a, PublicidadDTO b)
        {
            return !(a == b);
        }
    }
}
