/*
 * Holds a download worker's own WebClient, flags and current name, plus static settings and queues
 * shared by all workers. SyncTask subclasses read ImageBaseUrl and the Max limits while retrying,
 * then enqueue themselves on PendingTasks under a lock or record failures in FailedIds. The queues
 * are null until assigned.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Windows;

using SolraRix;

internal sealed class DownloadQueue
{
    #region Propiedades

    public static string ImageBaseUrl = string.Empty;
    public static string CacheFolder = string.Empty;
    public static string ServerName = string.Empty;

    public static string[] ServerList = null;

    #endregion

    #region Campos

    public static Queue<SyncTask> PendingTasks = null;
    public static Queue<SyncTask> RetryTasks = null;

    public static Queue<string> FailedIds = null;


    #endregion


    #region Constructor

    public DownloadQueue()
    {
    }

    #endregion

    #region Variables

    public WebClient Downloader = new WebClient();
    public bool IsCancelled = false;
    public BackgroundWorker Worker = null;

    public string CurrentName = string.Empty;
    public bool IsEnabled = true;
    public bool IsPaused = false;

    #endregion

    public static int MaxRounds = 3;
    public static int MaxWebErrors = 3;
    public static int MaxMessageErrors = 3;
}
