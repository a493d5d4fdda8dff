using System;

using System.Data.SQLite;
using System.Data.SqlClient;

using System.Windows;
using System.Windows.Controls;

namespace SolraRix.Model.DTO
{
    /// <summary>
    /// Action record. Fields marked for a single action type keep their defaults for the other
    /// types.
    /// </summary>
    public class AccionDTO : DTO
    {
        #region Propiedades de la clase
        public long id_tipo_accion = 0;
        public long id_contacto = 0;

        /// <summary>
        /// All four dates start at DateTime.MinValue until they are loaded or set.
        /// </summary>
        public DateTime fecha_creado = DateTime.MinValue;
        public DateTime fecha_reactivada = DateTime.MinValue;
        public DateTime fecha_vencimiento = DateTime.MinValue;
        public DateTime fecha_modificado = DateTime.MinValue;

        /// <summary>
        /// id_casas is null by default, so readers must handle null as well as an empty array.
        /// </summary>
        public long[] id_casas = null;

        //Solo para tipo de accion visita
        public long[] id_servicios = null;

        //Solo para tipo de accion visita virtual
        public int tiempo = 0;

        //Solo para tipo de accion cambio de periodo
        public int periodo = 0;

        //solo para tipo de accion renta
        public int precio = 0;

        //solo para tipo de accion reserva
        public int dias_reserva = 0;
        public DateTime fecha_reserva = DateTime.MinValue;

        //solo para tipo de accion control donde se guradan los id de las casas contenidas en el control trazning
        public string id_casas_string = string.Empty;

        public string condicion = string.Empty;

        public bool accion_cumplida = false;
        #endregion Propiedades de la clase
    }
}
