/*
 * Links a contact and a house by id, with a condicion text and the flags permutada and nuevo.
 */
using System;

namespace SolraRix.Model.DTO
{
    public class PermutaDTO : DTO
    {

        public Int64 id_contacto = 0,
                    id_casa = 0;

        public String condicion = string.Empty;

        public bool permutada = false;
        public bool nuevo = false;

        public PermutaDTO():base() { }
    }
}
