/*
 * Holds the criteria of a rental (renta) property search: location lists, a service list and a
 * price range, all stored in a BusquedaRentaDTO. Location and service lists are built from
 * Master_Manager data and cached. Each is rebuilt only when it is null or flagged, with entries
 * preselected from the ids already in busqueda. Set_Servicios flags the service cache so the next
 * Get_Servicios reflects the new selection, and the price setters compare against busqueda_default
 * to update Cambio and IsDefaultState. Busca passes the DTO to the rental search manager.
 */
using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using System;

namespace SolraRix.Controller
{
    public class BusquedaRenta : Busqueda
    {
        #region Atributos y Constructor
        /// <summary>
        /// Cache of the service list; null forces a rebuild on the next Get_Servicios.
        /// </summary>
        private Item_Seleccionable[] servicios = null;
        /// <summary>
        /// Set true by Set_Servicios so the cache is rebuilt with the newly stored ids; cleared
        /// again after each rebuild.
        /// </summary>
        private bool _servicios = false;
        public BusquedaRenta()
            : base()
        {
            busqueda = new BusquedaRentaDTO();
            busqueda_default = new BusquedaRentaDTO();
        }
        #endregion

        #region Override
        public override Item_Seleccionable[] Get_Provincia()
        {
            if (provincia == null || _provincia)
            {
                // Asks the manager for provinces from the rental data, while the sale and swap
                // searches call their own variants.
                ProvinciaDTO[] provs = Master_Manager.ProvinciaManager.GetData_Rentas();
                provincia = new Item_Seleccionable[provs.Length];
                for (int i = 0; i < provs.Length; i++)
                {
                    provincia[i] = new Item_Seleccionable(provs[i].id, provs[i].nombre, false, provs[i].cantidad_casas, true);
                    if (Contains(busqueda.id_provincia, provincia[i]))
                    {
                        provincia[i].selected = true;
                    }
                }
                _provincia = false;
            }

            return base.Clone(provincia);
        }

        public override Item_Seleccionable[] Get_Municipio()
        {
            if (municipio == null || _municipio)
            {
                // Reads busqueda.id_provincia at rebuild time, so a changed province selection
                // shows up only after _municipio has been set true.
                MunicipioDTO[] muns = Master_Manager.MunicipioManager.GetData_Rentas(busqueda.id_provincia);
                municipio = new Item_Seleccionable[muns.Length];
                for (int i = 0; i < muns.Length; i++)
                {
                    municipio[i] = new Item_Seleccionable(muns[i].id, muns[i].nombre, false, muns[i].cantidad_casas, true, muns[i].Localizable);
                    if (Contains(busqueda.id_municipio, municipio[i]))
                    {
                        municipio[i].selected = true;
                    }
                }
                _municipio = false;
            }
            return base.Clone(municipio);
        }

        public override Item_Seleccionable[] Get_Localidad()
        {
            if (localidad == null || _localidad)
            {
                // Localities follow busqueda.id_municipio, with Localizable kept in each item's
                // tag.
                LocalidadDTO[] locs = Master_Manager.LocalidadManager.GetData_Rentas(busqueda.id_municipio);
                localidad = new Item_Seleccionable[locs.Length];
                for (int i = 0; i < locs.Length; i++)
                {
                    localidad[i] = new Item_Seleccionable(locs[i].id, locs[i].nombre, false, locs[i].cantidad_casas, true, locs[i].Localizable);
                    if (Contains(busqueda.id_localidad, localidad[i]))
                    {
                        localidad[i].selected = true;
                    }
                }
                _localidad = false;
            }

            return base.Clone(localidad);
        }
        #endregion

        #region Servicios
        /// <summary>
        /// Obtiene los servicios para mostrar
        /// </summary>
        /// <returns></returns>
        public Item_Seleccionable[] Get_Servicios()
        {
            if (servicios == null || _servicios)
            {
                // Services are not filtered by location. Each entry uses the three-argument
                // constructor, so count is 0 but count_visible is true, and ToString shows " (0)"
                // after the name.
                ServicioDTO[] data = Master_Manager.ServicioManager.GetData();
                servicios = new Item_Seleccionable[data.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    servicios[i] = new Item_Seleccionable(data[i].id, data[i].nombre, false);
                    // The cast assumes busqueda is a BusquedaRentaDTO, which the constructor and
                    // Reset_Busqueda ensure.
                    if (Contains(((BusquedaRentaDTO)busqueda).id_servicios, servicios[i]))
                    {
                        servicios[i].selected = true;
                    }
                }
                _servicios = false;
            }

            return base.Clone(servicios);
        }
        #endregion

        #region Precio
        /// <summary>
        /// Retorna en Item_Value el valor minimo(precio_min) y máximo(precio_max) del precio de la casa en la busqueda renta.
        /// </summary>
        /// <returns></returns>
        public Item_Value Get_Precio()
        {
            return new Item_Value(((BusquedaRentaDTO)busqueda).precio_min, ((BusquedaRentaDTO)busqueda).precio_max);
        }
        /// <summary>
        /// Establece los servicios que se toman en cuenta a la hora de hacer una busqueda renta
        /// </summary>
        public void Set_Servicios(Item_Seleccionable[] items)
        {
            // Only the ids of the given items are kept, whether or not each item is marked
            // selected; for example, items with ids 4 and 9 store {4, 9}. A null array throws at
            // items.Length before anything changes.
            long[] ids = new long[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                ids[i] = items[i].id;
            }
            ((BusquedaRentaDTO)busqueda).id_servicios = ids;
            // Flagging the cache makes the next Get_Servicios mark exactly these ids as selected.
            _servicios = true;
            // Cambio is set even if the same ids were already stored.
            Cambio = true;

            // comprueba q el estado sigue siendo default
            if (items.Length != 0)
            {
                // An empty array leaves IsDefaultState unchanged, and any non-empty one clears it
                // without being compared to the default ids.
                IsDefaultState = false;
            }
        }

