/*
 * Search result row for a house on sale. It adds the sale's description, price and sold state to
 * the shared house data, with a favourite flag that is loaded lazily and written through the
 * favourites manager.
 */
using System.Windows;
using System.Windows.Controls;

using SolraRix.Model.Managers;

namespace SolraRix.Model.DTO
{
    public class BusquedaVentaResultDTO : BusquedaResultDTO
    {
        #region Miembros de la clase
        internal VentaDTO venta = null;
        internal bool favoritoValue = false;
        internal bool favoritoLoaded = false;
        #endregion Miembros de la clase

        #region Constructores
        public BusquedaVentaResultDTO() { ;}
        #endregion Constructores
        #region Metodos de la clase

        public override bool Favorito
        {
            get
            {
                // The favourites manager is queried only on the first read; later reads use the
                // cached flag.
                if (!favoritoLoaded)
                {
                    favoritoValue = Master_Manager.FavoritoManager.Get_Data(venta);
                    favoritoLoaded = true;
                }
                return favoritoValue;
            }
            set
            {
                // The manager's returned value becomes the cached flag and is marked loaded, so it
                // is not re-queried.
                favoritoValue = Master_Manager.FavoritoManager.Update(venta, value);
                favoritoLoaded = true;
            }
        }

        #endregion Metodos de la clase

        #region Propiedades de la clase
        public string Venta_Descripcion { get { return venta.descripcion; } }
        public int Precio { get { return venta.precio; } }
        public bool Vendido { get { return venta.vendida; } }
        /// <summary>
        /// A sale counts as completed once the house is sold.
        /// </summary>
        public override bool Cumplida { get { return Vendido; } }
        #endregion Propiedades de la clase
    }
}
