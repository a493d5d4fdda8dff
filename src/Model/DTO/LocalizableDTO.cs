/*
 * Base for the place entries: nombre, cantidad_casas, a selected flag and a Localizable reference.
 */
namespace SolraRix.Model.DTO
{
    public class LocalizableDTO : DTO
    {
        public string nombre = string.Empty;
        public long cantidad_casas = 0;
        public bool selected = false;

        public LocalizableDTO Localizable = null;
        public LocalizableDTO() : base() { }
    }
}
