/*
 * Abstract base for one search result row built around a house (CasaDTO). The house must be set
 * through SetCasa before any property is read, because nearly every property dereferences it.
 * Display names for location and house categories are resolved through Master_Manager on first
 * read and cached in string fields. Cover images and the full photo list are cached in FotoDTO
 * fields and can be released with the FreeMemory methods. Subclasses supply the favourite flag and
 * the meaning of "completed".
 */
using SolraRix.Model.Managers;

namespace SolraRix.Model.DTO
{
    public abstract class BusquedaResultDTO
    {        
        #region Miembros de la clase
        /// <summary>
        /// Cache for the cover image from FotosManager; FreeMemory_TopResolutionImage empties it
        /// but keeps the object.
        /// </summary>
        internal FotoDTO fotoPortadaTopCache = null;
        /// <summary>
        /// Cache for the cover image from FotosPortadaManager; emptied by
        /// FreeMemory_LowResolutionImage.
        /// </summary>
        internal FotoDTO fotoPortadaLowCache = null;
        internal long casaId = 0;
        /// <summary>
        /// All photos of the house, loaded by Images or ImagesRaw on first use and dropped by
        /// FreeMemory_Images.
        /// </summary>
        internal FotoDTO[] fotos = null;

        /// <summary>
        /// Name caches use string.Empty to mean not loaded yet. A name that really is empty is
        /// therefore fetched again on every read.
        /// </summary>
        internal string provinciaNombre = string.Empty;
        internal string municipioNombre = string.Empty;
        internal string localidadNombre = string.Empty;
        internal string tipoCasaNombre = string.Empty;
        internal string estadoCasaNombre = string.Empty;
        internal string tipoConstruccionNombre = string.Empty;
        internal string tipoCocinaNombre = string.Empty;

        private CasaDTO m_casa = null;

        ContactoDTO contacto = null;
        #endregion Miembros de la clase

        #region Constructores
        internal BusquedaResultDTO() { ;}
        #endregion Constructores

        #region Propiedades de la clase
        /// <summary>
        /// Null until SetCasa runs. Reading any house-based property before that throws a
        /// NullReferenceException.
        /// </summary>
        public CasaDTO casa { get { return m_casa; } }
        internal void SetCasa(CasaDTO value) { m_casa = value; }

        public object Tag_0 { get; set; }
        public object Tag_1 { get; set; }
        public object Tag_2 { get; set; }

        public abstract bool Favorito { get; set; }
        public abstract bool Cumplida { get; }

        /// <summary>
        /// True only when the house has a non-null, non-empty fotos_server value.
        /// </summary>
        public bool Image_InServerForDownload { get { return casa.fotos_server != null && casa.fotos_server != string.Empty; } }
        public bool Has_Images { get { return casa.fotos; } }

        public void FreeMemory_TopResolutionImage()
        {
            if (fotoPortadaTopCache != null)
            {                
                // The FotoDTO object is kept with both payloads cleared. The getters treat a null
                // foto or foto_raw as missing and reload on the next read.
                fotoPortadaTopCache.foto = null;
                fotoPortadaTopCache.foto_raw = null;
            }
        }
        //Imagen principal(portada) de la casa con la máxima resolución para el Full - HD
        public System.Windows.Media.ImageBrush Image_Portada_TopResolution
        {
            get
            {
                // Houses without photos always give null, and no lookup is made.
                if (casa.fotos)
                {
                    // A reload replaces the whole cache object. Any foto_raw previously stored
                    // through the raw setter is therefore discarded.
                    if (fotoPortadaTopCache == null || fotoPortadaTopCache.foto == null) fotoPortadaTopCache = Master_Manager.FotosManager.GetData(casa.id, true, true, false);
                    return fotoPortadaTopCache == null? null : fotoPortadaTopCache.foto;
                }
                else return null;
            }
            set
            {                
                // Creates an empty FotoDTO so a brush can be stored before any load.
                if (fotoPortadaTopCache == null) fotoPortadaTopCache = new FotoDTO();
                fotoPortadaTopCache.foto = value;
            }
        }
        public byte[] Image_Portada_TopResolution_Raw
        {
            get
            {
                if (casa.fotos)
                {
                    // Same lookup as the brush getter except for the last argument. The reload
                    // also replaces the cached brush.
                    if (fotoPortadaTopCache == null || fotoPortadaTopCache.foto_raw == null) fotoPortadaTopCache = Master_Manager.FotosManager.GetData(casa.id, true, true, true);
                    return fotoPortadaTopCache == null ? null : fotoPortadaTopCache.foto_raw;
                }
                else return null;
            }
            set
            {
                if (fotoPortadaTopCache == null) fotoPortadaTopCache = new FotoDTO();
                fotoPortadaTopCache.foto_raw = value;
            }
        }
        //Imagen principal(portada) de la casa actualizada
        public bool is_Image_Portada_TopResolution_Update { get { return !Has_Images || fotoPortadaTopCache != null && fotoPortadaTopCache.foto != null; } }

        
        
