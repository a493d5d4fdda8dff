/*
 * Holds one contact's data: names, address, free-text fields such as telefonos, correos, web,
 * horario and servicios, and creation and modification dates. The avatar is kept both as a WPF
 * ImageBrush and as raw bytes, next to id_avatarimage and avatarserver.
 */
using System;
using System.Windows.Media;

namespace SolraRix.Model.DTO
{
    public class ContactoDTO : DTO
    {
        public string nombre = String.Empty;
        public string nombre_gestor = String.Empty;
        public string nombre_inmobiliaria = String.Empty;
        public string direccion = String.Empty;
        public String telefonos = String.Empty;
        public String correos = String.Empty;
        public String web = String.Empty;
        public String slogan = String.Empty;
        public String horario = String.Empty;
        public String dias = String.Empty;
        public String servicios = String.Empty;
        public String avatarserver = String.Empty;
        public DateTime fecha_creado = DateTime.MinValue, fecha_modificado = DateTime.MinValue;

        public long presentador = 0;

        public long id_avatarimage = 0;

        public ImageBrush avatar = null;
        public byte[] avatar_raw = null;

        public ContactoDTO()
            : base() { }
    }
}
