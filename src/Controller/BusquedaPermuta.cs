/*
 * Keeps the criteria of a swap (permuta) property search and turns the location data from
 * Master_Manager into selectable lists. Each Get_ method rebuilds its cached array only when it is
 * null or its flag is set, marks the entries whose ids are already in busqueda, and returns
 * base.Clone of the cache. The condition setters write into the BusquedaPermutaDTO held in
 * busqueda and compare against busqueda_default to update Cambio and IsDefaultState. Busca then
 * hands that DTO to the permuta manager.
 */
using System;
using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;

namespace SolraRix.Controller
{
    public class BusquedaPermuta : Busqueda
    {
        public BusquedaPermuta()
            : base()
        {
            // Both busqueda and busqueda_default must be BusquedaPermutaDTO instances, because
            // every cast in this class assumes that type; busqueda_default is only read here, as
            // the reference the setters compare against.
            busqueda = new BusquedaPermutaDTO();
            busqueda_default = new BusquedaPermutaDTO();
        }

        #region Overrides
        public override Item_Seleccionable[] Get_Provincia()
        {
            // The array is rebuilt only when nothing is cached yet or _provincia is true;
            // otherwise the earlier list, with its earlier selections, is returned.
            if (provincia == null || _provincia)
            {
                ProvinciaDTO[] provs = Master_Manager.ProvinciaManager.GetData_Permuta();
                provincia = new Item_Seleccionable[provs.Length];
                for (int i = 0; i < provs.Length; i++)
                {
                    // Entries start unselected with their house count visible; provinces carry no
                    // tag, unlike municipalities and localities.
                    provincia[i] = new Item_Seleccionable(provs[i].id, provs[i].nombre, false, provs[i].cantidad_casas, true);
                    if (Contains(busqueda.id_provincia, provincia[i]))
                    {
                        provincia[i].selected = true;
                    }
                }
                // Clearing the flag makes later calls reuse this array until something sets
                // _provincia again.
                _provincia = false;
            }

            return base.Clone(provincia);
        }

