/*
 * LocalizableDTO with an assembly-internal id_municipio field, defaulting to 0.
 */
namespace SolraRix.Model.DTO
{
    public class LocalidadDTO:LocalizableDTO
    {
        internal long id_municipio = 0;
        public LocalidadDTO() : base() { }
    }


}