        public void FreeMemory_LowResolutionImage()
        {
            if (fotoPortadaLowCache != null)
            {
                fotoPortadaLowCache.foto = null;
                fotoPortadaLowCache.foto_raw = null;
            }
        }
        //Imagen principal(portada) de la casa WXGA-WVGA  -> (1366x718) -> (1182 × 662)
        public System.Windows.Media.ImageBrush Image_Portada_LowResolution
        {
            get
            {
                if (casa.fotos)
                {
                    // Low-resolution covers come from FotosPortadaManager rather than
                    // FotosManager. A null result leaves the cache null, and the next read tries
                    // again.
                    if (fotoPortadaLowCache == null || fotoPortadaLowCache.foto == null) fotoPortadaLowCache = Master_Manager.FotosPortadaManager.GetData(casa.id, true, false);
                    return fotoPortadaLowCache == null? null : fotoPortadaLowCache.foto;
                }
                else return null;
            }
            set
            {
                if (fotoPortadaLowCache == null) fotoPortadaLowCache = new FotoDTO();
                fotoPortadaLowCache.foto = value;
            }
        }
        //Imagen principal(portada) de la casa actualizada
        public bool is_Image_Portada_LowResolution_Update { get { return !Has_Images || fotoPortadaLowCache != null && fotoPortadaLowCache.foto != null; } }

       

        //Imagen  de la casa con la máxima resolución para el Full - HD
        public System.Windows.Media.ImageBrush[] Images
        {
            get
            {
                if (casa.fotos)
                {
                    // The photo list is fetched only once. Each read then builds a new array of
                    // brushes from the cached FotoDTO items.
                    if (fotos == null) fotos = Master_Manager.FotosManager.GetData(casa, true, false);
                    System.Windows.Media.ImageBrush[] temp_list = new System.Windows.Media.ImageBrush[fotos.Length];
                    for (int k = 0; k < fotos.Length; k++) temp_list[k] = fotos[k].foto;
                    return temp_list;
                }
                else return new System.Windows.Media.ImageBrush[0];
            }
        }
        public System.Windows.Media.ImageBrush[] ImagesRaw(DataBase db)
        {
            if (casa.fotos)
            {
                // Loads and caches the photo list exactly as Images does, then copies the brushes
                // into a new array.
                if (fotos == null) fotos = Master_Manager.FotosManager.GetData(casa, true, false);
                System.Windows.Media.ImageBrush[] temp_list = new System.Windows.Media.ImageBrush[fotos.Length];
                for (int k = 0; k < fotos.Length; k++) temp_list[k] = fotos[k].foto;
                return temp_list;
            }
            else return new System.Windows.Media.ImageBrush[0];                
        }

