/*
 * Holds a visita byte payload with its nombre and id_casa, which is -1 until set.
 */
using System;

namespace SolraRix.Model.DTO
{
    public class VisitaVirtualDTO: DTO
    {
        public String nombre = String.Empty; 
        public long id_casa = -1;

        public byte[] visita = null;
    }
}
