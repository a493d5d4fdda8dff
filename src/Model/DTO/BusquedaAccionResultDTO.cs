/*
 * Search result row for an action. On top of the shared house data from BusquedaResultDTO, it
 * exposes the action's favourite flag, its description and price, and whether it is fulfilled.
 */
using System.Windows;
using System.Windows.Controls;

using SolraRix.Model.Managers;

namespace SolraRix.Model.DTO
{
    public class BusquedaAccionResultDTO : BusquedaResultDTO
    {
        #region Miembros de la clase
        internal AccionDTO accion = null;
        internal bool favoritoValue = false;
        internal bool favoritoLoaded = false;
        #endregion Miembros de la clase

        #region Constructores
        public BusquedaAccionResultDTO(){;}
        #endregion Constructores
        #region Metodos de la clase
        public override bool Favorito
        {
            get
            {
                // The favourites manager is queried only on the first read. Later reads return the
                // cached value, even if the stored favourite changes meanwhile.
                if (!favoritoLoaded)
                {
                    favoritoValue = Master_Manager.FavoritoManager.Get_Data(accion);
                    favoritoLoaded = true;
                }
                return favoritoValue;
            }
            set {;}
        }
        #endregion Metodos de la clase

        #region Propiedades de la clase
        public string Venta_Descripcion { get { return accion.descripcion; } }
        public int Precio { get { return accion.precio; } }
        /// <summary>
        /// The row counts as completed exactly when the wrapped action has accion_cumplida set.
        /// </summary>
        public override bool Cumplida { get { return accion.accion_cumplida; } }
        #endregion Propiedades de la clase
    }
}
