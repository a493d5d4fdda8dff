/*
 * Holds one sale's contact id, house id, price and sold and new flags.
 */
using System;

namespace SolraRix.Model.DTO
{
    public class VentaDTO : DTO
    {
        /// <summary>
        /// The initializer covers only id_casa, though both default to zero anyway.
        /// </summary>
        public Int64 id_contacto, id_casa = 0;
        public int precio = 0;
        public bool vendida = false;
        public bool nuevo = false;

        public VentaDTO() : base() { }
    }
}
