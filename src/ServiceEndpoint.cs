using System;
using System.Net;
using ElriTo.Connection;
using SolraRix;

#region Estructura de Login OASIS

/// <summary>
/// Estructura de login de la Oasis
/// </summary>
internal sealed class ServiceEndpoint
{
    #region Variables

    //Estos son los datos de login de la Oasis
    private string Username = String.Empty;
    private string Password = String.Empty;

    //Este es el session id de la oasis
    private string AFSessionID = String.Empty;

    /// <summary>
    /// These are shared by every Download call and stay empty until something assigns them, so they
    /// must be set before downloading.
    /// </summary>
    internal static string DefaultUrl = String.Empty;
    internal static string DefaultApiKey = String.Empty;
    internal static string DefaultBaseAddress = String.Empty;

    #endregion


    #region Constructor

    public ServiceEndpoint(string sessionId, string username, string password)
    {
        AFSessionID = sessionId;
        Username = username;
        Password = password;
    }

    #endregion


    #region Descarga

    /// <summary>
    /// Descarga un fichero del servicio: la direccion es DefaultUrl + uri, relativa a DefaultBaseAddress,
    /// y la peticion lleva la clave DefaultApiKey
    /// </summary>
    /// <param name="uri">Direccion del fichero dentro del servicio</param>
    /// <returns>Los datos descargados</returns>
    internal static byte[] Download(string uri)
    {
        using (WebClient client = new WebClient())
        {
            client.BaseAddress = DefaultBaseAddress;
            client.Headers.Add("apikey", DefaultApiKey);
            // WebClient resolves a relative address against BaseAddress. If DefaultUrl + uri is
            // already absolute, BaseAddress is ignored. Download errors propagate to the caller.
            return client.DownloadData(DefaultUrl + uri);
        }
    }

    #endregion

}

#endregion
