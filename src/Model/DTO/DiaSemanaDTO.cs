/*
 * Entry that adds only a nombre to the inherited id and descripcion.
 */
namespace SolraRix.Model.DTO
{
    public class DiaSemanaDTO:DTO 
    {
        public string nombre = string.Empty;

        public DiaSemanaDTO():base() {}
    }
}
