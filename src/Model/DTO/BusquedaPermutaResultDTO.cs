/*
 * Search result row for an exchange (permuta). It adds the exchange's description, condition and
 * exchanged state to the shared house data. Its favourite flag is loaded lazily and written
 * through the favourites manager.
 */
using System.Windows;
using System.Windows.Controls;

using SolraRix.Model.Managers;

namespace SolraRix.Model.DTO
{
    public class BusquedaPermutaResultDTO : BusquedaResultDTO
    {
        #region Miembros de la clase
        internal PermutaDTO permuta = null;
        internal bool favoritoValue = false;
        internal bool favoritoLoaded = false;
        #endregion Miembros de la clase

        #region Constructores
        public BusquedaPermutaResultDTO(){;}
        #endregion Constructores
        #region Metodos de la clase
        public override bool Favorito        
        {
            get
            {
                // The first read asks the favourites manager and caches the answer. Later reads
                // never query again unless the setter runs.
                if (!favoritoLoaded)
                {
                    favoritoValue = Master_Manager.FavoritoManager.Get_Data(permuta);
                    favoritoLoaded = true;
                }
                return favoritoValue;
            }
            set
            {
                // The stored value is whatever Update returns, not necessarily the assigned one.
                // Marking it loaded stops the getter from overwriting it with a fresh lookup.
                favoritoValue = Master_Manager.FavoritoManager.Update(permuta, value);
                favoritoLoaded = true;
            }
        }
        #endregion Metodos de la clase

        #region Propiedades de la clase
        public string Permuta_Descripcion { get { return permuta.descripcion; } }
        public string Condicion { get { return permuta.condicion; } }
        public bool Permutada { get { return permuta.permutada; } }
        /// <summary>
        /// For exchanges, completion means the exchange has already been carried out.
        /// </summary>
        public override bool Cumplida { get { return Permutada; } }
        #endregion Propiedades de la clase
    }
}
