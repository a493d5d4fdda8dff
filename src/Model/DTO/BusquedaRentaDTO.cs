/*
 * Rental search criteria. They add a period id, required service ids and a price range to the
 * shared house filters.
 */
namespace SolraRix.Model.DTO
{
    public class BusquedaRentaDTO : BusquedaDTO
    {
        #region Miembros de la clase
        public long id_periodo = 0;
        public long[] id_servicios = null;
        public int precio_min = 0;
        public int precio_max = 0;
        #endregion Miembros de la clase
    }
}
