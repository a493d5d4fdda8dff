/*
 * Entry whose only field of its own is nombre, beside id and descripcion.
 */
namespace SolraRix.Model.DTO
{
    public class TipoCocinaDTO : DTO
    {
        public string nombre = string.Empty;

        public TipoCocinaDTO() : base() { }
    }
}
