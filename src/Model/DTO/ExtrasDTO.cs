/*
 * Entry that carries only a nombre beyond the id and descripcion from DTO.
 */
using System;

namespace SolraRix.Model.DTO
{
    public class ExtrasDTO : DTO
    {
        public String nombre = String.Empty;

        public ExtrasDTO():base() { }
    }
}
