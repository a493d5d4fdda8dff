/*
 * Carries the state of one download: its own WebClient, a ServiceEndpoint, the DataRow being
 * processed, a running flag, a BackgroundWorker and a message. The static URL and image-path
 * settings are shared by every job.
 */
using System.Net;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using SolraRix.Model.DTO;
using ElriTo.Connection;
using System.Data;
using SolraRix;
using SolraRix.Model.Managers;
using SolraRix.Model;

internal sealed class DownloadJob
{
    #region Propiedades

    //La URL AF de la Habana
    public static string BaseUrl = string.Empty;

    public static string ImagesUrl = string.Empty;

    public static string[] ImagePaths = null;

    #endregion


    #region Constructor

    public DownloadJob()
    {
    }

    #endregion

    public WebClient Downloader = new WebClient();
    public ServiceEndpoint Endpoint = null;
    public DataRow Row = null;
    public bool IsRunning = false;
    public BackgroundWorker Worker = null;

    public string Message = string.Empty;
}
