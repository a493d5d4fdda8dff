/*
 * Lookup entry holding a nombre next to the inherited id and descripcion.
 */
namespace SolraRix.Model.DTO
{
    public class ServicioDTO:DTO
    {
        public string nombre = string.Empty;

        public ServicioDTO() : base() { }
    }
}
