using System;
using SolraRix.Connection;

namespace SolraRix.Connection
{
    /// <summary>
    /// Indica el contenido de los recursos a descargar
    /// </summary>
    [Flags]
    public enum DownloadsResources 
    {
        /// <summary>
        /// Nada
        /// </summary>
        None,
        /// <summary>
        /// Imagenes de casas etc
        /// </summary>
        Imagenes = 1 << 0,//1
        /// <summary>
        /// Imagenes de visitasVirtuales
        /// </summary>
        visitasVirtuales = 1 << 1,//2
        /// <summary>
        /// Recursos y Folletos
        /// </summary>
        ImagenesContactos = 1 << 2,//4
        /// <summary>
        /// Imagenes de publicidad para los idlees
        /// </summary>
        ImagenesPublicidad = 1 << 3,
        /// <summary>
        /// All resources
        /// </summary>
        All = Imagenes | visitasVirtuales | ImagenesContactos | ImagenesPublicidad
    }
}
