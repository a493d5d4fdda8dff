namespace SolraRix.Model.DTO
{
    /// <summary>
    /// Search filter for acciones: adds price range, house condition range, period and visit
    /// services to BusquedaDTO.
    /// </summary>
    public class BusquedaAccionDTO : BusquedaDTO
    {
        #region Miembros de la clase
        public int precio_min = 0;
        public int precio_max = 0;

        //condiciones de las casas
        public int condicion_inicial = 0;
        public int condicion_final = 0;
        public long id_periodo = 0;       

        //id de los servicios para la visita
        public long[] id_servicios = null;
               
        //mostrar las acciones que ya fueron cumplidas
        public bool mostrar_satisfacida = false;
        #endregion Miembros de la clase
    }
}
