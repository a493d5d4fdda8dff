/*
 * Abstract base that gives each DTO an id of 0 and an empty descripcion.
 */
using System;

namespace SolraRix.Model.DTO
{
    public abstract class DTO
    {
        public long id = 0;

        public String descripcion = String.Empty;

        protected DTO(){}
    }
}
