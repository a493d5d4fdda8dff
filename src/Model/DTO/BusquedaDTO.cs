namespace SolraRix.Model.DTO
{
    public class BusquedaDTO : DTO
    {
        #region Miembros de la clase
        //propiedad: busqueda de una casa en especifico
        public long id_casa = 0;

        //lista de provincias en que se desea buscar la casa
        public long[] id_provincia = null;

        //lista de municipios en que se desea buscar la casa
        public long[] id_municipio = null;

        //lista de localidades en que se desea buscar la casa
        public long[] id_localidad = null;

        //lista de tipos de casas en que se desea buscar la casa
        public long[] id_tipoCasa = null;

        //lista de estados de casas en que se desea buscar la casa
        public long[] id_estadoCasa = null;

        //lista de tipos de construccion de casas en que se desea buscar la casa
        public long[] id_tipoConstruccion = null;

        //lista de tipos de cocina de casas en que se desea buscar la casa
        public long[] id_tipoCocina = null;

        //lista de extras para las casas a las que se desea buscar la casa
        public long[] id_extras = null;

        //elemento desde el cual se busca
        public int elementos_desde = 0;
        //cuantos elementos se van a mostrar a partir de elementos_desde
        public int elementos_cantidad = 0;

        //superficie en la que debe estar la casa
        public int superficie_min = 0;
        /// <summary>
        /// Each range is a min/max pair with zero as the default at both ends.
        /// </summary>
        public int superficie_max = 0;

        //habitaciones en las que debe estar la casa
        public int habitaciones_min = 0;
        public int habitaciones_max = 0;

        //baños en lo que debe estar la casa
        public int bannos_min = 0;
        public int bannos_max = 0;

        //piso en que debe estar la casa
        public int piso_min = -1000;
        /// <summary>
        /// -1000 is the same default CasaDTO uses for piso, so both ends start there rather than at
        /// 0.
        /// </summary>
        public int piso_max = -1000;

        //plantas que debe dar la casa
        public int plantas_min = 0;
        public int plantas_max = 0;

        //mostrar las casas ocultas
        public bool mostrar_ocultas = false;

        //mostrar las casas anunciadas como ventas cuyas acciones ya expiraron
        public bool mostrar_vencidas = false;

        //mostrar las casas que tiene visita virtual
        public bool solo_visita_virtual = false;

        //mostrar los departamentos, consultorios o similares que esten en edificio independientes -> edificios con apartamentos se escribe directamente como apartamento
        public bool mostrar_nuevos = false;

        //promocionar las casas buscadas y verificadas gratuitamente por nuestro gestor en la zona
        public bool mostrar_gestores = true;

        #endregion Miembros de la clase

        /// <summary>
        /// Copia de los criterios de busqueda (las listas de ids se reemplazan, nunca se modifican)
        /// </summary>
        public BusquedaDTO Clone()
        {
            // Shallow copy: value fields are copied, but the id arrays are shared with the
            // original, so changing an element in one changes the other.
            return (BusquedaDTO)this.MemberwiseClone();
        }
    }
}
