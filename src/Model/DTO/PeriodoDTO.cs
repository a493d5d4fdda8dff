
/*
 * Named period with a numeric valor; GetAll returns whatever PeriodoManager.GetData supplies.
 */
namespace SolraRix.Model.DTO
{
    public class PeriodoDTO:DTO
    {
        public string nombre = string.Empty;
        public int valor = 0;

        public PeriodoDTO() : base() { }

        /// <summary>
        /// With an empty nombre, the text falls back to valor: valor 30 gives "[30 Días]".
        /// </summary>
        public override string ToString()
        {
            return nombre == string.Empty ? '[' + valor.ToString() + " Días]" : nombre;
        }

        public static PeriodoDTO[] GetAll()
        {
            return Managers.Master_Manager.PeriodoManager.GetData();
        }
    }
}
