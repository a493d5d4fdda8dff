/*
 * LocalizableDTO subtype that adds no fields of its own.
 */
namespace SolraRix.Model.DTO
{
    public class ProvinciaDTO : LocalizableDTO
    {
        public ProvinciaDTO() : base() { }
    }
}
