namespace SolraRix.Model.DTO
{
    /// <summary>
    /// Sale search filter: price range and whether sold houses are shown.
    /// </summary>
    public class BusquedaVentaDTO : BusquedaDTO
    {
        #region Miembros de la clase
        public int precio_min = 0;
        public int precio_max = 0;
        
        //Si se desean ver las casas para la venta y que ya fueron vendidas
        public bool mostrar_vendidas = false;
        #endregion Miembros de la clase
    }
}
