/*
 * Holds the criteria of a property search and the option lists a search screen shows for them. The
 * abstract Busqueda keeps the current criteria in one BusquedaDTO and compares them with a second
 * BusquedaDTO to track whether the user has left the default state. Each selectable list is loaded
 * from a Master_Manager manager, cached, marked with the ids already chosen and handed out as a
 * copy; the matching Set_ method stores the ids, flags the list for reload and raises Cambio.
 * Province, municipality and locality form a cascade: municipalities are fetched for the chosen
 * province ids and localities for the chosen municipality ids, so changing a higher level clears
 * the lower ones. BusquedaFavoritos is a separate group of static pass-throughs to the favourites
 * manager.
 */
using System;
using System.Collections.Generic;

using SolraRix.Model;
using SolraRix.Model.Managers;
using SolraRix.Model.DTO;

namespace SolraRix.Controller
{
    /// <summary>
    /// Base for concrete searches; only the three location getters and Reset_Busqueda are virtual,
    /// and the location caches and their flags are protected so overrides can rebuild them.
    /// </summary>
    public abstract class Busqueda
    {
        /// <summary>
        /// Criteria being edited; every getter reads selections and ranges from here and every
        /// setter writes into it.
        /// </summary>
        protected BusquedaDTO busqueda = new BusquedaDTO();
        /// <summary>
        /// Not written by any member of this class; it is the baseline that setters compare against
        /// for IsDefaultState and that Reset_ methods copy back from.
        /// </summary>
        protected BusquedaDTO busqueda_default = new BusquedaDTO();
        
        /// <summary>
        /// Cached option lists, null until first loaded or after a reset; they are never returned
        /// directly, only as copies made by Clone.
        /// </summary>
        protected Item_Seleccionable[] provincia = null;
        protected Item_Seleccionable[] municipio = null;
        protected Item_Seleccionable[] localidad = null;
        private Item_Seleccionable[] tipoCasa = null;
        private Item_Seleccionable[] estadoCasa = null;
        private Item_Seleccionable[] tipoConstruccion = null;
        private Item_Seleccionable[] tipoCocina = null;
        private Item_Seleccionable[] extras = null;
        
        /// <summary>
        /// Reload flags: true means the cached list of the same name is stale and the next Get_
        /// call must fetch it again even though it is not null. Set_ methods raise them and Get_
        /// methods clear them after reloading.
        /// </summary>
        protected bool _provincia = false;
        protected bool _municipio = false;
        protected bool _localidad = false;

        private bool _tipoCasa = false;
        private bool _estadoCasa = false;
        private bool _tipoConstruccion = false;
        private bool _tipoCocina = false;
        private bool _extras = false;

        /// <summary>
        /// Starts true, so the criteria count as changed before anything is set.
        /// </summary>
        private bool cambio = true;
        /// <summary>
        /// Sticky change flag: setters only OR into it or set it to true, so once true it stays
        /// true until an outside caller assigns false. Example: with Cambio false and
        /// elementos_desde 0, Set_elementos_desde(0) leaves it false, Set_elementos_desde(20) makes
        /// it true, and a later Set_elementos_desde(0) keeps it true.
        /// </summary>
        public bool Cambio
        {
            get { return cambio; }
            set { cambio = value; }
        }

        /// <summary>
        /// Becomes false as soon as a setter stores a non-empty selection or a range value
        /// different from busqueda_default; setting a value back to its default or calling an
        /// individual Reset_ method does not restore it, only Reset_Busqueda does.
        /// </summary>
        public bool IsDefaultState = true;

        #region Encapsulamientos
        protected Busqueda()
        {
        }
        #endregion


        #region Clonacion de listas
        /// <summary>
        /// Builds new Item_Seleccionable objects field by field, so changes a caller makes to the
        /// returned items, such as toggling selected, do not reach the cached list. A null list
        /// throws NullReferenceException.
        /// </summary>
        protected Item_Seleccionable[] Clone(Item_Seleccionable[] list)
        {
            Item_Seleccionable[] clon = new Item_Seleccionable[list.Length];
            for (int i = 0; i < list.Length; i++)
                clon[i] = new Item_Seleccionable(list[i].id, list[i].nombre, list[i].selected, list[i].count, list[i].count_visible, list[i].tag);
            return clon;
        }
        protected Item_Value[] Clone(Item_Value[] list)
        {
            Item_Value[] clon = new Item_Value[list.Length];
            for (int i = 0; i < list.Length; i++)
                clon[i] = new Item_Value(list[i].valor_min, list[i].valor_max);
            return clon;
        }
        #endregion
        
