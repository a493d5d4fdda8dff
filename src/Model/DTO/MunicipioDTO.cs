/*
 * LocalizableDTO with an assembly-internal id_provincia field, defaulting to 0.
 */
namespace SolraRix.Model.DTO
{
    public class MunicipioDTO:LocalizableDTO
    {
        internal long id_provincia = 0;

        public MunicipioDTO() : base() { }
    }
}
