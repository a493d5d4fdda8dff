/*
 * Variant of FotoDTO in which portada is redeclared as a constant true; Convert builds one from an
 * ordinary FotoDTO. Its operators mirror those of FotoDTO but detect null by reading id_casa, and
 * they compare id_casa, descripcion and nombre without portada. Equals and GetHashCode defer to
 * FotoDTO.
 */
using System;

namespace SolraRix.Model.DTO
{
    public class  FotoPortadaDTO: FotoDTO
    {
        #region PARTE_ESTÁTICA
        /// <summary>
        /// The constant hides the inherited field only when accessed through the FotoPortadaDTO
        /// type. Through a FotoDTO reference, the inherited field is read, and Convert leaves it
        /// false.
        /// </summary>
        new public const Boolean portada = true;
        #endregion

        #region MÉTODOS OVERRIDE
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        /// <summary>
        /// Reading id_casa on null throws and the catch records it, so both null gives true and one
        /// null gives false.
        /// </summary>
        public static bool operator ==(FotoPortadaDTO a, FotoPortadaDTO b)
        {
            bool anull = false, bnull = false;
            try
            {
                long test = a.id_casa;
            }
            catch { anull = true; }

            try
            {
                long test = b.id_casa;
            }
            catch { bnull = true; }

            if (anull || bnull)
            {
                if (anull && bnull)
                    return true;
                else
                    return false;
            }
            else
                return a.id_casa == b.id_casa && a.descripcion == b.descripcion &&
                    a.nombre == b.nombre;
        }

        public static bool operator !=(FotoPortadaDTO a, FotoPortadaDTO b)
        {
            return !(a == b);
        }

        public static bool operator ==(FotoPortadaDTO a, FotoDTO b)
        {
            bool anull = false, bnull = false;
            try
            {
                long test = a.id_casa;
            }
            catch { anull = true; }

            try
            {
                long test = b.id_casa;
            }
            catch { bnull = true; }

            if (anull || bnull)
            {
                if (anull && bnull)
                    return true;
                else
                    return false;
            }
            else
                return a.id_casa == b.id_casa && a.descripcion == b.descripcion &&
                    a.nombre == b.nombre;
        }

        public static bool operator !=(FotoPortadaDTO a, FotoDTO b)
        {
            return !(a == b);
        } 
        #endregion

        #region MÉTODOS ESTÁTICOS

        /// <summary>
        /// Copies a.id into id_original, while the new object's own id stays 0. The ImageBrush and
        /// byte array are shared by reference, not copied. A null argument throws when a.id is
        /// read.
        /// </summary>
        public static FotoPortadaDTO Convert(FotoDTO a)
        {
            FotoPortadaDTO toReturn = new FotoPortadaDTO();
            toReturn.id_original = a.id;
            toReturn.id_casa = a.id_casa;
            toReturn.descripcion = a.descripcion;
            toReturn.foto_raw = a.foto_raw;
            toReturn.foto = a.foto;
            toReturn.nombre = a.nombre;
            return toReturn;
        }

        #endregion

        #region VARIABLES
        private Int64 id_original = 0; 
        #endregion
    }
}
