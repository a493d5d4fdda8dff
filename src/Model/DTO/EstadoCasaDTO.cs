/*
 * Lookup entry that adds a nombre beside the inherited id and descripcion.
 */
namespace SolraRix.Model.DTO
{
    public class EstadoCasaDTO : DTO
    {
        public string nombre = string.Empty;

        public EstadoCasaDTO():base() { }
    }
}