        /// <summary>
        /// Dropping the array makes the next Images or ImagesRaw call fetch the photos again.
        /// </summary>
        public void FreeMemory_Images() { if (fotos != null) fotos = null; }
        public void FreeMemory_All_Images() 
        { 
            // Releases both cover caches and the photo list; the caches refill on the next
            // property read.
            FreeMemory_LowResolutionImage();
            FreeMemory_TopResolutionImage();
            FreeMemory_Images();
        }

        /// <summary>
        /// True when the house names a server location for its virtual visit but the visit is not
        /// marked as available locally.
        /// </summary>
        public bool Visita_Virtual_InServerForDownload { get { return casa.visita_virtual_server != string.Empty && !casa.visita_virtual; } }
        public bool Visita_Virtual { get { return casa.visita_virtual; } }
        public VisitaVirtualDTO GetVisitaVirtual 
        {
            get
            {
                // Asks the manager on every read; houses without a virtual visit give null.
                if (Visita_Virtual) return Master_Manager.VisitaVirtualManager.GetData(casa.id);
                else return null;
            }
        }

        public string Casa_Descripcion { get { return casa.descripcion; } }
        public string Provincia { get { if (provinciaNombre == string.Empty) provinciaNombre = Master_Manager.ProvinciaManager.GetData(casa.id_provincia).nombre; return provinciaNombre; } }
        public string Municipio { get { if (municipioNombre == string.Empty) municipioNombre = Master_Manager.MunicipioManager.GetData(casa.id_municipio).nombre; return municipioNombre; } }
        /// <summary>
        /// When id_localidad is 0, no lookup is made and the property stays empty.
        /// </summary>
        public string Localidad { get { if (localidadNombre == string.Empty && casa.id_localidad != 0) localidadNombre = Master_Manager.LocalidadManager.GetData(casa.id_localidad).nombre; return localidadNombre; } }
        public double Dormitorios { get { return casa.dormitorios; } }
        public int Bannos { get { return casa.bannos; } }
        public double Superficie { get { return casa.superficie; } }
        public string Tipo_casa { get { if (tipoCasaNombre == string.Empty) tipoCasaNombre = Master_Manager.TipoCasaManager.GetData(casa.id_tipo_casa).nombre; return tipoCasaNombre; } }
        public string Tipo_cocina { get { if (tipoCocinaNombre == string.Empty) tipoCocinaNombre = Master_Manager.TipoCocinaManager.GetData(casa.id_tipo_cocina).nombre; return tipoCocinaNombre; } }
        public string Tipo_construccion { get { if (tipoConstruccionNombre == string.Empty) tipoConstruccionNombre = Master_Manager.TipoConstruccionManager.GetData(casa.id_tipo_construccion).nombre; return tipoConstruccionNombre; } }
        public string Estado_casa { get { if (estadoCasaNombre == string.Empty) estadoCasaNombre = Master_Manager.EstadoCasaManager.GetData(casa.id_estado_casa).nombre; return estadoCasaNombre; } }
        public string Extras
        {
            get
            {
                string temp_extras = string.Empty;
                if (casa.id_extras != null)
                {
                    for (int k = 0; k < casa.id_extras.Length; k++)
                        temp_extras += Master_Manager.ExtrasManager.GetData(casa.id_extras[k]).nombre + (k == casa.id_extras.Length - 1 ? string.Empty : ", ");
                }
                return temp_extras;
            }
        }
        public string Nombre { get { return casa.nombre; } }
        public int Piso { get { return casa.piso; } }
        public int Plantas { get { return casa.plantas; } }
        public bool Priorizado { get { return casa.priorizado; } }
        public bool EsGratis { get { return casa.gratis; } }
        public double Latitud { get { return casa.latituded; } }
        public double Longitud { get { return casa.longituded; } }
        /// <summary>
        /// While the contacto field is null, each read queries the contacts manager by the house's
        /// id_contacto.
        /// </summary>
        public ContactoDTO Contacto { get { return contacto == null ? Master_Manager.ContactosManager.Get_Data(casa.id_contacto) : contacto; } }
        #endregion Propiedades de la clase 
    }
}
