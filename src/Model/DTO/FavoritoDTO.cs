/*
 * Points to a house through id_casa and records three flags, venta, renta and permuta, all false
 * by default.
 */
using System;

namespace SolraRix.Model.DTO
{
    public class FavoritoDTO : DTO
    {
        public Int64 id_casa = 0;

        public bool venta = false;
        public bool renta = false;
        public bool permuta = false;

        public FavoritoDTO():base(){}
        
    }
}