        #region Funciones accesorias

        /// <summary>
        /// Linear scan for the item's id; a null array counts as no selection and returns false,
        /// and an empty array falls through to false as well.
        /// </summary>
        protected bool Contains(Int64[] array, Item_Seleccionable item)
        {
            if (array == null)
                return false;
            else
            {
                foreach (Int64 a in array)
                {
                    if (a == item.id)
                        return true;
                }
            }
            return false;
        }

        #endregion

        #region Busquedas
        /// <summary>
        /// Returns a copy of the cache when it exists and is not flagged stale; otherwise rebuilds
        /// the province list from the manager, marks as selected each entry whose id is in
        /// busqueda.id_provincia, clears the flag and returns a copy. Ids kept in the criteria but
        /// no longer returned by the manager simply have no matching item.
        /// </summary>
        public virtual Item_Seleccionable[] Get_Provincia()
        {
            if (provincia != null && _provincia == false)
                return Clone(provincia);
            // This call takes no filter, so provinces are the root of the location cascade.
            ProvinciaDTO[] dto = Master_Manager.ProvinciaManager.GetData_Ventas();
            provincia = new Item_Seleccionable[dto.Length];
            for (int i = 0; i < dto.Length; i++)
            {
                provincia[i] = new Item_Seleccionable(dto[i].id, dto[i].nombre, false, dto[i].cantidad_casas, true);
                if (Contains(busqueda.id_provincia, provincia[i]))
                    provincia[i].selected = true;
            }
            // Cleared only after the rebuild, so a manager call that throws leaves the flag set
            // and the next call tries again.
            _provincia = false;
            return Clone(provincia);
        }
        /// <summary>
        /// Municipalities are fetched for the province ids stored at call time; Set_Provincia flags
        /// this list stale so it is refetched after the province choice changes.
        /// </summary>
        public virtual Item_Seleccionable[] Get_Municipio()
        {
            if (municipio != null && _municipio == false)
                return Clone(municipio);
            MunicipioDTO[] dto = Master_Manager.MunicipioManager.GetData_Ventas(busqueda.id_provincia);
            municipio = new Item_Seleccionable[dto.Length];
            for (int i = 0; i < dto.Length; i++)
            {
                municipio[i] = new Item_Seleccionable(dto[i].id, dto[i].nombre, false, dto[i].cantidad_casas, true);
                if (Contains(busqueda.id_municipio, municipio[i]))
                    municipio[i].selected = true;
            }
            _municipio = false;
            return Clone(municipio);
        }
        /// <summary>
        /// Same as Get_Municipio one level down: the locality list is fetched for
        /// busqueda.id_municipio.
        /// </summary>
        public virtual Item_Seleccionable[] Get_Localidad()
        {
            if (localidad != null && _localidad == false)
                return Clone(localidad);
            LocalidadDTO[] dto = Master_Manager.LocalidadManager.GetData_Ventas(busqueda.id_municipio);
            localidad = new Item_Seleccionable[dto.Length];
            for (int i = 0; i < dto.Length; i++)
            {
                localidad[i] = new Item_Seleccionable(dto[i].id, dto[i].nombre, false, dto[i].cantidad_casas, true);
                if (Contains(busqueda.id_localidad, localidad[i]))
                    localidad[i].selected = true;
            }
            _localidad = false;
            return Clone(localidad);
        }
        /// <summary>
        /// The type lists use the manager's unfiltered GetData and the three-argument
        /// Item_Seleccionable constructor, whereas the location lists also pass cantidad_casas and
        /// true; the cache and flag handling matches Get_Provincia.
        /// </summary>
        public Item_Seleccionable[] Get_TipoCasa()
        {
            if (tipoCasa != null && _tipoCasa == false)
                return Clone(tipoCasa);
            TipoCasaDTO[] dto = Master_Manager.TipoCasaManager.GetData();
            tipoCasa = new Item_Seleccionable[dto.Length];
            for (int i = 0; i < dto.Length; i++)
            {
                tipoCasa[i] = new Item_Seleccionable(dto[i].id, dto[i].nombre, false);
                if (Contains(busqueda.id_tipoCasa, tipoCasa[i]))
                    tipoCasa[i].selected = true;
            }
            _tipoCasa = false;
            return Clone(tipoCasa);
        }
        public Item_Seleccionable[] Get_EstadoCasa()
        {
            if (estadoCasa != null && _estadoCasa == false)
                return Clone(estadoCasa);
            EstadoCasaDTO[] dto = Master_Manager.EstadoCasaManager.GetData();
            estadoCasa = new Item_Seleccionable[dto.Length];
            for (int i = 0; i < dto.Length; i++)
            {
                estadoCasa[i] = new Item_Seleccionable(dto[i].id, dto[i].nombre, false);
                if (Contains(busqueda.id_estadoCasa, estadoCasa[i]))
                    estadoCasa[i].selected = true;
            }
            _estadoCasa = false;
            return Clone(estadoCasa);
        }
        public Item_Seleccionable[] Get_TipoConstruccion()
        {
            if (tipoConstruccion != null && _tipoConstruccion == false)
                return Clone(tipoConstruccion);
            TipoConstruccionDTO[] dto = Master_Manager.TipoConstruccionManager.GetData();
            tipoConstruccion = new Item_Seleccionable[dto.Length];
            for (int i = 0; i < dto.Length; i++)
            {
                tipoConstruccion[i] = new Item_Seleccionable(dto[i].id, dto[i].nombre, false);
                if (Contains(busqueda.id_tipoConstruccion, tipoConstruccion[i]))
                    tipoConstruccion[i].selected = true;
            }
            _tipoConstruccion = false;
            return Clone(tipoConstruccion);
        }
        public Item_Seleccionable[] Get_TipoCocina()
        {
            if (tipoCocina != null && _tipoCocina == false)
                return Clone(tipoCocina);
            TipoCocinaDTO[] dto = Master_Manager.TipoCocinaManager.GetData();
            tipoCocina = new Item_Seleccionable[dto.Length];
            for (int i = 0; i < dto.Length; i++)
            {
                tipoCocina[i] = new Item_Seleccionable(dto[i].id, dto[i].nombre, false);
                if (Contains(busqueda.id_tipoCocina, tipoCocina[i]))
                    tipoCocina[i].selected = true;
            }
            _tipoCocina = false;
            return Clone(tipoCocina);
        }
        public Item_Seleccionable[] Get_Extras()
        {
            if (extras != null && _extras == false)
                return Clone(extras);
            ExtrasDTO[] dto = Master_Manager.ExtrasManager.GetData();
            extras = new Item_Seleccionable[dto.Length];
            for (int i = 0; i < dto.Length; i++)
            {
                extras[i] = new Item_Seleccionable(dto[i].id, dto[i].nombre, false);
                if (Contains(busqueda.id_extras, extras[i]))
                    extras[i].selected = true;
            }
            _extras = false;
            return Clone(extras);
        }
        /// <summary>
        /// Range getters build a fresh Item_Value from the DTO's min and max on each call, so
        /// editing the result has no effect until it is passed to the matching Set_ method.
        /// </summary>
        public Item_Value Get_Habitaciones()
        {
            return new Item_Value(busqueda.habitaciones_min, busqueda.habitaciones_max);
        }
        public Item_Value Get_Bannos()
        {
            return new Item_Value(busqueda.bannos_min, busqueda.bannos_max);
        }
        public Item_Value Get_Plantas()
        {
            return new Item_Value(busqueda.plantas_min, busqueda.plantas_max);
        }
        public Item_Value Get_Piso()
        {
            return new Item_Value(busqueda.piso_min, busqueda.piso_max);
        }
        public Item_Value Get_Superficie()
        {
            return new Item_Value(busqueda.superficie_min, busqueda.superficie_max);
        }
        #endregion
        #region Configurar busqueda

