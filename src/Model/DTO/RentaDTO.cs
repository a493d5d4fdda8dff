/*
 * Links a contact and a house by id and stores service ids, periodo, precio, dias_reserva,
 * fecha_reserva and a nuevo flag.
 */
using System;

namespace SolraRix.Model.DTO
{
    public class RentaDTO : DTO
    {
        public Int64 id_contacto = 0,
                    id_casa = 0;
        public Int64[] id_servicios = null;

        public int periodo = 0, precio = 0, dias_reserva = 0;

        public bool nuevo = false;

        public DateTime fecha_reserva = DateTime.MinValue;

        public RentaDTO():base() { }
    }
}