        /// <summary>
        /// Establece el valor minimo(precio_min) y máximo(precio_max) del precio de la casa en la busqueda renta.
        /// </summary>
        public void Set_Precio(Item_Value item)
        {
            // For example, (100, 50) is accepted as is, while (-1, 50) throws before either field
            // or flag changes.
            if (!(item.valor_min >= 0 && item.valor_max >= 0))
            {
                throw new ArgumentException("Los valores del rango deben ser mayor o igual a cero.");
            }

            BusquedaRentaDTO busqueda_ = (BusquedaRentaDTO)this.busqueda;
            BusquedaRentaDTO busqueda_d = (BusquedaRentaDTO)this.busqueda_default;

            // Once Cambio is true it stays true; here it turns true only when a bound actually
            // changes.
            Cambio = Cambio || (busqueda_.precio_min != item.valor_min ||
                busqueda_.precio_max != item.valor_max);

            busqueda_.precio_min = item.valor_min;
            busqueda_.precio_max = item.valor_max;

            // comprueba q el estado sigue siendo default
            if (!(item.valor_min == busqueda_d.precio_min &&
                item.valor_max == busqueda_d.precio_max))
            {
                IsDefaultState = false;
            }
        }
        /// <summary>
        /// Establece el valor minimo del precio de la casa en la busqueda renta.
        /// </summary>
        public void Set_Precio_min(int val)
        {
            if (!(val >= 0))
            {
                throw new ArgumentException("Los valores del rango deben ser mayor o igual a cero.");
            }

            BusquedaRentaDTO busqueda_ = (BusquedaRentaDTO)this.busqueda;
            BusquedaRentaDTO busqueda_d = (BusquedaRentaDTO)this.busqueda_default;

            // Same rules as Set_Precio, for the lower bound only.
            Cambio = Cambio || (busqueda_.precio_min != val);

            busqueda_.precio_min = val;

            // comprueba q el estado sigue siendo default
            if (val != busqueda_d.precio_min)
            {
                IsDefaultState = false;
            }
        }
        /// <summary>
        /// Establece el valor maximo del precio de la casa en la busqueda renta.
        /// </summary>
        public void Set_Precio_max(int val)
        {
            if (!(val >= 0))
            {
                throw new ArgumentException("Los valores del rango deben ser mayor o igual a cero.");
            }

            BusquedaRentaDTO busqueda_ = (BusquedaRentaDTO)this.busqueda;
            BusquedaRentaDTO busqueda_d = (BusquedaRentaDTO)this.busqueda_default;

            // Same rules as Set_Precio, for the upper bound only.
            Cambio = Cambio || (busqueda_.precio_max != val);

            busqueda_.precio_max = val;

            // comprueba q el estado sigue siendo default
            if (val != busqueda_d.precio_max)
            {
                IsDefaultState = false;
            }
        }

        /// <summary>
        /// Borra los servicios por defecto
        /// </summary>
        public void Reset_Servicios()
        {
            // The default's array reference itself is assigned, so both DTOs point at the same
            // array until Set_Servicios stores a new one. Nulling the cache forces the next
            // Get_Servicios to rebuild from it, and IsDefaultState is not touched.
            Cambio = true;
            ((BusquedaRentaDTO)busqueda).id_servicios = ((BusquedaRentaDTO)busqueda_default).id_servicios;
            servicios = null;
        }

        /// <summary>
        /// Vuelve los valores del Precio a sus valores por defecto.
        /// </summary>
        public void Reset_Precio()
        {
            // Like Reset_Servicios, this sets Cambio unconditionally and leaves IsDefaultState as
            // it is.
            Cambio = true;
            ((BusquedaRentaDTO)busqueda).precio_min = ((BusquedaRentaDTO)busqueda_default).precio_min;
            ((BusquedaRentaDTO)busqueda).precio_max = ((BusquedaRentaDTO)busqueda_default).precio_max;
        }
        #endregion

        public override void Reset_Busqueda()
        {
            // The service cache and its flag belong to this class, so they are cleared here along
            // with the base reset; otherwise Get_Servicios could return selections from the
            // discarded search.
            _servicios = false;
            servicios = null;
            base.Reset_Busqueda();
            // Assigned last, so busqueda is a BusquedaRentaDTO again whatever the base reset
            // leaves.
            busqueda = new BusquedaRentaDTO();
        }

        /// <summary>
        /// Realiza la busqueda con los criteros establecidos
        /// </summary>
        /// <returns></returns>
        public BusquedaRentaResultDTO[] Busca()
        {
            return Master_Manager.BusquedaRentaManager.GetData((BusquedaRentaDTO)busqueda);
        }

        public BusquedaRentaResultDTO[] Busca(DataBase bd)
        {
            // Overload that passes the given DataBase through to the manager.
            return Master_Manager.BusquedaRentaManager.GetData((BusquedaRentaDTO)busqueda, bd);
        }
    }
}
