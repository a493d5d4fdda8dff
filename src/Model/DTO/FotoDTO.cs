/*
 * Holds one photo of a house: id_casa (-1 until set), nombre, a portada flag, and the image both
 * as an ImageBrush and as raw bytes. Equality comes in two forms. Equals and GetHashCode use only
 * id_casa and nombre. The == operators also compare descripcion, and portada too when both sides
 * are FotoDTO. The operators detect null by reading a field inside try/catch, so two nulls compare
 * equal and one null compares unequal.
 */
using System;
using System.Windows.Media;

namespace SolraRix.Model.DTO
{
    public class FotoDTO:DTO
    {
        #region VARIABLES_PUBLICAS
        public Int64 id_casa = -1;

        public ImageBrush foto = null;
        public Boolean portada = false;

        public byte[] foto_raw = null;
        
        public string nombre = string.Empty;
        #endregion

        #region MÉTODOS_PÚBLICOS
        /// <summary>
        /// Crea una nueva instancia del tipo FotoDTO (Incluyendo copia de todos sus datos,
        /// con la exepción de los datos como imágenes o bytes puros)
        /// </summary>
        /// <returns>La instancia del objeto FotoDTO</returns>
        public FotoDTO CloneWithoutData()
        {
            FotoDTO clone = new FotoDTO();
            clone.id = this.id;
            clone.id_casa = this.id_casa;
            clone.nombre = this.nombre;
            clone.portada = this.portada;
            clone.descripcion = this.descripcion;
            return clone;
        }

        #endregion

        #region OVERRIDED

        /// <summary>
        /// Hashes the same two fields that Equals compares, so photos equal by Equals get the same
        /// hash; a null nombre contributes 0.
        /// </summary>
        public override int GetHashCode()
        {
            //igual que Equals: la casa y el nombre
            return id_casa.GetHashCode() ^ (nombre == null ? 0 : nombre.GetHashCode());
        }

        /// <summary>
        /// Only id_casa and nombre decide the result. descripcion, portada, id and the image data
        /// are ignored, and a FotoPortadaDTO argument already matches the first branch.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FotoDTO)
            {
                FotoDTO a = (FotoDTO)obj;
                return this.id_casa == a.id_casa && this.nombre == a.nombre;
            }
            else
                if (obj is FotoPortadaDTO)
                {
                    FotoPortadaDTO a = (FotoPortadaDTO)obj;
                    return this.id_casa == a.id_casa && this.nombre == a.nombre;
                }
                else
                    if (obj is Nullable)
                        return true;
            return false;
        }

        /// <summary>
        /// Reading a.id on a null reference throws, and the catch turns that into a null flag. When
        /// both sides are non-null, id itself is not compared; only id_casa, descripcion, nombre
        /// and portada are.
        /// </summary>
        public static bool operator ==(FotoDTO a, FotoDTO b)
        {
            bool anull = false, bnull = false;
            try
            {
                long test = a.id;
            }
            catch { anull = true; }

            try
            {
                long test = b.id;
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
                    a.nombre == b.nombre && a.portada == b.portada;
        }

        public static bool operator !=(FotoDTO a, FotoDTO b)
        {
            return !(a == b);
        }



        /// <summary>
        /// Chosen when the right operand is statically a FotoPortadaDTO; it uses the same null rule
        /// but leaves portada out of the comparison.
        /// </summary>
        public static bool operator ==(FotoDTO a, FotoPortadaDTO b)
        {
            bool anull = false, bnull = false;
            try
            {
                long test = a.id;
            }
            catch { anull = true; }

            try
            {
                long test = b.id;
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

        public static bool operator !=(FotoDTO a, FotoPortadaDTO b)
        {
            return !(a == b);
        }


        #endregion
    }
}