        #region Elementos

        /// <summary>
        /// Paging start; zero is allowed and negatives throw ArgumentException before anything is
        /// stored. Only a different value raises Cambio.
        /// </summary>
        public void Set_elementos_desde(int pos)
        {
            if(pos<0)
                throw new ArgumentException("No se puede retornar un resultado menor que :cero:");
            Cambio = Cambio || busqueda.elementos_desde != pos;
            busqueda.elementos_desde = pos;
        }

        /// <summary>
        /// Page size must be at least one; zero or a negative value throws and leaves the criteria
        /// unchanged.
        /// </summary>
        public void Set_elementos_cantidad(int cantidad)
        {
            if (cantidad < 1)
                throw new ArgumentException("La cantidad de elementos a retornar na puede ser menor que :uno:");
            Cambio = Cambio || busqueda.elementos_cantidad != cantidad;
            busqueda.elementos_cantidad = cantidad;
        }

        #endregion
        #region Configurar campos
        
        /// <summary>
        /// Order-insensitive equality of two id arrays. Equal references, including both null, are
        /// equal; one null and one not is unequal, so an empty array never equals null. Otherwise
        /// it sorts copies and compares position by position: {3,1} and {1,3} both become {1,3} and
        /// match, while {1,1,2} and {1,2,2} have equal length but differ at index 1.
        /// </summary>
        private bool Compare(long[] a, long[] b)
        {
            if (a == b)
                return true;
            if (a == null)
                return b == null;
            if (b == null)
                return a == null;
            if (a.Length != b.Length)
                return false;

            // The sort runs on List copies, so the caller's arrays, including those stored in
            // busqueda, keep their order.
            List<long> la = new List<long>(a); la.Sort();
            a = la.ToArray();
            List<long> lb = new List<long>(b); lb.Sort();
            b = lb.ToArray();

            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i])
                    return false;
            return true;
        }
        /// <summary>
        /// Stores the id of every given item regardless of its selected field, so callers pass only
        /// the items to keep. items must not be null, or reading its Length throws.
        /// </summary>
        public void Set_Provincia(Item_Seleccionable[] items)
        {
            Int64[] ids = new Int64[items.Length];
            for (int i = 0; i < items.Length; i++)
                ids[i] = items[i].id;
            // The new ids are compared with the old ones before they are overwritten; swapping
            // these two lines would always compare an array with itself.
            Cambio = Cambio || !Compare(ids, busqueda.id_provincia);
            busqueda.id_provincia = ids;

            // A new province choice invalidates the lower levels: all three lists are flagged for
            // reload and the municipality and locality selections are replaced by empty arrays.
            // Example: choosing province 5 after municipality 12 was chosen leaves id_municipio
            // empty, and the next Get_Municipio fetches municipalities for {5}.
            _provincia = true;
            _municipio = true;
            Set_Municipio(new Item_Seleccionable[] { });
            _localidad = true;
            Set_Localidad(new Item_Seleccionable[] { });
            // Clearing to an empty selection leaves IsDefaultState as it was.
            if(items.Length != 0)
                IsDefaultState = false;
        }
        /// <summary>
        /// Same cascade one level down: only the locality selection is cleared and its list
        /// flagged.
        /// </summary>
        public void Set_Municipio(Item_Seleccionable[] items)
        {
            Int64[] ids = new Int64[items.Length];
            for (int i = 0; i < items.Length; i++)
                ids[i] = items[i].id;
            Cambio = Cambio || !Compare(ids, busqueda.id_municipio);
            busqueda.id_municipio = ids;

            _municipio = true;
            _localidad = true;
            Set_Localidad(new Item_Seleccionable[] { });
            if (items.Length != 0)
                IsDefaultState = false;
        }
        public void Set_Localidad(Item_Seleccionable[] items)
        {
            Int64[] ids = new Int64[items.Length];
            for (int i = 0; i < items.Length; i++)
                ids[i] = items[i].id;
            Cambio = Cambio || !Compare(ids, busqueda.id_localidad);
            busqueda.id_localidad = ids;

            _localidad = true;
            if (items.Length != 0)
                IsDefaultState = false;
        }

        /// <summary>
        /// Unlike the location setters, the type, state, construction, kitchen and extras setters
        /// raise Cambio unconditionally, even when the same ids are stored again.
        /// </summary>
        public void Set_TipoCasa(Item_Seleccionable[] items)
        {
            Int64[] ids = new Int64[items.Length];
            for (int i = 0; i < items.Length; i++)
                ids[i] = items[i].id;
            busqueda.id_tipoCasa = ids;

            _tipoCasa = true;
            Cambio = true;
            if (items.Length != 0)
                IsDefaultState = false;
        }
        public void Set_EstadoCasa(Item_Seleccionable[] items)
        {
            Int64[] ids = new Int64[items.Length];
            for (int i = 0; i < items.Length; i++)
                ids[i] = items[i].id;
            busqueda.id_estadoCasa = ids;

            _estadoCasa = true;
            Cambio = true;
            if (items.Length != 0)
                IsDefaultState = false;
        }
        public void Set_TipoConstruccion(Item_Seleccionable[] items)
        {
            Int64[] ids = new Int64[items.Length];
            for (int i = 0; i < items.Length; i++)
                ids[i] = items[i].id;
            busqueda.id_tipoConstruccion = ids;

            _tipoConstruccion = true;
            Cambio = true;
            if (items.Length != 0)
                IsDefaultState = false;
        }
        public void Set_TipoCocina(Item_Seleccionable[] items)
        {
            Int64[] ids = new Int64[items.Length];
            for (int i = 0; i < items.Length; i++)
                ids[i] = items[i].id;
            busqueda.id_tipoCocina = ids;

            _tipoCocina = true;
            Cambio = true;
            if (items.Length != 0)
                IsDefaultState = false;
        }
        
        public void Set_Extras(Item_Seleccionable[] items)
        {
            Int64[] ids = new Int64[items.Length];
            for (int i = 0; i < items.Length; i++)
                ids[i] = items[i].id;
            busqueda.id_extras = ids;

            _extras = true;
            Cambio = true;
            if (items.Length != 0)
                IsDefaultState = false;
        }

        //habitaciones
        public void Set_Habitaciones(Item_Value item)
        {
            // Either bound below zero throws before anything is stored; the setters check only the
            // sign, so a min above the max is stored as given.
            if (item.valor_min < 0 || item.valor_max < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.habitaciones_min != item.valor_min || busqueda.habitaciones_max != item.valor_max;
            busqueda.habitaciones_min = item.valor_min;
            busqueda.habitaciones_max = item.valor_max;
            // IsDefaultState turns false when either bound differs from busqueda_default and is
            // never set back to true here.
            if (item.valor_min != busqueda_default.habitaciones_min || item.valor_max != busqueda_default.habitaciones_max)
                IsDefaultState = false;
        }
        /// <summary>
        /// Single-bound variants follow the same rules for one side of the range.
        /// </summary>
        public void Set_Habitaciones_min(int val)
        {
            if (val < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.habitaciones_min != val;
            busqueda.habitaciones_min = val;
            if (val != busqueda_default.habitaciones_min)
                IsDefaultState = false;
        }
        public void Set_Habitaciones_max(int val)
        {
            if (val < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.habitaciones_max != val;
            busqueda.habitaciones_max = val;
            if (val != busqueda_default.habitaciones_max)
                IsDefaultState = false;
        }
        //baños
        public void Set_Bannos(Item_Value item)
        {
            if (item.valor_min < 0 || item.valor_max < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.bannos_min != item.valor_min || busqueda.bannos_max != item.valor_max;
            busqueda.bannos_min = item.valor_min;
            busqueda.bannos_max = item.valor_max;
            if (item.valor_min != busqueda_default.bannos_min || item.valor_max != busqueda_default.bannos_max)
                IsDefaultState = false;
        }
        public void Set_Bannos_min(int val)
        {
            if (val < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.bannos_min != val;
            busqueda.bannos_min = val;
            if (val != busqueda_default.bannos_min)
                IsDefaultState = false;
        }
        public void Set_Bannos_max(int val)
        {
            if (val < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.bannos_max != val;
            busqueda.bannos_max = val;
            if (val != busqueda_default.bannos_max)
                IsDefaultState = false;
        }
        //plantas
        public void Set_Plantas(Item_Value item)
        {
            if (item.valor_min < 0 || item.valor_max < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.plantas_min != item.valor_min || busqueda.plantas_max != item.valor_max;
            busqueda.plantas_min = item.valor_min;
            busqueda.plantas_max = item.valor_max;
            if (item.valor_min != busqueda_default.plantas_min || item.valor_max != busqueda_default.plantas_max)
                IsDefaultState = false;
        }
        public void Set_Plantas_min(int val)
        {
            if (val < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.plantas_min != val;
            busqueda.plantas_min = val;
            if (val != busqueda_default.plantas_min)
                IsDefaultState = false;
        }
        public void Set_Plantas_max(int val)
        {
            if (val < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.plantas_max != val;
            busqueda.plantas_max = val;
            if (val != busqueda_default.plantas_max)
                IsDefaultState = false;
        }
        //piso
        public void Set_Piso(Item_Value item)
        {
            // The floor range has no sign check, so negative bounds are accepted and stored.
            Cambio = Cambio || busqueda.piso_min != item.valor_min || busqueda.piso_max != item.valor_max;
            busqueda.piso_min = item.valor_min;
            busqueda.piso_max = item.valor_max;
            if (item.valor_min != busqueda_default.piso_min || item.valor_max != busqueda_default.piso_max)
                IsDefaultState = false;
        }
        /// <summary>
        /// Like Set_Piso, accepts negative values.
        /// </summary>
        public void Set_Piso_min(int val)
        {
            Cambio = Cambio || busqueda.piso_min != val;
            busqueda.piso_min = val;
            if (val != busqueda_default.piso_min)
                IsDefaultState = false;
        }
        public void Set_Piso_max(int val)
        {
            Cambio = Cambio || busqueda.piso_max != val;
            busqueda.piso_max = val;
            if (val != busqueda_default.piso_max)
                IsDefaultState = false;
        }
        //superficie
        public void Set_Superficie(Item_Value item)
        {
            if (item.valor_min < 0 || item.valor_max < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.superficie_min != item.valor_min || busqueda.superficie_max != item.valor_max;
            busqueda.superficie_min = item.valor_min;
            busqueda.superficie_max = item.valor_max;
            if (item.valor_min != busqueda_default.superficie_min || item.valor_max != busqueda_default.superficie_max)
                IsDefaultState = false;
        }
        public void Set_Superficie_min(int val)
        {
            if (val < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.superficie_min != val;
            busqueda.superficie_min = val;
            if (val != busqueda_default.superficie_min)
                IsDefaultState = false;
        }
        public void Set_Superficie_max(int val)
        {
            if (val < 0)
                throw new ArgumentException("Los valores no pueden ser menores que :cero:");
            Cambio = Cambio || busqueda.superficie_max != val;
            busqueda.superficie_max = val;
            if (val != busqueda_default.superficie_max)
                IsDefaultState = false;
        }

        #endregion
        #region Configurar Opcionales
        //---------------Inmobiliaria--------------------
        public bool Mostrar_Gestores_Inmovoliarios
        {
            get { return busqueda.mostrar_gestores; }
            set
            {
                // Writes the backing field directly and raises the change flag only when the value
                // actually differs; IsDefaultState is not touched.
                if (value != busqueda.mostrar_gestores)
                {
                    busqueda.mostrar_gestores = value;
                    this.cambio = true;
                }
            }
        }
        public void Reset_Mostrar_Gestores_Inmovoliarios()
        {
            // Raises Cambio even if the value already equals the default.
            Cambio = true;
            busqueda.mostrar_gestores = busqueda_default.mostrar_gestores;
        }
        //---------------Ubicacion--------------------
        public void Reset_Ubicacion()
        {
            // Nulling the caches forces the next Get_ call to reload regardless of the stale
            // flags. The default id arrays are assigned by reference, and the setters shown
            // replace arrays rather than writing into them.
            Cambio = true;
            busqueda.id_provincia = busqueda_default.id_provincia;
            provincia = null;
            busqueda.id_municipio = busqueda_default.id_municipio;
            municipio = null;
            busqueda.id_localidad = busqueda_default.id_localidad;
            localidad = null;
        }
        /// <summary>
        /// Resets only the province level; unlike Set_Provincia, it leaves the municipality and
        /// locality selections in place.
        /// </summary>
        public void Reset_Provincia()
        {
            Cambio = true;
            busqueda.id_provincia = busqueda_default.id_provincia;
            provincia = null;
        }
        public void Reset_Municipio()
        {
            Cambio = true;
            busqueda.id_municipio = busqueda_default.id_municipio;
            municipio = null;
        }
        public void Reset_Localidad()
        {
            Cambio = true;
            busqueda.id_localidad = busqueda_default.id_localidad;
            localidad = null;
        }

        //---------------tipo de casa--------------------
        public void Reset_TipoCasa()
        {
            Cambio = true;
            busqueda.id_tipoCasa = busqueda_default.id_tipoCasa;
            tipoCasa = null;
        }

        //---------------estado de la casa--------------------
        public void Reset_EstadoCasa()
        {
            Cambio = true;
            busqueda.id_estadoCasa = busqueda_default.id_estadoCasa;
            estadoCasa = null;
        }

        //---------------tipo de construccion--------------------
        public void Reset_TipoConstruccion()
        {
            Cambio = true;
            busqueda.id_tipoConstruccion = busqueda_default.id_tipoConstruccion;
            tipoConstruccion = null;
        }

        //---------------tipo de cocina--------------------
        public void Reset_TipoCocina()
        {
            Cambio = true;
            busqueda.id_tipoCocina = busqueda_default.id_tipoCocina;
            tipoCocina = null;
        }

        //---------------extrass--------------------
        public void Reset_Extras()
        {
            Cambio = true;
            busqueda.id_extras = busqueda_default.id_extras;
            extras = null;
        }

        //---------------Habitaciones--------------------
        public void Reset_Habitaciones()
        {
            // Range resets copy both bounds from busqueda_default and raise Cambio; IsDefaultState
            // is left unchanged.
            Cambio = true;
            busqueda.habitaciones_min = busqueda_default.habitaciones_min;
            busqueda.habitaciones_max = busqueda_default.habitaciones_max;
        }

        //---------------bannoss--------------------
        public void Reset_Bannos()
        {
            Cambio = true;
            busqueda.bannos_min = busqueda_default.bannos_min;
            busqueda.bannos_max = busqueda_default.bannos_max;
        }

        //---------------Plantass--------------------
        public void Reset_Plantas()
        {
            Cambio = true;
            busqueda.plantas_min = busqueda_default.plantas_min;
            busqueda.plantas_max = busqueda_default.plantas_max;
        }

        //---------------Piso--------------------
        public void Reset_Piso()
        {
            Cambio = true;
            busqueda.piso_min = busqueda_default.piso_min;
            busqueda.piso_max = busqueda_default.piso_max;
        }

        //---------------superficies--------------------
        public void Reset_Superficie()
        {
            Cambio = true;
            busqueda.superficie_min = busqueda_default.superficie_min;
            busqueda.superficie_max = busqueda_default.superficie_max;
        }
        //---------------Reset_Busqueda--------------------
        public virtual void Reset_Busqueda()
        {
            // These two calls must run while busqueda still holds the current DTO, because both
            // write into it; the field is cleared afterwards.
            Reset_Mostrar_Gestores_Inmovoliarios();
            Reset_Ubicacion();
            busqueda = null;

            // Clears the stale flags and caches of the five type lists directly; the three
            // location caches were already nulled by Reset_Ubicacion, and their flags are cleared
            // on the next reload.
            _tipoCasa = _estadoCasa = _tipoConstruccion = _tipoCocina = _extras = false;

            tipoCasa = estadoCasa = tipoConstruccion = tipoCocina = extras = null;

            Cambio = true;
            // The only place IsDefaultState becomes true again.
            IsDefaultState = true;
        }
        #endregion
        #endregion Configurar busqueda
    }

    /// <summary>
    /// Stateless wrapper: every method is static and returns whatever array
    /// Master_Manager.FavoritoManager returns; the sale and exchange calls pass true while the
    /// rental call takes no argument.
    /// </summary>
    public class BusquedaFavoritos
    {
        public BusquedaFavoritos() 
        { 
        }
        public static BusquedaVentaResultDTO[] Get_Favoritos_Venta()
        {
            return Master_Manager.FavoritoManager.Get_Data_Venta(true);
        }
        public static BusquedaRentaResultDTO[] Get_Favoritos_Renta()
        {
            return Master_Manager.FavoritoManager.Get_Data_Renta();
        }
        public static BusquedaPermutaResultDTO[] Get_Favoritos_Permuta()
        {
            return Master_Manager.FavoritoManager.Get_Data_Permuta(true);
        }
    }
}
