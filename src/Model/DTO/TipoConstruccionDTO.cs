/*
 * Lookup entry that contributes a nombre on top of id and descripcion.
 */
namespace SolraRix.Model.DTO
{
    public class TipoConstruccionDTO : DTO
    {
        public string nombre = string.Empty;

        public TipoConstruccionDTO() : base() { }
    }
}
