namespace SolraRix.Connection
{
    /// <summary>
    /// Determina la calidad de las imagenes que se descargan del servidor
    /// </summary>
    public enum ImageQuality
    {
        /// <summary>
        /// Baja, descarga imagenes pequeñas
        /// </summary>
        low,
        /// <summary>
        /// Medio, descarga imagenes medianas
        /// </summary>
        middle,
        /// <summary>
        /// Alto, descarga imagenes grandes
        /// </summary>
        high,
        /// <summary>
        /// Ultra, descarga imagenes muy grandes
        /// </summary>
        ultra
    }
}
