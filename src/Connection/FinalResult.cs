using System;
using System.Windows.Threading;
using System.Windows;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using System.Xml.Serialization;
using SolraRix.Model;

namespace SolraRix.Connection
{
    /// <summary>
    /// Indica el resultado final de la operación
    /// </summary>
    public enum FinalResult
    {
        /// <summary>
        /// Todo funciono correctamente
        /// </summary>
        OK,
        /// <summary>
        /// Error desconocido
        /// </summary>
        ErrorDesconocido,
        /// <summary>
        /// Error al tratar de registrarse y descargar la base de datos
        /// </summary>
        ConnetionError,
        /// <summary>
        /// Error de memoria
        /// </summary>
        MemoryError,
        /// <summary>
        /// Erorr con la base de datos direccion de acceso
        /// </summary>
        DataBaseErrorAccess,
        /// <summary>
        /// Erorr con la base de datos version
        /// </summary>
        DataBaseErrorVersion,
        /// <summary>
        /// Error actualizando el nomenclator
        /// </summary>
        ErrorUpdatingNomenclator
    }

    /// <summary>
    /// Full quality to get the highest quality on the image ... etc...
    /// </summary>
    public enum ImageQuality
    {
        /// <summary>
        /// Low quality means that the image is not customized
        /// </summary>
        low = 1,
        /// <summary>
        /// Middle quality the image has less than 100% quality
        /// </summary>
        middle = 2,
        /// <summary>
        /// High quality the image has less than 90% quality
        /// </summary>
        high = 3,
        /// <summary>
        /// Ultra highest quality on the image 
        /// </summary>
        ultra = 4
    }
    /// <summary>
    /// Delegate nedd to acces the events
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void TaskProgressHandle(object sender, TaskProgressEventHandle e);
}
