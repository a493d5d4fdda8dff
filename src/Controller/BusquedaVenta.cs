/*
 * Holds the criteria of a sale (venta) property search: cached location lists built from the
 * managers' sale data, and a price range kept in a BusquedaVentaDTO. Each Get_ method rebuilds its
 * array only when it is null or flagged, and marks the entries already in busqueda. The price
 * setters reject negatives and compare against busqueda_default to raise Cambio and clear
 * IsDefaultState. Busca sends the DTO to the sale search manager, and Clone copies the controller
 * with busqueda replaced rather than shared.
 */
using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using System;

namespace SolraRix.Controller
{
    public class BusquedaVenta : Busqueda
    {
        #region Atributos y Constructor
        public BusquedaVenta()
            : base()
        {
            // Both DTOs must be BusquedaVentaDTO, as every cast below assumes.
            busqueda = new BusquedaVentaDTO();
            busqueda_default = new BusquedaVentaDTO();
        }
        #endregion

        #region Override
        public override Item_Seleccionable[] Get_Provincia()
        {
            // Rebuilds from sale data only when nothing is cached or _provincia is set, and clears
            // the flag afterwards.
            if (provincia == null || _provincia)
            {
                ProvinciaDTO[] provs = Master_Manager.ProvinciaManager.GetData_Ventas();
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
                // Uses the province ids selected at rebuild time; without _municipio set, a later
                // province change still returns the older list.
                MunicipioDTO[] muns = Master_Manager.MunicipioManager.GetData_Ventas(busqueda.id_provincia);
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
                // Localities follow busqueda.id_municipio, and Localizable is kept in each item's
                // tag.
                LocalidadDTO[] locs = Master_Manager.LocalidadManager.GetData_Ventas(busqueda.id_municipio);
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

        #region Precio
        /// <summary>
        /// Retorna en Item_Value el valor minimo(precio_min) y máximo(precio_max) del precio de la casa en la busqueda venta.
        /// </summary>
        /// <returns></returns>
        public Item_Value Get_Precio()
        {
            return new Item_Value(((BusquedaVentaDTO)busqueda).precio_min, ((BusquedaVentaDTO)busqueda).precio_max);
        }
        /// <summary>
        /// Establece el valor minimo(precio_min) y máximo(precio_max) del precio de la casa en la busqueda venta.
        /// </summary>
        public void Set_Precio(Item_Value item)
        {
            // Only negative values are rejected; the order of min and max is not checked.
            if (!(item.valor_min >= 0 && item.valor_max >= 0))
            {
                throw new ArgumentException("Los valores del rango deben ser mayor o igual a cero.");
            }

            BusquedaVentaDTO busqueda_ = (BusquedaVentaDTO)this.busqueda;
            BusquedaVentaDTO busqueda_d = (BusquedaVentaDTO)this.busqueda_default;

            // Cambio stays true once set; here it becomes true only when a bound differs from the
            // stored one.
            Cambio = Cambio || (busqueda_.precio_min != item.valor_min ||
                busqueda_.precio_max != item.valor_max);

            busqueda_.precio_min = item.valor_min;
            busqueda_.precio_max = item.valor_max;

            // Trace: if the defaults are 0 and 0, item (0, 300) differs in precio_max, so
            // IsDefaultState turns false; item (0, 0) leaves it as it was, since nothing in this
            // class sets it back to true.
            if (!(item.valor_min == busqueda_d.precio_min &&
                item.valor_max == busqueda_d.precio_max))
            {
                IsDefaultState = false;
            }
        }
        /// <summary>
        /// Establece el valor minimo del precio de la casa en la busqueda venta.
        /// </summary>
        public void Set_Precio_min(int val)
        {
            if (!(val >= 0))
            {
                throw new ArgumentException("Los valores del rango deben ser mayor o igual a cero.");
            }

            BusquedaVentaDTO busqueda_ = (BusquedaVentaDTO)this.busqueda;
            BusquedaVentaDTO busqueda_d = (BusquedaVentaDTO)this.busqueda_default;

            // Same rules as Set_Precio, for the lower bound alone.
            Cambio = Cambio || (busqueda_.precio_min != val);

            busqueda_.precio_min = val;

            if (val != busqueda_d.precio_min)
            {
                IsDefaultState = false;
            }
        }
        /// <summary>
        /// Establece el valor maximo del precio de la casa en la busqueda venta.
        /// </summary>
        public void Set_Precio_max(int val)
        {
            if (!(val >= 0))
            {
                throw new ArgumentException("Los valores del rango deben ser mayor o igual a cero.");
            }

            BusquedaVentaDTO busqueda_ = (BusquedaVentaDTO)this.busqueda;
            BusquedaVentaDTO busqueda_d = (BusquedaVentaDTO)this.busqueda_default;

            // Same rules as Set_Precio, for the upper bound alone.
            Cambio = Cambio || (busqueda_.precio_max != val);

            busqueda_.precio_max = val;

            if (val != busqueda_d.precio_max)
            {
                IsDefaultState = false;
            }
        }
        /// <summary>
        /// Vuelve los valores del Precio a sus valores por defecto.
        /// </summary>
        public void Reset_Precio()
        {
            // Cambio is set even when the price already equals the default, and IsDefaultState is
            // not restored.
            Cambio = true;
            BusquedaVentaDTO busqueda_ = (BusquedaVentaDTO)busqueda;
            BusquedaVentaDTO busqueda_d = (BusquedaVentaDTO)busqueda_default;

            busqueda_.precio_min = busqueda_d.precio_min;
            busqueda_.precio_max = busqueda_d.precio_max;
        }
        #endregion

        public override void Reset_Busqueda()
        {
            base.Reset_Busqueda();
            // Assigned after the base reset, so busqueda is again a BusquedaVentaDTO, which the
            // casts in this class need.
            busqueda = new BusquedaVentaDTO();
        }

        /// <summary>
        /// Realiza la busqueda con los criteros establecidos
        /// </summary>
        /// <returns></returns>
        public BusquedaVentaResultDTO[] Busca()
        {
            return Master_Manager.BusquedaVentaManager.GetData((BusquedaVentaDTO)busqueda);
        }

        public BusquedaVentaResultDTO[] Busca(DataBase bd)
        {
            // Same query as Busca(), with the given DataBase passed to the manager.
            return Master_Manager.BusquedaVentaManager.GetData((BusquedaVentaDTO)busqueda, bd);
        }

        /// <summary>
        /// Muestra las casas vendidas en la busqueda.
        /// </summary>
        public bool Mostrar_Vendidas
        {
            get
            {
                // Reads straight from the DTO, so the value reaches the manager with the next
                // Busca; the setter does not touch Cambio or IsDefaultState.
                return ((BusquedaVentaDTO)busqueda).mostrar_vendidas;
            }
            set
            {
                ((BusquedaVentaDTO)busqueda).mostrar_vendidas = value;
            }
        }

        public BusquedaVenta Clone()
        {
            // MemberwiseClone shares busqueda_default and the cached arrays with the original;
            // only busqueda is swapped for busqueda.Clone().
            BusquedaVenta clone = (BusquedaVenta)this.MemberwiseClone();
            clone.busqueda = this.busqueda.Clone();
            return clone;
        }
    }
}
