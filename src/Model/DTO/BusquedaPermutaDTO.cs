namespace SolraRix.Model.DTO
{
    /// <summary>
    /// Search filter for permutas: adds a house condition range and whether already completed
    /// permutas are shown.
    /// </summary>
    public class BusquedaPermutaDTO : BusquedaDTO
    {
        #region Miembros de la clase
        //condiciones de las casas
        public int condicion_inicial = 0;
        public int condicion_final = 0;
        
        //Si se desean ver las casas que ya pasaron por el proceso de permuta y ya fueron cumplidas
        public bool mostrar_permutadas = false;
        #endregion Miembros de la clase
    }
}
