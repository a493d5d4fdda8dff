/*
 * Lookup entry that adds just a nombre to the inherited id and descripcion.
 */
namespace SolraRix.Model.DTO
{
    public class TipoCasaDTO : DTO
    {
        public string nombre = string.Empty;

        public TipoCasaDTO() : base() { }
    }
}