        public override Item_Seleccionable[] Get_Municipio()
        {
            if (municipio == null || _municipio)
            {
                // The list depends on the current busqueda.id_provincia, so after the province
                // selection changes it is refreshed only once _municipio has been set true;
                // otherwise the cached array from the earlier selection comes back.
                MunicipioDTO[] muns = Master_Manager.MunicipioManager.GetData_Permuta(busqueda.id_provincia);
                municipio = new Item_Seleccionable[muns.Length];
                for (int i = 0; i < muns.Length; i++)
                {
                    // Localizable goes into the tag field, so callers can read it back from each
                    // item.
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
                // Filtered by busqueda.id_municipio, with the same caching rule as the
                // municipality list.
                LocalidadDTO[] locs = Master_Manager.LocalidadManager.GetData_Permutas(busqueda.id_municipio);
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

        #region Condicion

        /// <summary>
        /// Retorna en Item_Value el valor minimo(condicion_inicial) y máximo(condicion_final) de la condidión de la casa en la busqueda permuta.
        /// </summary>
        /// <returns></returns>
        public Item_Value Get_Condicion()
        {

            return new Item_Value(((BusquedaPermutaDTO)busqueda).condicion_inicial, ((BusquedaPermutaDTO)busqueda).condicion_final);
        }
        /// <summary>
        /// Establece el valor minimo(condicion_inicial) y máximo(condicion_final) de la condidión de la casa en la busqueda permuta.
        /// </summary>
        public void Set_Condicion(Item_Value item)
        {
            // Only negative bounds are rejected, and min and max are stored in whatever order they
            // arrive; for example, (-1, 5) throws before anything changes.
            if (!(item.valor_min >= 0 && item.valor_max >= 0))
            {
                throw new ArgumentException("Los valores del rango deben ser mayor o igual a cero.");
            }

            BusquedaPermutaDTO busqueda_ = (BusquedaPermutaDTO)this.busqueda;
            BusquedaPermutaDTO busqueda_d = (BusquedaPermutaDTO)this.busqueda_default;

            // Cambio only moves from false to true here: once set it stays true, and it becomes
            // true only if either bound differs from what was stored.
            Cambio = Cambio || (busqueda_.condicion_inicial != item.valor_min || busqueda_.condicion_final != item.valor_max);

            busqueda_.condicion_inicial = item.valor_min;
            busqueda_.condicion_final = item.valor_max;

            // Trace: if the defaults are 0 and 0 and item is (2, 5), the fields become 2 and 5 and
            // IsDefaultState turns false; passing (0, 0) leaves IsDefaultState as it was, since no
            // method in this class sets it back to true.
            if (!(item.valor_min == busqueda_d.condicion_inicial &&
                item.valor_max == busqueda_d.condicion_final))
            {
                IsDefaultState = false;
            }
        }
        /// <summary>
        /// Establece el valor minimo de la condidión de la casa en la busqueda permuta.
        /// </summary>
        public void Set_Condicion_min(int val)
        {
            if (!(val >= 0))
            {
                throw new ArgumentException("Los valores del rango deben ser mayor o igual a cero.");
            }

            BusquedaPermutaDTO busqueda_ = (BusquedaPermutaDTO)this.busqueda;
            BusquedaPermutaDTO busqueda_d = (BusquedaPermutaDTO)this.busqueda_default;

            // Same flag rules as Set_Condicion, applied to the lower bound alone.
            Cambio = Cambio || (busqueda_.condicion_inicial != val);

            busqueda_.condicion_inicial = val;

            if (val != busqueda_d.condicion_inicial)
            {
                IsDefaultState = false;
            }
        }
        /// <summary>
        /// Establece el valor máximo de la condidión de la casa en la busqueda permuta.
        /// </summary>
        public void Set_Condicion_max(int val)
        {
            if (!(val >= 0))
            {
                throw new ArgumentException("Los valores del rango deben ser mayor o igual a cero.");
            }

            BusquedaPermutaDTO busqueda_ = (BusquedaPermutaDTO)this.busqueda;
            BusquedaPermutaDTO busqueda_d = (BusquedaPermutaDTO)this.busqueda_default;

            // Same rules again, applied to condicion_final only.
            Cambio = Cambio || (busqueda_.condicion_final != val);

            busqueda_.condicion_final = val;

            if (val != busqueda_d.condicion_final)
            {
                IsDefaultState = false;
            }
        }
        /// <summary>
        /// Vuelve los valores de la condicion a sus valores por defecto.
        /// </summary>
        public void Reset_Condicion()
        {
            // Cambio is set even when the values already match the defaults, and IsDefaultState is
            // left untouched.
            Cambio = true;
            ((BusquedaPermutaDTO)busqueda).condicion_inicial = ((BusquedaPermutaDTO)busqueda_default).condicion_inicial;
            ((BusquedaPermutaDTO)busqueda).condicion_final = ((BusquedaPermutaDTO)busqueda_default).condicion_final;
        }

        #endregion

        public override void Reset_Busqueda()
        {
            base.Reset_Busqueda();
            // Assigned after the base reset, so busqueda is again a fresh BusquedaPermutaDTO
            // whatever the base leaves behind, which the casts in this class rely on.
            busqueda = new BusquedaPermutaDTO();
        }

        /// <summary>
        /// Realiza la busqueda con los criteros establecidos
        /// </summary>
        /// <returns></returns>
        public BusquedaPermutaResultDTO[] Busca()
        {
            return Master_Manager.BusquedaPermutaManager.GetData((BusquedaPermutaDTO)busqueda);
        }

        public BusquedaPermutaResultDTO[] Busca(DataBase bd)
        {
            // Same query as Busca(), with the given DataBase passed through to the manager.
            return Master_Manager.BusquedaPermutaManager.GetData((BusquedaPermutaDTO)busqueda, bd);
        }

        /// <summary>
        /// Muestra las casas permutadas en la busqueda.
        /// </summary>
        public bool Mostrar_Permutadas
        {
            get
            {
                // Reads straight from the DTO, so the flag travels with the next Busca; the setter
                // does not touch Cambio or IsDefaultState.
                return ((BusquedaPermutaDTO)busqueda).mostrar_permutadas;
            }
            set
            {
                ((BusquedaPermutaDTO)busqueda).mostrar_permutadas = value;
            }
        }

        public BusquedaPermuta Clone()
        {
            // MemberwiseClone shares every reference field with the original, including
            // busqueda_default and the cached item arrays; only busqueda is replaced, with the
            // result of busqueda.Clone(), instead of being shared.
            BusquedaPermuta clone = (BusquedaPermuta)this.MemberwiseClone();
            clone.busqueda = this.busqueda.Clone();
            return clone;
        }
    }
}
