/*
 * Search result row for a rental, on top of the shared house data. The favourite flag and the
 * rental period are fetched from their managers on first read and cached in fields. Service names
 * are looked up again on every read. Completion is derived from whether the current time falls
 * inside the reservation window.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using SolraRix.Model.Managers;

namespace SolraRix.Model.DTO
{
    public class BusquedaRentaResultDTO : BusquedaResultDTO
    {
        #region Miembros de la clase
        internal RentaDTO renta = null;
        internal bool favoritoValue = false;
        internal bool favoritoLoaded = false;
        internal PeriodoDTO periodoCache = null;
        #endregion Miembros de la clase

        #region Constructores
        public BusquedaRentaResultDTO(){;}
        #endregion Constructores
        #region Metodos de la clase

        public override bool Favorito
        {
            get
            {
                if (!favoritoLoaded)
                {
                    // Loaded once per object; later reads return the cached flag.
                    favoritoValue = Master_Manager.FavoritoManager.Get_Data(renta);
                    favoritoLoaded = true;
                }
                return favoritoValue;
            }
            set
            {
                // Keeps the value returned by the manager's Update and marks it loaded, so the
                // getter will not reload it.
                favoritoValue = Master_Manager.FavoritoManager.Update(renta, value);
                favoritoLoaded = true;
            }
        }

        #endregion Metodos de la clase

        #region Propiedades de la clase
        public string Renta_Descripcion { get { return renta.descripcion; } }
        public int Precio { get { return renta.precio; } }
        public string Servicios
        {
            get
            {
                string temp_services = string.Empty;
                // A null service list yields an empty string. Otherwise names are joined with ", "
                // and no trailing separator; for ids [4, 9] the result is "<name of 4>, <name of
                // 9>".
                if (renta.id_servicios != null)
                {
                    for (int k = 0; k < renta.id_servicios.Length; k++)
                            temp_services += Master_Manager.ServicioManager.GetData(renta.id_servicios[k]).nombre + (k == renta.id_servicios.Length - 1 ? string.Empty : ", ");
                }
                return temp_services;
            }
        }
        /// <summary>
        /// The period is fetched by renta.periodo on first read and cached, so later changes to
        /// renta.periodo are not reflected.
        /// </summary>
        public PeriodoDTO Periodo { get { if (periodoCache == null) periodoCache = Master_Manager.PeriodoManager.GetData(renta.periodo); return periodoCache; } }
        public DateTime FechaReserva { get { return renta.fecha_reserva; } }
        public int DiasReserva { get { return renta.dias_reserva; } }
        /// <summary>
        /// Reserved when now is at or after fecha_reserva and strictly before fecha_reserva plus
        /// dias_reserva. With a start of day 10 at 00:00 and 3 days, it is true until just before
        /// day 13 at 00:00. With the defaults (MinValue, 0 days) it is false.
        /// </summary>
        public bool Reservado { get { return DateTime.Compare(DateTime.Now, FechaReserva) >= 0 && DateTime.Compare(DateTime.Now, FechaReserva.AddDays(DiasReserva)) < 0; } }
        /// <summary>
        /// A rental counts as completed while it is reserved, so this can change from one read to
        /// the next.
        /// </summary>
        public override bool Cumplida { get { return Reservado; } } 
        #endregion Propiedades de la clase
    }
}
