/*
 * Keeps a local database of casas, contactos, acciones and related tables in step with a server,
 * using JSON fetched over HTTP in date windows or read from an exported file, and then fetches
 * photos and virtual visits. Both update entry points call iniciarHilos first; it starts a message
 * reporter, one database worker and eight task workers that drain shared queues. The actualizar
 * methods parse JSON into DTOs, batch SQL deletes in Concatenater buffers and bulk-load the
 * records through Master_Manager. Photo and visit workers take rows from filasImagenesTemp and
 * post results to resultadosDescarga, which the calling thread drains.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Json;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows.Media;
using System.Windows.Threading;
using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;

namespace SolraRix.Connection
{
    /// <summary>
    /// Actualizador de las propiedades, puede actualizar por internet o desde un fichero del servidor.
    /// </summary>
    public class Updater : DispatcherObject
    {
        /// <summary>
        /// Actualizador de las propiedades, puede actualizar por internet o desde un fichero del servidor.
        /// </summary>
        public Updater()
        {
        }
        #region Event Managment
        /// <summary>
        /// Evento que es activado al terminar un envio
        /// </summary>
        public event SendCompletedEventHandler SendCompleted;
        /// <summary>
        /// Evento que es activado cuando hay progreso en la descarga
        /// </summary>
        public event TaskProgressHandle DownloadProgress;
        /// <summary>
        /// Evento que es activado cuando hay progreso en la subida
        /// </summary>
        public event TaskProgressHandle UploadProgress;
        #endregion
        #region directorys and paths
        /// <summary>
        /// Read once, when the instance is built. It is sent as the User-Agent header on every
        /// WebClient this class creates: downloadFiles, the task queues, the photo workers and the
        /// public download helpers.
        /// </summary>
        internal string userAgent = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101878));
        internal string imagesFolder = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101862));
        /// <summary>
        /// Stays empty until iniciarHilos joins two configuration values into it.
        /// recibirNomencladores and the download lookup methods append a resource path to it, so
        /// they must not run before iniciarHilos.
        /// </summary>
        string serviceUri = string.Empty;
        #endregion
        #region Calidad de imagenes
        private ImageQuality imageQuality;
        /// <summary>
        /// Calidad de las imagenes
        /// </summary>
        public ImageQuality ImageQuality
        {
            get { return imageQuality; }
            set
            {
                // The sub-path is reloaded only when the quality actually changes. Because the
                // field starts at the enum's default value, assigning that same value first leaves
                // imagenesSubUri empty.
                if (value != imageQuality)
                {
                    imageQuality = value;
                    // Each quality level maps to its own configuration key. DownloadPhotos reads
                    // the same four keys and orders them ultra, high, middle, low.
                    switch (value)
                    {
                        case ImageQuality.low:
                            imagenesSubUri = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101845));
                            break;
                        case ImageQuality.middle:
                            imagenesSubUri = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101814));
                            break;
                        case ImageQuality.high:
                            imagenesSubUri = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101780));
                            break;
                        case ImageQuality.ultra:
                            imagenesSubUri = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114102004));
                            break;
                        // An unlisted value still updates imageQuality but keeps the previous
                        // imagenesSubUri.
                        default:
                            break;
                    }

                }
            }
        }

        string imagenesSubUri = string.Empty;
        #endregion
        #region Hilos y colas de tareas
        /// <summary>
        /// The single database worker and the DownloadQueue passed to it as its argument. The
        /// worker loops while that queue's IsEnabled is true. iniciarHilos disables the old pair
        /// and replaces it on each start.
        /// </summary>
        BackgroundWorker trabajadorBaseDatos = new BackgroundWorker();
        DownloadQueue colaBaseDatos = new DownloadQueue();
        /// <summary>
        /// Set to true inside procesarTareasBaseDatos and back to false when that worker completes
        /// or is disposed. iniciarHilos checks it so that a second start does not launch another
        /// database worker.
        /// </summary>
        bool hiloBaseDatosActivo = false;
        /// <summary>
        /// Work items for the eight task workers, dequeued under a lock. actualizarPublicidad and
        /// actualizarAvatares fill it, and iniciarHilos also publishes it as
        /// DownloadQueue.RetryTasks.
        /// </summary>
        Queue<SyncTask> colaTareas = new Queue<SyncTask>();
        /// <summary>
        /// Work items for the database worker only, published as DownloadQueue.PendingTasks.
        /// iniciarHilos empties it when the worker is already running.
        /// </summary>
        Queue<SyncTask> colaTareasBD = new Queue<SyncTask>();
        /// <summary>
        /// Parallel lists: colasTareas[i] is the argument of hilosTareas[i]. Both are filled with
        /// eight slots the first time and replaced slot by slot on later starts.
        /// </summary>
        List<BackgroundWorker> hilosTareas = new List<BackgroundWorker>();
        List<DownloadQueue> colasTareas = new List<DownloadQueue>();
        /// <summary>
        /// Result strings from task executions and status texts. procesarMensajes turns each one
        /// into a counted progress event. It is also published as DownloadQueue.FailedIds.
        /// </summary>
        Queue<string> colaMensajes = new Queue<string>();
        BackgroundWorker hiloMensajes = new BackgroundWorker();
        /// <summary>
        /// True while the procesarMensajes loop runs. iniciarHilos starts a new message worker only
        /// when it is false.
        /// </summary>
        bool encolado = false;
        #endregion
        #region multicast and progresbar events
        /// <summary>
        /// Flags that decide which multimedia UpdateByInternet fetches after the data load.
        /// UpdateByServerFile sets them to None, and that value stays on the instance for later
        /// runs.
        /// </summary>
        public DownloadsResources DownloadsResources = DownloadsResources.All;
        /// <summary>
        /// Tracks the newest fecha_modificado among the accepted contactos, casas and acciones. It
        /// is reset to MinValue before each load and then saved as the last actualization date.
        /// </summary>
        DateTime maxFecha = DateTime.MinValue;
        /// <summary>
        /// Server base directory read from configuration by UpdateByInternet. actualizarPublicidad
        /// and getInternetDataToUpdate build their URLs on it.
        /// </summary>
        private string ServerDataDir = string.Empty;
        /// <summary>
        /// Progress counters sent with every DownloadProgress event. Several phases reset them
        /// (data load, windows, photos, visits), so the ratio restarts within a single update.
        /// </summary>
        int tareasRealizadas = 0;
        int tareasTotal = 10;
        /// <summary>
        /// Detiene la descarga de imagenes y visitas virtuales
        /// </summary>
        public bool StopMultimediaDownload = false;
        /// <summary>
        /// Static, so every Updater instance shares it. It bounds the countdown retries in
        /// getJsonFrom, the connection checks, DownloadFilesFromWeb, DownloadVirtualVisits and the
        /// reconnect loop in UpdateByInternet.
        /// </summary>
        private static int NUMERO_INTENTOS = 3;
        /// <summary>
        /// Cantidad de Reintentos
        /// </summary>
        public static int Numero_intentos
        {
            get { return Updater.NUMERO_INTENTOS; }
            set
            {
                // The retry loops count down until they reach 0. A value of 0 or less would give
                // either no attempt at all or a countdown that never reaches 0, so only values of
                // 1 or more are accepted.
                if (value < 1)
                    throw new IndexOutOfRangeException(StringResources.GetString(-114101971));
                Updater.NUMERO_INTENTOS = value;
            }
        }

        /// <summary>
        /// Reset to OK by iniciarHilos. Some failure paths of UpdateByInternet set an error kind
        /// before returning false.
        /// </summary>
        private FinalResult finalResult = FinalResult.OK;
        /// <summary>
        /// Resultado Final de la Actualizacion
        /// </summary>
        public FinalResult FinalResult
        {
            get { return finalResult; }
        }
        /// <summary>
        /// Metodo que llaman los eventos de progreso
        /// </summary>
        /// <param name="texto">Texto de la tarea realizada</param>
        void invokeFunction(string texto)
        {
            // Passes clearMax true, so messages sent through this overload update the text without
            // adding to tareasRealizadas.
            invokeFunction(texto, false, false, true);
        }
        /// <summary>
        /// Metodo que llaman los eventos de progreso
        /// </summary>
        /// <param name="texto">Texto de la tarea realizada</param>
        /// <param name="clear">true, indica que se debe limpiar la lista de los ultimos errores en la aplicacion principal.
        /// false, indica que se debe adicionar el error a la lista de los ultimos errores en la aplicacion principal</param>
        void invokeFunction(string texto, bool clear, bool error)
        {
            // Passes clearMax false, so each call counts as one finished task. With tareasTotal
            // 10, three such calls report 3 of 10.
            invokeFunction(texto, clear, error, false);
        }
        /// <summary>
        /// Metodo que llaman los eventos de progreso
        /// </summary>
        /// <param name="texto">Texto de la tarea realizada</param>
        /// <param name="clear">true, indica que se debe limpiar la lista de los ultimos errores en la aplicacion principal.
        /// false, indica que se debe adicionar el error a la lista de los ultimos errores en la aplicacion principal</param>
        /// <param name="clearMax">true, no se cuenta como tarea realizada</param>
        void invokeFunction(string texto, bool clear, bool error, bool clearMax)
        {
            // The counter advances even when nobody subscribes, so the totals stay consistent if a
            // handler is attached later.
            if (!clearMax)
                tareasRealizadas++;

            if (DownloadProgress == null)
                return;

            // Raised synchronously on the calling thread. That can be a BackgroundWorker thread,
            // such as procesarMensajes, so subscribers get calls from background threads.
            DownloadProgress(this, new TaskProgressEventHandle(tareasTotal, tareasRealizadas, texto, clear, error));
        }
        #endregion

        #region SQL Funciones

        /// <summary>
        /// Prepara las colas y arranca los hilos que procesan las tareas en segundo plano
        /// </summary>
        void iniciarHilos()
        {
            // Messages left over from an earlier run are dropped before anything new is reported.
            lock (colaMensajes) colaMensajes.Clear();
            // A message worker is started only when none is looping, which is tracked by encolado.
            if (!encolado)
            {
                hiloMensajes = new BackgroundWorker();
                hiloMensajes.WorkerSupportsCancellation = true;
                hiloMensajes.WorkerReportsProgress = true;
                hiloMensajes.DoWork += procesarMensajes;
                hiloMensajes.RunWorkerCompleted += hiloMensajesTerminado;
                // Blocks the calling thread for one second before the message worker is started.
                Thread.Sleep(1000);
                hiloMensajes.RunWorkerAsync();
            }
            tareasRealizadas = 0;
            StopMultimediaDownload = false;
            // Builds the lookup-table base URI from two configuration values.
            serviceUri = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101935))
                + Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101917));
            // Refreshes the local id lists, so the download lookup methods can tell which ids
            // already exist without contacting the server.
            getListStoresUpToDate();
            finalResult = FinalResult.OK;

            // When the database worker is still alive, the pending queues are emptied and the
            // method returns. The running task workers and their queues are kept.
            if (hiloBaseDatosActivo)
            {
                lock (colaTareas) colaTareas.Clear();
                lock (colaTareasBD) colaTareasBD.Clear();
                return;
            }

            // The static DownloadQueue settings are wired only once per process, while FailedIds
            // is still null. Later instances therefore leave them pointing at the first instance's
            // queues.
            if (DownloadQueue.FailedIds == null)
            {
                DownloadQueue.FailedIds = colaMensajes;
                DownloadQueue.RetryTasks = colaTareas;
                DownloadQueue.PendingTasks = colaTareasBD;
                DownloadQueue.ImageBaseUrl = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101935));
                DownloadQueue.CacheFolder = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114102131));
                DownloadQueue.ServerName = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101862));
            }
            // Turning the old queue off ends the previous database worker's loop at its next
            // check, before the new pair replaces it.
            colaBaseDatos.IsEnabled = false;
            colaBaseDatos = new DownloadQueue();
            trabajadorBaseDatos = new BackgroundWorker();
            trabajadorBaseDatos.WorkerSupportsCancellation = true;
            trabajadorBaseDatos.WorkerReportsProgress = true;
            trabajadorBaseDatos.DoWork += procesarTareasBaseDatos;
            trabajadorBaseDatos.RunWorkerCompleted += hiloBaseDatosTerminado;
            trabajadorBaseDatos.Disposed += hiloBaseDatosLiberado;
            trabajadorBaseDatos.ProgressChanged += hiloBaseDatosProgreso;
            // The worker reads IsEnabled from this exact object, so later replacing the
            // colaBaseDatos field does not stop it. Only setting IsEnabled false on this object
            // does.
            trabajadorBaseDatos.RunWorkerAsync(colaBaseDatos);

            // Eight slots are allocated only the first time. Later starts reuse the same count and
            // replace each entry.
            if (hilosTareas.Count == 0)
            {
                for (int i = 0; i < 8; i++)
                {
                    colasTareas.Add(new DownloadQueue());
                    hilosTareas.Add(new BackgroundWorker());
                }
            }

            for (int i = 0; i < hilosTareas.Count; i++)
            {
                hilosTareas[i] = new BackgroundWorker();
                hilosTareas[i].WorkerSupportsCancellation = true;
                hilosTareas[i].WorkerReportsProgress = true;
                hilosTareas[i].DoWork += procesarTareas;
                hilosTareas[i].RunWorkerCompleted += hiloTareasTerminado;
                hilosTareas[i].Disposed += hiloTareasLiberado;
                hilosTareas[i].ProgressChanged += hiloTareasProgreso;
                // The old queue is disabled before it is replaced, so the worker that was looping
                // on it exits. The new queue gets its own WebClient carrying the user agent, a
                // name built from a resource string and the index, and a link back to its worker.
                colasTareas[i].IsEnabled = false;
                colasTareas[i] = new DownloadQueue();
                colasTareas[i].CurrentName = StringResources.GetString(-114102121) + i;
                colasTareas[i].Downloader = new WebClient();
                colasTareas[i].Downloader.Headers[HttpRequestHeader.UserAgent] = userAgent;
                colasTareas[i].Worker = hilosTareas[i];
                // Each task worker receives its own DownloadQueue as its argument and runs
                // procesarTareas with it.
                hilosTareas[i].RunWorkerAsync(colasTareas[i]);
            }
        }

        void hiloMensajesTerminado(object a, RunWorkerCompletedEventArgs e)
        {
            // Lets the next iniciarHilos start a fresh message worker.
            encolado = false;
        }
        void procesarMensajes(object a, DoWorkEventArgs b)
        {
            // In this class encolado is set to false only in hiloMensajesTerminado, which runs
            // after this loop has already returned.
            encolado = true;
            while (encolado)
            {
                try
                {
                    string tosend;
                    // Dequeue on an empty queue throws InvalidOperationException. The catch below
                    // turns that into a one-second idle wait.
                    lock (colaMensajes) tosend = colaMensajes.Dequeue();
                    // Uses the three-argument overload, so each forwarded message counts as a
                    // finished task and is shown with " Enviada" appended.
                    invokeFunction(tosend + " Enviada", false, false);
                }
                catch (Exception)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        void hiloBaseDatosProgreso(object sender, ProgressChangedEventArgs e)
        {
        }

        void hiloBaseDatosLiberado(object sender, EventArgs e)
        {
            // Clearing the flag on disposal as well as on completion lets iniciarHilos start a new
            // database worker.
            hiloBaseDatosActivo = false;
        }

        void hiloBaseDatosTerminado(object sender, RunWorkerCompletedEventArgs e)
        {
            hiloBaseDatosActivo = false;
        }

        void procesarTareasBaseDatos(object sender, DoWorkEventArgs e)
        {
            // The same queue object that iniciarHilos passed in; its IsEnabled flag is the only
            // exit condition of the loop.
            DownloadQueue cola = (DownloadQueue)e.Argument;
            hiloBaseDatosActivo = true;
            // Opens a separate connection built from Master_Manager.DataBase, used only by this
            // worker and closed after the loop.
            DataBase db = new DataBase(Master_Manager.DataBase);
            while (cola.IsEnabled)
            {
                try
                {
                    SyncTask tarea;
                    lock (colaTareasBD) tarea = colaTareasBD.Dequeue();
                    // Runs the task against this worker's own connection. An empty queue or a
                    // failing task both fall into the catch and wait two seconds.
                    tarea.Execute(db);
                }
                catch (Exception)
                {
                    Thread.Sleep(2000);
                }
            }
            db.close_connection();
        }

        void hiloTareasProgreso(object sender, ProgressChangedEventArgs e)
        {
        }

        void hiloTareasLiberado(object sender, EventArgs e)
        {
        }

        void hiloTareasTerminado(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        void procesarTareas(object sender, DoWorkEventArgs e)
        {
            // The per-worker queue carries the WebClient and the worker that the task may use. Its
            // IsEnabled flag ends the loop.
            DownloadQueue cola = (DownloadQueue)e.Argument;
            DataBase db = new DataBase(Master_Manager.DataBase);
            while (cola.IsEnabled)
            {
                SyncTask tarea = null;
                try
                {
                    // All eight workers share colaTareas, so dequeuing under the lock hands each
                    // task to exactly one worker.
                    lock (colaTareas) tarea = colaTareas.Dequeue();
                    string resultado = tarea.Execute(cola);
                    // The task's result string goes to colaMensajes, where procesarMensajes
                    // reports it as progress.
                    lock (colaMensajes) colaMensajes.Enqueue(resultado);
                }
                catch (Exception)
                {
                    // An empty queue throws on Dequeue and ends up here. A failing task is dropped
                    // the same way, with no retry.
                    Thread.Sleep(1000);
                }
            }
            db.close_connection();
        }

        /// <summary>
        /// Actualiza todos los datos a traves de Internet
        /// </summary>
        /// <returns>True,si se actualizó correctamente. False, en caso contrario.</returns>
        public bool UpdateByInternet()
        {
            // Sets TLS 1.2 for every ServicePointManager connection in the process, not only for
            // this update.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Failures while starting the workers are ignored, and the update goes on without
            // them.
            try
            {
                iniciarHilos();
            }
            catch (Exception)
            {
            }

            // Budget for the connection and version checks at the start, before the record counts
            // are known.
            tareasTotal = 3;

            Utils.Logs.Add_Log("Iniciando update By Internet");
            DateTime OldlastUpdate = Master_Manager.ActualizacionManager.GetLastActualizationDate();
            ServerDataDir = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101935));
            string ActualizationTable = ServerDataDir + Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114102048));

            // When true, the lookup tables have never been loaded, and recibirNomencladores
            // downloads all of them below.
            bool inicialState = Master_Manager.ActualizacionManager.GetInicialStateBD();
            // The text is both queued for the message worker, which adds " Enviada", and reported
            // directly as an uncounted message.
            lock (colaMensajes) colaMensajes.Enqueue("Verificando la conexión con el servidor");
            invokeFunction("Verificando la conexión con el servidor");

            // Local cached files are checked first; this needs MaybeDoit and three files, see
            // CheckBDFiles. The HTTP check follows. When neither succeeds, the result is
            // ConnetionError and the update stops.
            if (CheckBDFiles())
                invokeFunction(StringResources.GetString(-114102228), false, false);
            else if (CheckIfDorleVanConnection())
                invokeFunction(StringResources.GetString(-114102198), false, false);
            else
            {
                finalResult = FinalResult.ConnetionError;
                lock (colaMensajes) colaMensajes.Enqueue("No se pudo verificar la conexión a Internet");
                invokeFunction("No se pudo verificar la conexión a Internet", false, false);
                Utils.Logs.Add_Log("Fallo la conexión con el servidor");
                return false;
            }

            // The version check, the first lookup load and the advertising refresh run only when
            // the data is not read from the local cache files.
            if (!CheckBDFiles())
            {
                try
                {
                    invokeFunction("Verificando actualizaciones de la base de datos");
                    String descargarVersionBD = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101935))
                        + Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114100270));
                    // downloadFiles returns null on any download failure, which is reported as a
                    // version error.
                    byte[] versionBDbyte = downloadFiles(descargarVersionBD);
                    if (versionBDbyte == null)
                    {
                        finalResult = FinalResult.DataBaseErrorVersion;
                        invokeFunction("No se pudo verificar la versión de base de datos del servidor", false, false);
                        return false;
                    }
                    StreamReader readerSQL = new StreamReader(new MemoryStream(versionBDbyte));
                    string versionArchivoSQL = readerSQL.ReadLine();

                    // Only the first two dot-separated parts are used. "2" gives 2.0, "2.0" gives
                    // 2 + 0.0, and "2.00" gives 2 + 0.00, and all of these pass. "2.1" gives 2.1,
                    // and "2.5.1" gives 2.5, and both fail.
                    String[] strVersionNomen = versionArchivoSQL.Split(new char[] { '.' });
                    double versionNomen = int.Parse(strVersionNomen[0]);
                    if (strVersionNomen.Length > 1)
                        versionNomen += double.Parse("0." + strVersionNomen[1]);
                    if (versionNomen != 2.0)
                    {
                        finalResult = FinalResult.DataBaseErrorVersion;
                        invokeFunction("La versión de la base de datos no es correcta", false, false);
                        return false;
                    }

                    invokeFunction("Base de datos correcta", false, false);
                }
                catch
                {
                    // An exception in the version check is reported, but execution continues to
                    // the lookup step without returning.
                    finalResult = FinalResult.DataBaseErrorVersion;
                    invokeFunction("Error actualizando la base de datos", false, false);
                }
                // One extra task is added for the full lookup download. On success the
                // initial-state flag is cleared, so later runs skip this step.
                if (inicialState)
                {
                    tareasTotal++;
                    invokeFunction("Actualizando base de datos local");
                    if (recibirNomencladores())
                    {
                        Master_Manager.ActualizacionManager.SetInicialStateBD(false);
                        invokeFunction("Base de datos correcta", false, false);
                    }
                    else
                    {
                        finalResult = FinalResult.ErrorUpdatingNomenclator;
                        invokeFunction("No se pudo actualizar la base de datos local, asegúrese "
                            + "que está conectado al servidor", false, false);
                        return false;
                    }
                }

                // Advertising is refreshed only outside MaybeDoit mode and only when photos or
                // virtual visits were requested.
                if (!SolraRix.MaybeDoit
                    && (((DownloadsResources & DownloadsResources.Imagenes) == DownloadsResources.Imagenes)
                    || ((DownloadsResources & DownloadsResources.visitasVirtuales) == DownloadsResources.visitasVirtuales)))
                    actualizarPublicidad();
            }

            JsonObject res = null;
            try
            {
                // getInternetDataToUpdate throws both on server problems and when no data is
                // found. Either case ends the update with false.
                res = getInternetDataToUpdate();
            }
            catch (Exception)
            {
                invokeFunction("Problemas al contactar el servidor", false, false);
                return false;
            }

            if (res == null)
            {
                invokeFunction("Sin datos en el servidor", false, false);
                return false;
            }

            invokeFunction("Base de datos correcta", false, false);
            // contactos and acciones are cast directly, while a failure reading casas is ignored
            // and leaves an empty array.
            JsonArray contactos = (JsonArray)(res)[StringResources.GetString(-114101086)];
            JsonArray casas = new JsonArray();
            try
            {
                casas = (JsonArray)(res)[StringResources.GetString(-114101071)];
            }
            catch (Exception)
            {
            }
            JsonArray acciones = (JsonArray)(res)[StringResources.GetString(-114101054)];

            // One task per record plus a final one. For example, 120 casas, 40 contactos and 15
            // acciones give 176.
            tareasTotal = casas.Count + contactos.Count + acciones.Count + 1;
            tareasRealizadas = 0;
            maxFecha = DateTime.MinValue;

            // The existing contactos, casas and action sync data are cleared before the reload.
            // actualizarContactos and actualizarCasas also call DeleteData themselves just before
            // inserting.
            Master_Manager.ContactosManager.DeleteData();
            Master_Manager.CasaManager.DeleteData();
            Master_Manager.GetActionSyncManager().DeleteData();
            Master_Manager.GetRetentionManager().Reset();
            // Contactos are loaded before casas, and casas before acciones. Each of these methods
            // raises maxFecha as it accepts records.
            actualizarContactos(contactos);
            actualizarCasas(casas);
            actualizarAcciones(acciones);
            invokeFunction("Actualizando DataBase", false, false);
            // Cleanup and retention data are rebuilt only after all three record kinds are loaded.
            Master_Manager.GetDatabaseCleanup().Refresh();
            Master_Manager.GetRetentionManager().SetData();
            invokeFunction("Base de datos local actualizada", false, false);

            // Saves the newest modification date seen in this run. It stays MinValue when no
            // record was accepted.
            Master_Manager.ActualizacionManager.SetLastActualizationDate(maxFecha);
            //espera a que todo el gestor de bd este completo
            Master_Manager.GetRetentionManager().Flush();
            // Each outer attempt calls CheckIfDorleVanConnection, which retries NUMERO_INTENTOS
            // times by itself. With 3 that is up to 9 HTTP requests.
            int count = NUMERO_INTENTOS;
            bool internetConnection = false;
            if (!CheckBDFiles())
            {
                while (count != 0)
                {
                    // The attempt number is NUMERO_INTENTOS - count + 1. With 3 retries, count
                    // going 3, 2, 1 shows attempts 1, 2, 3.
                    invokeFunction("conectando al servidor..." + (NUMERO_INTENTOS - count + 1));
                    if (CheckIfDorleVanConnection())
                    {
                        invokeFunction(StringResources.GetString(-114102198), false, true);
                        internetConnection = true;
                        break;
                    }
                    invokeFunction("No se pudo verificar la conexión a Internet", false, true);
                    internetConnection = false;
                    count--;
                }
                if (internetConnection)
                {
                    // Avatars are queued for the task workers. Photos and virtual visits are
                    // downloaded synchronously on this thread.
                    actualizarAvatares();

                    if ((DownloadsResources & DownloadsResources.Imagenes) == DownloadsResources.Imagenes)
                        DownloadPhotos();
                    if ((DownloadsResources & DownloadsResources.visitasVirtuales) == DownloadsResources.visitasVirtuales)
                        DownloadVirtualVisits();
                }
            }

            invokeFunction("Insertando datos finales en BD", false, true);
            // The final queries run whether or not the multimedia steps were reached.
            Master_Manager.DataBase.set_Query(StringResources.GetString(-114101182));
            invokeFunction("Proceso de insercion de BD terminada", false, true);
            invokeFunction(StringResources.GetString(-114099263), false, true);

            Master_Manager.DataBase.set_Query("UPDATE estado SET estado = true;");
            invokeFunction(StringResources.GetString(-114099362), false, true);

            // The only message here with clear true, which tells the caller to reset its list of
            // recent errors.
            invokeFunction("Actualización terminada correctamente", true, true);
            Utils.Logs.Add_Log("Actualización correcta");
            return true;
        }

        /// <summary>
        /// Actualiza todos los datos a partir de un fichero exportado por el servidor
        /// </summary>
        /// <param name="path">Ruta del fichero</param>
        /// <returns>True,si se actualizó correctamente. False, en caso contrario.</returns>
        public bool UpdateByServerFile(string path)
        {
            // Unlike UpdateByInternet, a failure while starting the workers is not caught here and
            // reaches the caller.
            iniciarHilos();

            if (File.Exists(path))
            {
                JsonArray casas = null;
                JsonArray contactos = null;
                JsonArray acciones = null;
                try
                {
                    // The file text goes through Utils.DecodeText and then ASCIIEncoding. That
                    // encoding turns every non-ASCII character into '?' before JSON parsing.
                    string result = new StreamReader(path).ReadToEnd();
                    result = Utils.DecodeText(result);

                    Encoding encoding = new ASCIIEncoding();
                    JsonValue jsonResult = JsonValue.Load(new MemoryStream(encoding.GetBytes(result)));
                    casas = (JsonArray)jsonResult[StringResources.GetString(-114101071)];
                    contactos = (JsonArray)jsonResult[StringResources.GetString(-114101086)];
                    acciones = (JsonArray)jsonResult[StringResources.GetString(-114101054)];
                    // As in UpdateByInternet, one task per casa, contacto and accion plus a final
                    // one.
                    tareasTotal = casas.Count + contactos.Count + acciones.Count + 1;
                    tareasRealizadas = 0;
                    // Multimedia is turned off for this path, and the setting persists on the
                    // instance.
                    DownloadsResources = DownloadsResources.None;
                    maxFecha = DateTime.MinValue;

                    Master_Manager.ContactosManager.DeleteData();
                    Master_Manager.CasaManager.DeleteData();
                    Master_Manager.GetActionSyncManager().DeleteData();
                    Master_Manager.GetRetentionManager().Reset();
                    actualizarContactos(contactos);
                    actualizarCasas(casas);
                    actualizarAcciones(acciones);
                    invokeFunction("Actualizando DataBase", false, false);
                    Master_Manager.GetDatabaseCleanup().Refresh();
                    Master_Manager.GetRetentionManager().SetData();
                    invokeFunction("Base de datos local actualizada", false, false);

                    // Runs the same final query that UpdateByInternet issues after its data load.
                    Master_Manager.DataBase.set_Query(StringResources.GetString(-114101182));

                    Master_Manager.ActualizacionManager.SetLastActualizationDate(maxFecha);
                    // A successful file import also marks the lookup tables as initialised.
                    Master_Manager.ActualizacionManager.SetInicialStateBD(false);
                }
                catch
                {
                    // Any failure while reading, parsing or loading makes the method return false.
                    return false;
                }
                invokeFunction("Datos correctamente obtenidos", true, false);
                return true;
            }
            else
                return false;
        }

        void actualizarPublicidad()
        {
            // Compares the server's advertising list with the local rows by id. Expired items are
            // deleted, unchanged ones skipped, changed fields updated, items with a new resource
            // deleted and re-inserted, server-only items inserted and local-only items deleted.
            Utils.Logs.Add_Log("Actualizando Publicidad");
            JsonArray servidor = null;
            string uriPublicidad = ServerDataDir + Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114099710));
            int intentos = 0;

            // The loop has three tries fixed in code, independent of NUMERO_INTENTOS. getJsonFrom
            // also retries internally on each try.
            while (intentos < 3)
            {
                servidor = null;
                try
                {
                    // getJsonFrom returns null instead of throwing when its own retries run out,
                    // so a try can end here with servidor null. The check below catches that case.
                    servidor = (JsonArray)getJsonFrom(uriPublicidad);
                    break;
                }
                catch (Exception)
                {
                    intentos++;
                    Utils.Logs.Add_Log("Intento #" + intentos + " Error actualizando Publicidad");
                }
            }
            if (intentos == 3 || servidor == null)
            {
                Utils.Logs.Add_Log("No se pudo actualizar la Publicidad desde el servidor");
                return;
            }

            // Local advertising by id. Entries are removed as they match server items; whatever
            // remains was not on the server and is deleted.
            Dictionary<long, PublicidadDTO> publicidad = new Dictionary<long, PublicidadDTO>();

            PublicidadDTO[] publicidadAux = new PublicidadDTO[0];
            try
            {
                // If the local data cannot be read, the dictionary stays empty and every server
                // item is treated as new.
                publicidadAux = Master_Manager.PublicidadManager.GetData(false, false);
            }
            catch (Exception)
            { }
            // Local ids must be unique, because a duplicate makes Dictionary.Add throw out of this
            // method.
            foreach (PublicidadDTO pub in publicidadAux)
                publicidad.Add(pub.id, pub);

            List<PublicidadDTO> publicidadInsertar = new List<PublicidadDTO>();
            Concatenater actualizar = new Concatenater();
            foreach (JsonObject item in servidor)
            {
                PublicidadDTO publicidadServidor = new PublicidadDTO();
                try
                {
                    publicidadServidor.id = long.Parse(((JsonPrimitive)(((JsonValue)item)["id"])).ToString());
                    publicidadServidor.id_usuario = long.Parse(((JsonPrimitive)(((JsonValue)item)["id_usuario"])).ToString());
                    publicidadServidor.nombre = getString((JsonPrimitive)(((JsonValue)item)["nombre"]));
                    if (((JsonValue)item).ContainsKey("link"))
                        publicidadServidor.link = getString((JsonPrimitive)(((JsonValue)item)["link"]));
                    if (((JsonValue)item).ContainsKey("lugares_en_app"))
                        publicidadServidor.lugares_en_app = getString((JsonPrimitive)(((JsonValue)item)["lugares_en_app"]));
                    if (((JsonValue)item).ContainsKey("prioridad"))
                        publicidadServidor.prioridad = long.Parse(((JsonPrimitive)(((JsonValue)item)["prioridad"])).ToString());
                    publicidadServidor.server_resource = getString((JsonPrimitive)(((JsonValue)item)["server_resource"]));
                    if (((JsonValue)item).ContainsKey("telefono"))
                        publicidadServidor.telefono = getString((JsonPrimitive)(((JsonValue)item)["telefono"]));
                    // Any nonzero value of the visibility field means the item is shown.
                    publicidadServidor.mostrar = !(0 == (long.Parse(((JsonPrimitive)(((JsonValue)item)[StringResources.GetString(-114099754)])).ToString())));

                    string someDateString = ((JsonPrimitive)(((JsonValue)item)["fecha_creado"])).ToString();
                    // ToString on a JSON string primitive includes its quotes. Trimming quote and
                    // slash characters from both ends leaves text that DateTime.Parse reads.
                    string fecha_creado = someDateString.Trim(new char[] { '/', '"' });
                    publicidadServidor.fecha_creado = DateTime.Parse(fecha_creado);

                    someDateString = ((JsonPrimitive)(((JsonValue)item)["fecha_modificado"])).ToString();
                    string fecha_modificado = someDateString.Trim(new char[] { '/', '"' });
                    publicidadServidor.fecha_modificado = DateTime.Parse(fecha_modificado);

                    int tiempo = int.Parse(((JsonPrimitive)(((JsonValue)item)["tiempo_aparicion"])).ToString());
                    // The expiry is the creation date plus tiempo_aparicion days; for example,
                    // created on day D with 30 gives D + 30.
                    publicidadServidor.fecha_vencimiento = publicidadServidor.fecha_creado.AddDays(tiempo);

                    // Expired items are never inserted, and an existing local copy is deleted.
                    if (publicidadServidor.fecha_vencimiento < DateTime.Today)
                    {
                        if (publicidad.ContainsKey(publicidadServidor.id))
                            actualizar.Add("DELETE FROM publicidad WHERE id=" + publicidadServidor.id + ";");
                        invokeFunction("Publicidad ID: " + publicidadServidor.id + " sobrepasó la fecha de vencimiento", false, false);
                        continue;
                    }

                    if (publicidad.ContainsKey(publicidadServidor.id))
                    {
                        PublicidadDTO publicidadLocal = publicidad[publicidadServidor.id];
                        // Removing the matched entry keeps it out of the local-only deletions at
                        // the end.
                        publicidad.Remove(publicidadServidor.id);

                        // When the DTO's == comparison reports equal, nothing is written.
                        if (publicidadServidor == publicidadLocal)
                            continue;

                        // A new server resource causes the row to be deleted and the server item
                        // queued for insertion. The field comparison below still runs afterwards.
                        if (publicidadServidor.server_resource != publicidadLocal.server_resource)
                        {
                            actualizar.Add("DELETE FROM publicidad WHERE id=" + publicidadServidor.id + ";");
                            publicidadLocal.server_resource = publicidadServidor.server_resource;
                            publicidadInsertar.Add(publicidadServidor);
                        }

                        if (publicidadServidor != publicidadLocal)
                        {
                            // PublicidadManager.compare returns the update SQL for the differing
                            // fields, or an empty string when there is nothing to write.
                            string intern = PublicidadManager.compare(publicidadServidor, publicidadLocal);
                            if (intern != string.Empty)
                                actualizar.Add(intern);
                        }
                        else
                            continue;
                    }
                    else
                        publicidadInsertar.Add(publicidadServidor);
                }
                catch (Exception e)
                {
                    // A malformed item is logged and skipped. When the failure came before its id
                    // was parsed, the id in the message is the DTO's default.
                    Utils.Logs.Add_Log("Error procesando la publicidad ID:" + publicidadServidor.id + StringResources.GetString(-114100091) + e.Message);
                    invokeFunction(StringResources.GetString(-114100064) + publicidadServidor.id, false, false);
                    continue;
                }
            }
            // Whatever is left in the dictionary exists only locally and is deleted.
            if (publicidad.Count != 0)
                foreach (KeyValuePair<long, PublicidadDTO> entry in publicidad)
                    actualizar.Add("DELETE FROM publicidad WHERE id=" + entry.Key + ";");

            if (actualizar.Count != 0)
            {
                try
                {
                    // All deletes and updates run as one concatenated statement, and failures are
                    // ignored.
                    Master_Manager.DataBase.set_Query(actualizar.Concatenate());
                }
                catch (Exception)
                {
                }
            }

            // Inserts are not written here. They are queued as AdvertisementSaveTask items for the
            // task workers.
            if (publicidadInsertar.Count != 0)
                foreach (PublicidadDTO pub in publicidadInsertar)
                    lock (colaTareas) colaTareas.Enqueue(new AdvertisementSaveTask(pub));
        }

        string carpetaBD()
        {
            // The executable's directory (the first command-line argument) followed by two
            // resource-named subfolders, with a trailing separator so file names can be appended
            // directly.
            return Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]) + Path.DirectorySeparatorChar
                + StringResources.GetString(-114100031) + Path.DirectorySeparatorChar
                + StringResources.GetString(-114100005) + Path.DirectorySeparatorChar;
        }

        bool CheckBDFiles()
        {
            string bdFolder = carpetaBD();
            // True only when MaybeDoit is set and all three cache files exist. When MaybeDoit is
            // false, no file is checked.
            return SolraRix.MaybeDoit
                && File.Exists(bdFolder + StringResources.GetString(-114099990))
                && File.Exists(bdFolder + StringResources.GetString(-114099971))
                && File.Exists(bdFolder + StringResources.GetString(-114100222));
        }

        JsonObject getInternetDataToUpdate()
        {
            JsonObject result = null;

            string bdFolder = carpetaBD();
            Encoding encoding = new ASCIIEncoding();

            // Cache mode reads a combined file that differs from the three files CheckBDFiles
            // checks. Read or parse errors leave result null, so the method throws "Sin datos en
            // el servidor".
            if (CheckBDFiles())
            {
                StreamReader readerSQL = null;
                try
                {
                    readerSQL = new StreamReader(bdFolder + StringResources.GetString(-114100204));
                    string jsonResult = readerSQL.ReadToEnd();

                    JsonValue value = JsonValue.Load(new MemoryStream(encoding.GetBytes(jsonResult)));

                    result = (JsonObject)value;
                }
                catch (Exception)
                {
                }

                if (readerSQL != null)
                    readerSQL.Close();
            }
            else
            {
                // The random query parameter makes every URL of this run distinct. The same value
                // is used for all windows.
                Random rand = new Random();
                List<JsonValue> partes = new List<JsonValue>();
                string casilla = ServerDataDir + Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114102048));
                string extParams = "&random=" + rand.Next(1000, int.MaxValue - 1);
                try
                {
                    invokeFunction("Obteniendo datos a través de Internet");

                    // The server is queried in consecutive 180-day windows from a fixed start date
                    // up to today.
                    int maxDays = 180;
                    DateTime currentLow = new DateTime(2016, 11, 1);
                    DateTime currentHigh = currentLow.AddDays(maxDays);

                    // The number of windows is rounded up. For example, 400 days gives 2.22, so
                    // cant is 3, and the windows start at days 0, 180 and 360.
                    double cantd = (DateTime.Today - currentLow).TotalDays / maxDays;

                    int cant = (int)cantd;
                    if (cantd - cant > 0)
                        cant++;

                    // Each window adds one task on top of the earlier budget.
                    tareasTotal += cant;
                    int pasos = 0;
                    // The shown percentage is pasos / cant rounded to two decimals and multiplied
                    // by 100; 1 of 4 gives "25%".
                    invokeFunction((Math.Round((double)pasos / (double)cant, 2) * 100).ToString() + "%");
                    while (currentLow <= DateTime.Today)
                    {
                        string url = casilla + "?init=" + currentLow.Year + "-" + currentLow.Month + "-" + currentLow.Day +
                            "&end=" + currentHigh.Year + "-" + currentHigh.Month + "-" + currentHigh.Day + extParams;
                        int intentos = 0;
                        while (intentos < 3)
                        {
                            JsonValue parteN = null;
                            try
                            {
                                parteN = getJsonFrom(url);

                                // A window is kept only when its casas array is non-empty, so its
                                // contactos and acciones are dropped along with it otherwise.
                                JsonArray newValue = (JsonArray)parteN[StringResources.GetString(-114101071)];
                                if (newValue != null && newValue.Count != 0)
                                    partes.Add(parteN);

                                pasos++;
                                invokeFunction((Math.Round((double)pasos / (double)cant, 2) * 100).ToString() + "%");

                                break;
                            }
                            catch (Exception)
                            {
                                // Each failed attempt lowers pasos by one before the retry.
                                pasos--;
                                intentos++;
                            }
                        }
                        // After three failed attempts on one window, the whole remote load stops.
                        // The outer catch replaces this exception with a generic one.
                        if (intentos == 3)
                            throw new Exception("No se puede actualizar la informacion por este medio.");

                        // The next window starts at the previous window's end date.
                        currentLow = currentHigh;
                        currentHigh = currentLow.AddDays(maxDays);
                    }

                    if (partes.Count != 0)
                    {
                        // The later windows' arrays are appended into the first window's arrays,
                        // which become the combined result.
                        JsonArray casas = (JsonArray)partes[0][StringResources.GetString(-114101071)],
                            contactos = (JsonArray)partes[0][StringResources.GetString(-114101086)],
                            acciones = (JsonArray)partes[0][StringResources.GetString(-114101054)];

                        for (int i = 1; i < partes.Count; i++)
                        {
                            JsonArray parte = (JsonArray)partes[i][StringResources.GetString(-114101071)];
                            for (int j = 0; j < parte.Count; j++)
                                casas.Add(parte[j]);
                            parte = (JsonArray)partes[i][StringResources.GetString(-114101086)];
                            for (int j = 0; j < parte.Count; j++)
                                contactos.Add(parte[j]);
                            parte = (JsonArray)partes[i][StringResources.GetString(-114101054)];
                            for (int j = 0; j < parte.Count; j++)
                                acciones.Add(parte[j]);
                        }

                        result = new JsonObject();

                        result.Add(StringResources.GetString(-114101071), casas);
                        result.Add(StringResources.GetString(-114101086), contactos);
                        result.Add(StringResources.GetString(-114101054), acciones);

                        partes = null;

                        // Caching only happens when the cache folder exists. The combined file is
                        // the one cache mode reads, and the three single-array files are the ones
                        // CheckBDFiles checks, so a later run with MaybeDoit can work offline.
                        if (Directory.Exists(bdFolder))
                        {
                            try
                            {
                                Concatenater texto = new Concatenater();
                                texto.Add(StringResources.GetString(-114098277));
                                texto.Add(casas.ToString());
                                texto.Add(StringResources.GetString(-114098271));
                                texto.Add(contactos.ToString());
                                texto.Add(StringResources.GetString(-114098250));
                                texto.Add(acciones.ToString());
                                texto.Add(StringResources.GetString(-114098214));
                                // Each file is the array's JSON text between resource-defined
                                // start and end texts. Write errors are ignored and do not affect
                                // the returned result.
                                StreamWriter writer = new StreamWriter(bdFolder + StringResources.GetString(-114100204));
                                writer.WriteLine(texto.Concatenate());
                                writer.Close();
                                texto.Reset();

                                writer = new StreamWriter(bdFolder + StringResources.GetString(-114099971));
                                texto.Add(StringResources.GetString(-114098222));
                                texto.Add(casas.ToString());
                                texto.Add(StringResources.GetString(-114098214));
                                writer.WriteLine(texto.Concatenate());
                                writer.Close();
                                texto.Reset();

                                writer = new StreamWriter(bdFolder + StringResources.GetString(-114099990));
                                texto.Add(StringResources.GetString(-114098222));
                                texto.Add(contactos.ToString());
                                texto.Add(StringResources.GetString(-114098214));
                                writer.WriteLine(texto.Concatenate());
                                writer.Close();
                                texto.Reset();

                                writer = new StreamWriter(bdFolder + StringResources.GetString(-114100222));
                                texto.Add(StringResources.GetString(-114098222));
                                texto.Add(acciones.ToString());
                                texto.Add(StringResources.GetString(-114098214));
                                writer.WriteLine(texto.Concatenate());
                                writer.Close();
                                texto.Reset();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure in the remote path, including a window that ran out of tries,
                    // reaches the caller as this single message.
                    throw new Exception("Problemas al contactar el servidor");
                }
            }

            // Callers always receive either a non-null object or an exception.
            if (result == null)
                throw new Exception("Sin datos en el servidor");
            return result;
        }

        void actualizarAvatares()
        {
            ContactoDTO[] contacts = null;
            // When contacts cannot be loaded, no avatar task is queued.
            try { contacts = Master_Manager.ContactosManager.loadDataFromDB(); }
            catch (Exception) { }

            // Every contact whose avatarserver differs from the empty string becomes a
            // ContactSaveTask for the task workers.
            if (contacts != null)
                foreach (ContactoDTO c in contacts)
                    if (c.avatarserver != string.Empty)
                        lock (colaTareas) colaTareas.Enqueue(new ContactSaveTask(c));
        }

        bool actualizarAcciones(JsonArray accionesUpd)
        {
            List<AccionDTO> acciones = new List<AccionDTO>();
            string fecha = string.Empty;
            // Reset before loading so the action sync manager starts counting ids again from zero.
            Master_Manager.GetActionSyncManager().LastId = 0L;

            // Each field has its own try. Most failures log and skip the whole accion; a bad
            // fecha_creado is only logged, and a bad servicios list is ignored.
            foreach (JsonObject item in accionesUpd)
            {
                AccionDTO accion = new AccionDTO();
                try
                {
                    accion.id = long.Parse(item["id"].ToString());
                    try
                    {
                        accion.id_tipo_accion = long.Parse(item[StringResources.GetString(-114098487)].ToString());
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098471) + accion.id + StringResources.GetString(-114098440) + ex.Message);
                        continue;
                    }
                    try
                    {
                        accion.id_contacto = long.Parse(item[StringResources.GetString(-114098669)].ToString());
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098471) + accion.id + StringResources.GetString(-114098652) + ex.Message);
                        continue;
                    }
                    try
                    {
                        // A JSON null leaves periodo at its default, and the same holds for precio
                        // below.
                        if (item[StringResources.GetString(-114098597)] != null)
                            accion.periodo = int.Parse(item[StringResources.GetString(-114098597)].ToString());
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098471) + accion.id + StringResources.GetString(-114098581) + ex.Message);
                        continue;
                    }
                    try
                    {
                        if (item[StringResources.GetString(-114098815)] != null)
                            accion.precio = int.Parse(item[StringResources.GetString(-114098815)].ToString());
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098471) + accion.id + StringResources.GetString(-114098787) + ex.Message);
                        continue;
                    }
                    accion.descripcion = getString((JsonPrimitive)item[StringResources.GetString(-114098753)]);
                    try
                    {
                        if (item[StringResources.GetString(-114098751)] != null)
                            accion.condicion = (string)item[StringResources.GetString(-114098751)];
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098471) + accion.id + StringResources.GetString(-114098735) + ex.Message);
                        continue;
                    }
                    try
                    {
                        fecha = string.Empty;
                        fecha = item["fecha_creado"].ToString().Trim(new char[] { '/', '"' });
                        accion.fecha_creado = DateTime.Parse(fecha);
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098697) + accion.id + StringResources.GetString(-114098909) + ex.Message);
                    }
                    try
                    {
                        fecha = string.Empty;
                        fecha = item[StringResources.GetString(-114098854)].ToString().Trim(new char[] { '/', '"' });
                        accion.fecha_reactivada = DateTime.Parse(fecha);
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098471) + accion.id + StringResources.GetString(-114098859)
                            + (fecha == null ? StringResources.GetString(-114098818) : fecha == string.Empty ? StringResources.GetString(-114098843) : fecha)
                            + StringResources.GetString(-114100091) + ex.Message);
                        continue;
                    }
                    try
                    {
                        fecha = string.Empty;
                        fecha = item["fecha_modificado"].ToString().Trim(new char[] { '/', '"' });
                        accion.fecha_modificado = DateTime.Parse(fecha);
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098471) + accion.id + StringResources.GetString(-114099063) + ex.Message);
                        continue;
                    }
                    try
                    {
                        accion.tiempo = int.Parse(item["tiempo_aparicion"].ToString());
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098471) + accion.id + StringResources.GetString(-114099040) + ex.Message);
                        continue;
                    }
                    try
                    {
                        // The expiry is fecha_reactivada plus tiempo days. AddDays throws when the
                        // result falls outside the DateTime range, and then the accion is skipped.
                        accion.fecha_vencimiento = accion.fecha_reactivada.AddDays(accion.tiempo);
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098471) + accion.id + StringResources.GetString(-114099007) + ex.Message);
                        continue;
                    }
                    // Actions that expired before today are reported and not loaded.
                    if (accion.fecha_vencimiento < DateTime.Today)
                    {
                        invokeFunction(StringResources.GetString(-114098945) + accion.id, false, false);
                        continue;
                    }
                    try
                    {
                        // Any nonzero value marks the accion as fulfilled.
                        accion.accion_cumplida = 0 != int.Parse(item[StringResources.GetString(-114099175)].ToString());
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098471) + accion.id + StringResources.GetString(-114099159) + ex.Message);
                        continue;
                    }
                    try
                    {
                        // The list of casa ids is required; if it fails to parse, the accion is
                        // skipped.
                        JsonArray casasAccion = (JsonArray)item[StringResources.GetString(-114101071)];
                        List<long> ids = new List<long>();
                        for (int i = 0; i < casasAccion.Count; i++)
                            ids.Add(long.Parse(casasAccion[i].ToString()));
                        accion.id_casas = ids.ToArray();
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114098471) + accion.id + StringResources.GetString(-114099121) + ex.Message);
                        continue;
                    }
                    try
                    {
                        JsonArray serviciosAccion = (JsonArray)item[StringResources.GetString(-114099098)];
                        List<long> ids = new List<long>();
                        for (int i = 0; i < serviciosAccion.Count; i++)
                            ids.Add(long.Parse(serviciosAccion[i].ToString()));
                        accion.id_servicios = ids.ToArray();
                    }
                    catch (Exception)
                    {
                    }
                    // maxFecha only grows from actions that passed every check.
                    maxFecha = maxFecha < accion.fecha_modificado ? accion.fecha_modificado : maxFecha;
                    invokeFunction(StringResources.GetString(-114099083) + accion.id, false, false);
                    acciones.Add(accion);
                }
                catch (Exception ex)
                {
                    Utils.Logs.Add_Log(StringResources.GetString(-114105456) + accion.id + StringResources.GetString(-114100091) + ex.Message);
                    invokeFunction(StringResources.GetString(-114105415) + accion.id, false, false);
                }
            }

            // All accepted actions are handed over in a single load. A failure is logged and the
            // method still returns true.
            if (acciones.Count != 0)
            {
                try
                {
                    Master_Manager.GetActionSyncManager().loadData(acciones.ToArray());
                }
                catch (Exception ex)
                {
                    Utils.Logs.Add_Log(StringResources.GetString(-114105382) + ex.Message);
                }
            }
            return true;
        }

        string getString(JsonPrimitive valor)
        {
            // A missing value and a failed string conversion both give the empty string.
            if (valor == null)
                return string.Empty;

            string resultado = string.Empty;
            try
            {
                resultado = (string)valor;
            }
            catch
            {
                return string.Empty;
            }
            // Single quotes become double quotes, so "it's" is stored as it"s.
            return resultado.Replace('\'', '"');
        }

        bool actualizarContactos(JsonArray jsonRes)
        {
            Concatenater strUpdate = new Concatenater();
            Dictionary<long, string> avatares = new Dictionary<long, string>();
            // Local id to avatar map, used to decide whether a contact's stored avatar must be
            // deleted. The casts expect non-null id and avatarserver columns.
            DataRowCollection results = Master_Manager.DataBase.LoadData("select id, avatarserver from contacto").Rows;
            foreach (DataRow d in results)
            {
                long id = (long)d.ItemArray[0];
                string avatarserver = (string)d.ItemArray[1];

                // Local contact ids must be unique, because a duplicate makes Dictionary.Add throw
                // out of the method.
                avatares.Add(id, avatarserver);
            }

            List<ContactoDTO> insert = new List<ContactoDTO>();
            foreach (JsonObject cTemp in jsonRes)
            {
                ContactoDTO contactDTO = new ContactoDTO();
                try
                {
                    contactDTO.id = long.Parse(((JsonPrimitive)(((JsonValue)cTemp)["id"])).ToString());
                    // Ids below 1 are skipped without logging.
                    if (contactDTO.id < 1)
                        continue;
                    if (((JsonValue)cTemp).ContainsKey(StringResources.GetString(-114102329)))
                    {
                        contactDTO.nombre = getString((JsonPrimitive)(((JsonValue)cTemp)[StringResources.GetString(-114102329)]));
                        // A blank name becomes a placeholder text, so the empty-name check below
                        // can only match when the name key is absent.
                        if (contactDTO.nombre.Trim() == string.Empty)
                            contactDTO.nombre = "Nombre no definido";
                    }
                    if (((JsonValue)cTemp).ContainsKey("telefonos"))
                        contactDTO.telefonos = getString((JsonPrimitive)(((JsonValue)cTemp)["telefonos"]));
                    if (((JsonValue)cTemp).ContainsKey("correos"))
                        contactDTO.correos = getString((JsonPrimitive)(((JsonValue)cTemp)["correos"]));
                    if (((JsonValue)cTemp).ContainsKey("direccion"))
                        contactDTO.direccion = getString((JsonPrimitive)(((JsonValue)cTemp)["direccion"]));
                    if (contactDTO.nombre == string.Empty)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114102519) + contactDTO.id + StringResources.GetString(-114102487));
                        continue;
                    }
                    // A contact with no phone, e-mail or address is logged and skipped.
                    if (contactDTO.telefonos == string.Empty && contactDTO.correos == string.Empty && contactDTO.direccion == string.Empty)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114102519) + contactDTO.id + StringResources.GetString(-114102457));
                        continue;
                    }
                    // Dates, horario and dias are optional in effect: a parse failure is logged
                    // and the contact is still inserted.
                    try
                    {
                        string someDateString = ((JsonPrimitive)(((JsonValue)cTemp)["fecha_creado"])).ToString();
                        string fecha_creado = someDateString.Trim(new char[] { '/', '"' });
                        contactDTO.fecha_creado = DateTime.Parse(fecha_creado);

                        someDateString = ((JsonPrimitive)(((JsonValue)cTemp)["fecha_modificado"])).ToString();
                        string fecha_modificado = someDateString.Trim(new char[] { '/', '"' });
                        contactDTO.fecha_modificado = DateTime.Parse(fecha_modificado);

                        contactDTO.horario = getString((JsonPrimitive)(((JsonValue)cTemp)["horario"]));
                        contactDTO.dias = getString((JsonPrimitive)(((JsonValue)cTemp)["dias"]));
                    }
                    catch (Exception)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114102622) + contactDTO.id);
                    }

                    if (((JsonValue)cTemp).ContainsKey("presentador"))
                    {
                        try
                        {
                            contactDTO.presentador = int.Parse(((JsonPrimitive)(((JsonValue)cTemp)["presentador"])).ToString());
                        }
                        catch (Exception) { }
                        // A negative presentador is clamped to 0. A parse failure leaves the DTO's
                        // default value.
                        if (contactDTO.presentador < 0)
                            contactDTO.presentador = 0L;
                    }

                    // Avatar rules: an empty server avatar or a missing key deletes any local
                    // avatar; a different server name deletes the local one so it can be fetched
                    // again; the same name keeps it.
                    if (((JsonValue)cTemp).ContainsKey(StringResources.GetString(-114102545)))
                    {
                        string avatarserver = (string)(((JsonValue)cTemp)[StringResources.GetString(-114102545)]);
                        if (avatarserver == null || avatarserver == string.Empty)
                        {
                            avatarserver = string.Empty;
                            if (avatares.ContainsKey(contactDTO.id))
                                strUpdate.Add("DELETE FROM avatar WHERE id_contacto = " + contactDTO.id + ";");
                        }
                        else
                        {
                            if (avatares.ContainsKey(contactDTO.id) && avatares[contactDTO.id] != avatarserver)
                                strUpdate.Add("DELETE FROM avatar WHERE id_contacto = " + contactDTO.id + ";");
                            contactDTO.avatarserver = avatarserver;
                        }

                        contactDTO.avatarserver = avatarserver;
                    }
                    else
                    {
                        if (avatares.ContainsKey(contactDTO.id))
                            strUpdate.Add("DELETE FROM avatar WHERE id_contacto = " + contactDTO.id + ";");
                    }

                    insert.Add(contactDTO);
                    // maxFecha grows only from accepted contacts.
                    maxFecha = maxFecha < contactDTO.fecha_modificado ? contactDTO.fecha_modificado : maxFecha;
                    invokeFunction(StringResources.GetString(-114102737) + contactDTO.id, false, false);
                }
                catch (Exception ex)
                {
                    Utils.Logs.Add_Log(StringResources.GetString(-114102519) + contactDTO.id + StringResources.GetString(-114100091) + ex.Message);
                    invokeFunction(StringResources.GetString(-114102519) + contactDTO.id, false, false);
                }
            }
            if (strUpdate.Count != 0)
            {
                // Avatar deletes run as one batch, and failures are ignored.
                try { Master_Manager.DataBase.set_Query(strUpdate.Concatenate()); }
                catch (Exception) { }
            }

            if (insert.Count != 0)
            {
                try
                {
                    // Deleting again right before the load means that, when this method is used
                    // alone, the table holds only this batch. With no accepted contact, nothing is
                    // deleted or loaded here.
                    Master_Manager.ContactosManager.DeleteData();
                    Master_Manager.ContactosManager.loadData(insert.ToArray());
                }
                catch (Exception ex)
                {
                    Utils.Logs.Add_Log("Error insertando los contactos" + ex.Message);
                }
            }
            return true;
        }

        long downloadProvincia(JsonPrimitive idProv)
        {
            long idProvinciaTemp;
            // A missing id gives 0. The lookup pattern shared by the download methods below: an
            // unknown id, while the tables are not complete, triggers a fetch of the whole list,
            // replaces the local ids, loads the list, and throws when the id is still unknown.
            if (idProv == null)
                return 0L;

            idProvinciaTemp = long.Parse(idProv.ToString());
            // Once recibirNomencladores has succeeded, ids are returned without any check or
            // fetch.
            if (!nomencladoresCompletos && !idsProvincia.Contains(idProvinciaTemp))
            {
                // A null from getJsonFrom makes the Count access throw. actualizarCasas catches
                // that and skips the casa.
                JsonArray provinciasUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114102903));
                // For provinces an empty server list throws, while the other lookup methods return
                // 0 instead.
                if (provinciasUpd.Count == 0)
                    throw new Exception("no se puede recuperar ninguna provincia");

                idsProvincia.Clear();
                ProvinciaDTO[] provincias = new ProvinciaDTO[provinciasUpd.Count];
                for (int i = 0; i < provinciasUpd.Count; i++)
                {
                    provincias[i] = new ProvinciaDTO();

                    provincias[i].id = long.Parse(provinciasUpd[i]["id"].ToString());
                    provincias[i].nombre = (string)provinciasUpd[i]["nombre"];

                    idsProvincia.Add(provincias[i].id);
                }

                Master_Manager.ProvinciaManager.loadData(provincias);

                if (!idsProvincia.Contains(idProvinciaTemp))
                    throw new Exception(StringResources.GetString(-114102880) + idProvinciaTemp + StringResources.GetString(-114102854));
            }

            return idProvinciaTemp;
        }

        long downloadMunicipio(JsonPrimitive idMuni)
        {
            long idMunicipioTemp;
            if (idMuni == null)
                return 0L;

            // Same pattern as downloadProvincia. An empty server list returns 0, which leaves the
            // casa without a municipio.
            idMunicipioTemp = long.Parse(idMuni.ToString());
            if (!nomencladoresCompletos && !idsMunicipio.Contains(idMunicipioTemp))
            {
                JsonArray municipiosUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114102841));
                if (municipiosUpd.Count == 0)
                    return 0L;

                idsMunicipio.Clear();
                MunicipioDTO[] municipios = new MunicipioDTO[municipiosUpd.Count];
                for (int i = 0; i < municipiosUpd.Count; i++)
                {
                    municipios[i] = new MunicipioDTO();

                    municipios[i].id = long.Parse(municipiosUpd[i]["id"].ToString());
                    municipios[i].nombre = (string)municipiosUpd[i]["nombre"];
                    municipios[i].id_provincia = long.Parse(municipiosUpd[i]["id_provincia"].ToString());

                    idsMunicipio.Add(municipios[i].id);
                }

                Master_Manager.MunicipioManager.loadData(municipios);

                if (!idsMunicipio.Contains(idMunicipioTemp))
                    throw new Exception(StringResources.GetString(-114102880) + idMunicipioTemp + StringResources.GetString(-114102808));
            }

            return idMunicipioTemp;
        }

        long downloadLocalidad(JsonPrimitive idLoca)
        {
            long idLocalidadTemp;
            if (idLoca == null)
                return 0L;

            // Same pattern as downloadProvincia, with an empty list returning 0.
            idLocalidadTemp = long.Parse(idLoca.ToString());
            if (!nomencladoresCompletos && !idsLocalidad.Contains(idLocalidadTemp))
            {
                JsonArray localidadesUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114102795));
                if (localidadesUpd.Count == 0)
                    return 0L;

                idsLocalidad.Clear();
                LocalidadDTO[] localidades = new LocalidadDTO[localidadesUpd.Count];
                for (int i = 0; i < localidadesUpd.Count; i++)
                {
                    localidades[i] = new LocalidadDTO();

                    localidades[i].id = long.Parse(localidadesUpd[i]["id"].ToString());
                    localidades[i].nombre = (string)localidadesUpd[i]["nombre"];
                    localidades[i].id_municipio = long.Parse(localidadesUpd[i]["id_municipio"].ToString());

                    idsLocalidad.Add(localidades[i].id);
                }

                Master_Manager.LocalidadManager.loadData(localidades);

                if (!idsLocalidad.Contains(idLocalidadTemp))
                    throw new Exception(StringResources.GetString(-114102880) + idLocalidadTemp + StringResources.GetString(-114103034));
            }

            return idLocalidadTemp;
        }

        long downloadEstadoCasa(JsonPrimitive idEsta)
        {
            long idEstadoTemp;
            if (idEsta == null)
                return 0L;

            // Same pattern as downloadProvincia, with an empty list returning 0.
            idEstadoTemp = long.Parse(idEsta.ToString());
            if (!nomencladoresCompletos && !idsEstadoCasa.Contains(idEstadoTemp))
            {
                JsonArray estadosUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114103004));
                if (estadosUpd.Count == 0)
                    return 0L;

                idsEstadoCasa.Clear();
                EstadoCasaDTO[] estados = new EstadoCasaDTO[estadosUpd.Count];
                for (int i = 0; i < estadosUpd.Count; i++)
                {
                    estados[i] = new EstadoCasaDTO();

                    estados[i].id = long.Parse(estadosUpd[i]["id"].ToString());
                    estados[i].nombre = (string)estadosUpd[i]["nombre"];

                    idsEstadoCasa.Add(estados[i].id);
                }

                Master_Manager.EstadoCasaManager.loadData(estados);

                if (!idsEstadoCasa.Contains(idEstadoTemp))
                    throw new Exception(StringResources.GetString(-114102880) + idEstadoTemp + StringResources.GetString(-114102962));
            }

            return idEstadoTemp;
        }

        long downloadTipoCasa(JsonPrimitive idTipoCa)
        {
            long idTipoCasaTemp;
            if (idTipoCa == null)
                return 0L;

            // Same pattern as downloadProvincia, with an empty list returning 0.
            idTipoCasaTemp = long.Parse(idTipoCa.ToString());
            if (!nomencladoresCompletos && !idsTipoCasa.Contains(idTipoCasaTemp))
            {
                JsonArray tipoCasasUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114102940));
                if (tipoCasasUpd.Count == 0)
                    return 0L;

                idsTipoCasa.Clear();
                TipoCasaDTO[] tiposCasa = new TipoCasaDTO[tipoCasasUpd.Count];
                for (int i = 0; i < tipoCasasUpd.Count; i++)
                {
                    tiposCasa[i] = new TipoCasaDTO();

                    tiposCasa[i].id = long.Parse(tipoCasasUpd[i]["id"].ToString());
                    tiposCasa[i].nombre = (string)tipoCasasUpd[i]["nombre"];

                    idsTipoCasa.Add(tiposCasa[i].id);
                }

                Master_Manager.TipoCasaManager.loadData(tiposCasa);

                if (!idsTipoCasa.Contains(idTipoCasaTemp))
                    throw new Exception(StringResources.GetString(-114102880) + idTipoCasaTemp + StringResources.GetString(-114103159));
            }

            return idTipoCasaTemp;
        }

        long[] downloadExtras(JsonArray extrasUpd)
        {
            // A missing extras array gives an empty id list.
            if (extrasUpd == null)
                return new long[0];

            List<long> result = new List<long>();
            foreach (JsonPrimitive extraUpd in extrasUpd)
            {
                long idExtraTemp = long.Parse(extraUpd.ToString());
                // Each unknown extra id can trigger a full refetch of the extras list. A list that
                // comes back empty discards the ids collected so far and returns an empty array.
                if (!nomencladoresCompletos && !idsExtras.Contains(idExtraTemp))
                {
                    JsonArray extrasTemp = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114106103));
                    if (extrasTemp.Count == 0)
                        return new long[0];

                    idsExtras.Clear();
                    ExtrasDTO[] extras = new ExtrasDTO[extrasTemp.Count];
                    for (int i = 0; i < extrasTemp.Count; i++)
                    {
                        extras[i] = new ExtrasDTO();

                        extras[i].id = long.Parse(extrasTemp[i]["id"].ToString());
                        extras[i].nombre = (string)extrasTemp[i]["nombre"];

                        idsExtras.Add(extras[i].id);
                    }

                    Master_Manager.ExtrasManager.loadData(extras);
                }

                // The id is added before the check below, but a still-unknown id throws, which
                // discards the whole result.
                result.Add(long.Parse(extraUpd.ToString()));

                if (!idsExtras.Contains(idExtraTemp))
                    throw new Exception(StringResources.GetString(-114102880) + idExtraTemp + StringResources.GetString(-114103126));
            }

            return result.ToArray();
        }

        long downloadTipoConstruccion(JsonPrimitive idTipo)
        {
            long idTipoConstru;
            if (idTipo == null)
                return 0L;

            // Same pattern as downloadProvincia, with an empty list returning 0.
            idTipoConstru = long.Parse(idTipo.ToString());
            if (!nomencladoresCompletos && !idsTipoConstruccion.Contains(idTipoConstru))
            {
                JsonArray tipoConstCasaUpdTemp = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114103073));
                if (tipoConstCasaUpdTemp.Count == 0)
                    return 0L;

                idsTipoConstruccion.Clear();

                TipoConstruccionDTO[] tipoConstCasaUpd = new TipoConstruccionDTO[tipoConstCasaUpdTemp.Count];
                for (int i = 0; i < tipoConstCasaUpdTemp.Count; i++)
                {
                    tipoConstCasaUpd[i] = new TipoConstruccionDTO();

                    tipoConstCasaUpd[i].id = long.Parse(tipoConstCasaUpdTemp[i]["id"].ToString());
                    tipoConstCasaUpd[i].nombre = (string)tipoConstCasaUpdTemp[i]["nombre"];

                    idsTipoConstruccion.Add(tipoConstCasaUpd[i].id);
                }

                Master_Manager.TipoConstruccionManager.loadData(tipoConstCasaUpd);

                if (!idsTipoConstruccion.Contains(idTipoConstru))
                    throw new Exception(StringResources.GetString(-114102880) + idTipoConstru + StringResources.GetString(-114103048));
            }

            return idTipoConstru;
        }

        long downloadTipoCocina(JsonPrimitive idTipoCoti)
        {
            long idTipoCocina;
            if (idTipoCoti == null)
                return 0L;

            // Same pattern as downloadProvincia, with an empty list returning 0.
            idTipoCocina = long.Parse(idTipoCoti.ToString());
            if (!nomencladoresCompletos && !idsTipoCocina.Contains(idTipoCocina))
            {
                JsonArray tipoCotiUpdTemp = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114103268));
                if (tipoCotiUpdTemp.Count == 0)
                    return 0L;

                idsTipoCocina.Clear();
                TipoCocinaDTO[] tipoCotiUpd = new TipoCocinaDTO[tipoCotiUpdTemp.Count];
                for (int i = 0; i < tipoCotiUpdTemp.Count; i++)
                {
                    tipoCotiUpd[i] = new TipoCocinaDTO();

                    tipoCotiUpd[i].id = long.Parse(tipoCotiUpdTemp[i]["id"].ToString());
                    tipoCotiUpd[i].nombre = (string)tipoCotiUpdTemp[i]["nombre"];

                    idsTipoCocina.Add(tipoCotiUpd[i].id);
                }

                Master_Manager.TipoCocinaManager.loadData(tipoCotiUpd);

                if (!idsTipoCocina.Contains(idTipoCocina))
                    throw new Exception(StringResources.GetString(-114102880) + idTipoCocina + StringResources.GetString(-114103264));
            }

            return idTipoCocina;
        }

        void getListStoresUpToDate()
        {
            // Snapshots the ids stored locally in each lookup table. The lists are replaced
            // wholesale each time.
            idsProvincia = new List<long>(Master_Manager.ProvinciaManager.loadIdFromDB());
            idsMunicipio = new List<long>(Master_Manager.MunicipioManager.loadIdFromDB());
            idsLocalidad = new List<long>(Master_Manager.LocalidadManager.loadIdFromDB());
            idsEstadoCasa = new List<long>(Master_Manager.EstadoCasaManager.loadIdFromDB());
            idsTipoCasa = new List<long>(Master_Manager.TipoCasaManager.loadIdFromDB());
            idsExtras = new List<long>(Master_Manager.ExtrasManager.loadIdFromDB());
            idsServicios = new List<long>(Master_Manager.ServicioManager.loadIdFromDB());
            idsTipoConstruccion = new List<long>(Master_Manager.TipoConstruccionManager.loadIdFromDB());
            idsTipoCocina = new List<long>(Master_Manager.TipoCocinaManager.loadIdFromDB());
        }

        bool recibirNomencladores()
        {
            try
            {
                // All nine lists are downloaded before any is validated. Each one is then checked
                // for being non-empty and loaded in this order.
                JsonArray provinciasUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114102903));
                JsonArray municipiosUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114102841));
                JsonArray localidadesUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114102795));
                JsonArray estadosUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114103004));
                JsonArray tiposCasaUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114102940));
                JsonArray extrasUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114106103));
                JsonArray serviciosUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114099098));
                JsonArray tiposConstruccionUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114103073));
                JsonArray tiposCocinaUpd = (JsonArray)getJsonFrom(serviceUri + StringResources.GetString(-114103268));

                // An empty or failed list throws. The catch reports the message and returns false,
                // while the lists loaded before it stay saved.
                if (provinciasUpd.Count == 0)
                    throw new Exception("no se puede recuperar ninguna provincia");
                ProvinciaDTO[] provincias = new ProvinciaDTO[provinciasUpd.Count];
                for (int i = 0; i < provinciasUpd.Count; i++)
                {
                    provincias[i] = new ProvinciaDTO();
                    provincias[i].id = long.Parse(provinciasUpd[i]["id"].ToString());
                    provincias[i].nombre = (string)provinciasUpd[i]["nombre"];
                }
                Master_Manager.ProvinciaManager.loadData(provincias);

                if (municipiosUpd.Count == 0)
                    throw new Exception(StringResources.GetString(-114103212));
                MunicipioDTO[] municipios = new MunicipioDTO[municipiosUpd.Count];
                for (int i = 0; i < municipiosUpd.Count; i++)
                {
                    municipios[i] = new MunicipioDTO();
                    municipios[i].id = long.Parse(municipiosUpd[i]["id"].ToString());
                    municipios[i].nombre = (string)municipiosUpd[i]["nombre"];
                    municipios[i].id_provincia = long.Parse(municipiosUpd[i]["id_provincia"].ToString());
                }
                Master_Manager.MunicipioManager.loadData(municipios);

                if (localidadesUpd.Count == 0)
                    throw new Exception(StringResources.GetString(-114103173));
                LocalidadDTO[] localidades = new LocalidadDTO[localidadesUpd.Count];
                for (int i = 0; i < localidadesUpd.Count; i++)
                {
                    localidades[i] = new LocalidadDTO();
                    localidades[i].id = long.Parse(localidadesUpd[i]["id"].ToString());
                    localidades[i].nombre = (string)localidadesUpd[i]["nombre"];
                    // One localidad name that equals a resource string is replaced by another
                    // resource string before saving.
                    if (localidades[i].nombre == StringResources.GetString(-114109565))
                        localidades[i].nombre = StringResources.GetString(-114109547);
                    localidades[i].id_municipio = long.Parse(localidadesUpd[i]["id_municipio"].ToString());
                }
                Master_Manager.LocalidadManager.loadData(localidades);

                if (estadosUpd.Count == 0)
                    throw new Exception(StringResources.GetString(-114109511));
                EstadoCasaDTO[] estados = new EstadoCasaDTO[estadosUpd.Count];
                for (int i = 0; i < estadosUpd.Count; i++)
                {
                    estados[i] = new EstadoCasaDTO();
                    estados[i].id = long.Parse(estadosUpd[i]["id"].ToString());
                    estados[i].nombre = (string)estadosUpd[i]["nombre"];
                }
                Master_Manager.EstadoCasaManager.loadData(estados);

                if (tiposCasaUpd.Count == 0)
                    throw new Exception(StringResources.GetString(-114109479));
                TipoCasaDTO[] tiposCasa = new TipoCasaDTO[tiposCasaUpd.Count];
                for (int i = 0; i < tiposCasaUpd.Count; i++)
                {
                    tiposCasa[i] = new TipoCasaDTO();
                    tiposCasa[i].id = long.Parse(tiposCasaUpd[i]["id"].ToString());
                    tiposCasa[i].nombre = (string)tiposCasaUpd[i]["nombre"];
                }
                Master_Manager.TipoCasaManager.loadData(tiposCasa);

                if (extrasUpd.Count == 0)
                    throw new Exception(StringResources.GetString(-114109468));
                ExtrasDTO[] extras = new ExtrasDTO[extrasUpd.Count];
                for (int i = 0; i < extrasUpd.Count; i++)
                {
                    extras[i] = new ExtrasDTO();
                    extras[i].id = long.Parse(extrasUpd[i]["id"].ToString());
                    extras[i].nombre = (string)extrasUpd[i]["nombre"];
                }
                Master_Manager.ExtrasManager.loadData(extras);

                if (serviciosUpd.Count == 0)
                    throw new Exception(StringResources.GetString(-114103218));
                ServicioDTO[] servicios = new ServicioDTO[serviciosUpd.Count];
                for (int i = 0; i < serviciosUpd.Count; i++)
                {
                    servicios[i] = new ServicioDTO();
                    servicios[i].id = long.Parse(serviciosUpd[i]["id"].ToString());
                    servicios[i].nombre = (string)serviciosUpd[i]["nombre"];
                }
                Master_Manager.ServicioManager.loadData(servicios);

                if (tiposConstruccionUpd.Count == 0)
                    throw new Exception(StringResources.GetString(-114109449));
                TipoConstruccionDTO[] tiposConstruccion = new TipoConstruccionDTO[tiposConstruccionUpd.Count];
                for (int i = 0; i < tiposConstruccionUpd.Count; i++)
                {
                    tiposConstruccion[i] = new TipoConstruccionDTO();
                    tiposConstruccion[i].id = long.Parse(tiposConstruccionUpd[i]["id"].ToString());
                    tiposConstruccion[i].nombre = (string)tiposConstruccionUpd[i]["nombre"];
                }
                Master_Manager.TipoConstruccionManager.loadData(tiposConstruccion);

                if (tiposCocinaUpd.Count == 0)
                    throw new Exception(StringResources.GetString(-114109675));
                TipoCocinaDTO[] tiposCocina = new TipoCocinaDTO[tiposCocinaUpd.Count];
                for (int i = 0; i < tiposCocinaUpd.Count; i++)
                {
                    tiposCocina[i] = new TipoCocinaDTO();
                    tiposCocina[i].id = long.Parse(tiposCocinaUpd[i]["id"].ToString());
                    tiposCocina[i].nombre = (string)tiposCocinaUpd[i]["nombre"];
                }
                Master_Manager.TipoCocinaManager.loadData(tiposCocina);

                // Marks the lookup tables as complete, which turns off the id checks in the
                // download lookup methods.
                nomencladoresCompletos = true;
            }
            catch (Exception ex)
            {
                invokeFunction(ex.Message, false, false);
                return false;
            }
            // Reloads the id lists from the tables just written.
            getListStoresUpToDate();
            return true;
        }

        bool actualizarCasas(JsonArray casasUpd)
        {
            List<CasaDTO> insert = new List<CasaDTO>();
            string fecha = string.Empty;
            Concatenater fDelete = new Concatenater(),
                cDelete = new Concatenater(),
                fUpdate = new Concatenater(),
                strUpdate = new Concatenater();

            //fotos locales agrupadas por propiedad
            Dictionary<long, List<FotoDTO>> fotosTemp = new Dictionary<long, List<FotoDTO>>();
            // The local photos grouped by casa id are compared against each casa's server photo
            // list further below.
            FotoDTO[] fotosLocales = Master_Manager.FotosManager.GetData(false, false);
            foreach (FotoDTO foto in fotosLocales)
            {
                long fotoKey = foto.id_casa;
                if (fotosTemp.ContainsKey(fotoKey))
                    fotosTemp[fotoKey].Add(foto);
                else
                    fotosTemp.Add(fotoKey, new List<FotoDTO>(new FotoDTO[] { foto }));
            }

            Dictionary<long, string> visitasLocales = new Dictionary<long, string>();
            // Local virtual visits by casa id. A DBNull name is read as an empty string.
            DataRowCollection results = Master_Manager.DataBase.LoadData("select id_casa, nombre from OasisVisitasVirtuales").Rows;
            foreach (DataRow d in results)
                visitasLocales.Add((long)d.ItemArray[0], d.ItemArray[1] is DBNull ? string.Empty : (string)d.ItemArray[1]);

            CasaDTO casa = null;
            foreach (JsonObject ca in casasUpd)
            {
                casa = new CasaDTO();
                // A failure in the id, the dates, extras, acciones or fotos reaches the outer
                // catch and skips the casa. Failures in the numeric fields are only logged.
                try
                {
                    casa.id = long.Parse(((JsonPrimitive)(((JsonValue)ca)["id"])).ToString());
                    try
                    {
                        casa.nombre = getString((JsonPrimitive)(((JsonValue)ca)["nombre"]));
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                    }

                    fecha = string.Empty;
                    string someDateString = ((JsonPrimitive)(((JsonValue)ca)["fecha_creado"])).ToString();
                    fecha = someDateString.Trim(new char[] { '/', '"' });
                    // The dates are not in their own try, so an unparsable date skips the whole
                    // casa.
                    casa.fecha_ingreso = DateTime.Parse(fecha);

                    someDateString = ((JsonPrimitive)(((JsonValue)ca)["fecha_modificado"])).ToString();
                    fecha = someDateString.Trim(new char[] { '/', '"' });
                    casa.fecha_modificado = DateTime.Parse(fecha);

                    try
                    {
                        // InvariantCulture makes "85.5" parse the same on every machine, whatever
                        // the regional settings.
                        casa.superficie = double.Parse(((JsonPrimitive)(((JsonValue)ca)["superficie"])).ToString(), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                    }

                    try
                    {
                        casa.dormitorios = double.Parse(((JsonPrimitive)(((JsonValue)ca)["dormitorios"])).ToString(), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                    }

                    try
                    {
                        casa.bannos = int.Parse(((JsonPrimitive)(((JsonValue)ca)["banos"])).ToString());
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                    }

                    casa.direccion = getString((JsonPrimitive)(((JsonValue)ca)["direccion"]));
                    casa.descripcion = getString((JsonPrimitive)(((JsonValue)ca)[StringResources.GetString(-114098753)]));

                    try
                    {
                        casa.plantas = int.Parse(((JsonPrimitive)(((JsonValue)ca)["plantas"])).ToString());
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                    }

                    try
                    {
                        casa.piso = int.Parse(((JsonPrimitive)(((JsonValue)ca)["piso"])).ToString());
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                    }

                    try
                    {
                        // Each lookup id must resolve. Any exception from the download lookup
                        // methods logs and skips this casa.
                        casa.id_tipo_casa = downloadTipoCasa((JsonPrimitive)(((JsonValue)ca)["id_tipo_casa"]));
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                        continue;
                    }

                    try
                    {
                        casa.id_tipo_construccion = downloadTipoConstruccion((JsonPrimitive)(((JsonValue)ca)["id_tipo_construccion"]));
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                        continue;
                    }

                    try
                    {
                        casa.id_estado_casa = downloadEstadoCasa((JsonPrimitive)(((JsonValue)ca)["id_estado_casa"]));
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                        continue;
                    }

                    try
                    {
                        casa.id_tipo_cocina = downloadTipoCocina((JsonPrimitive)(((JsonValue)ca)["id_tipo_cocina"]));
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                        continue;
                    }

                    try
                    {
                        casa.id_provincia = downloadProvincia((JsonPrimitive)(((JsonValue)ca)["id_provincia"]));
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                        continue;
                    }

                    try
                    {
                        casa.id_municipio = downloadMunicipio((JsonPrimitive)(((JsonValue)ca)["id_municipio"]));
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                        continue;
                    }

                    try
                    {
                        casa.id_localidad = downloadLocalidad((JsonPrimitive)(((JsonValue)ca)["id_localidad"]));
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                        continue;
                    }

                    try
                    {
                        casa.mostrar = int.Parse(((JsonPrimitive)(((JsonValue)ca)[StringResources.GetString(-114099754)])).ToString()) == 1;
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                    }

                    try
                    {
                        casa.priorizado = int.Parse(((JsonPrimitive)(((JsonValue)ca)["priority"])).ToString()) == 1;
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                    }

                    try
                    {
                        // Coordinates are read only when not JSON null. A parse failure sets both
                        // to 0.
                        if (((JsonValue)ca)["latitude"] != null)
                            casa.latituded = double.Parse(((JsonPrimitive)(((JsonValue)ca)["latitude"])).ToString(), System.Globalization.CultureInfo.InvariantCulture);
                        if (((JsonValue)ca)["longitude"] != null)
                            casa.longituded = double.Parse(((JsonPrimitive)(((JsonValue)ca)["longitude"])).ToString(), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105516) + casa.id + StringResources.GetString(-114100091) + e.Message);
                        casa.latituded = casa.longituded = 0;
                    }

                    //decidir obtencion de la visita virtual
                    try
                    {
                        // An empty server name deletes any local visit. A different name deletes
                        // the local one and keeps the server name for download. The same name
                        // marks the visit as present and clears the server name, so nothing is
                        // fetched.
                        casa.visita_virtual = false;
                        if (((JsonValue)ca)[StringResources.GetString(-114105979)] == null
                            || (string)(((JsonValue)ca)[StringResources.GetString(-114105979)]) == string.Empty)
                        {
                            if (visitasLocales.ContainsKey(casa.id))
                                cDelete.Add("DELETE FROM OasisVisitasVirtuales WHERE id_casa=" + casa.id + ";");
                            casa.visita_virtual_server = string.Empty;
                        }
                        else
                        {
                            casa.visita_virtual_server = (string)(((JsonValue)ca)[StringResources.GetString(-114105979)]);
                            if (visitasLocales.ContainsKey(casa.id))
                            {
                                string val = visitasLocales[casa.id];
                                if (val != casa.visita_virtual_server)
                                {
                                    casa.visita_virtual = false;
                                    cDelete.Add("DELETE FROM OasisVisitasVirtuales WHERE id_casa=" + casa.id + ";");
                                }
                                else
                                {
                                    casa.visita_virtual_server = string.Empty;
                                    casa.visita_virtual = true;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114105915) + casa.id + StringResources.GetString(-114100091) + e.Message);
                    }

                    // Not wrapped like the other lookups, so an unknown extra reaches the outer
                    // catch and skips the casa.
                    casa.id_extras = downloadExtras((JsonArray)(((JsonValue)ca)[StringResources.GetString(-114106103)]));
                    JsonArray accionesUpd = (JsonArray)(((JsonValue)ca)[StringResources.GetString(-114101054)]);
                    List<long> accionesUpdIds = new List<long>();

                    for (int i = 0; i < accionesUpd.Count; i++)
                        accionesUpdIds.Add(long.Parse(accionesUpd[i].ToString()));

                    casa.id_acciones_asociadas = accionesUpdIds.ToArray();
                    casa.fotos = false;

                    JsonArray fotos = (JsonArray)(((JsonValue)ca)["fotos"]);
                    casa.fotos_server = string.Empty;
                    Dictionary<string, FotoDTO> fotosDic = new Dictionary<string, FotoDTO>();
                    List<FotoDTO> fotosCasaLocal = new List<FotoDTO>();
                    if (fotosTemp.ContainsKey(casa.id))
                        fotosCasaLocal = fotosTemp[casa.id];

                    FotoDTO fp = null;
                    FotoDTO fpRef = null;
                    bool service_image = true;
                    // A photo that fails to parse is logged and dropped while the casa is kept. A
                    // duplicate original_name makes Dictionary.Add throw and drops that photo.
                    for (int i = 0; i < fotos.Count; i++)
                    {
                        JsonObject f = null;
                        FotoDTO foto = null;
                        try
                        {
                            f = (JsonObject)fotos[i];
                            foto = new FotoDTO();
                            foto.id = long.Parse(((JsonPrimitive)(((JsonValue)f)["id"])).ToString());
                            foto.id_casa = casa.id;
                            foto.nombre = (string)((JsonValue)f)["original_name"];
                            if (((JsonValue)f).ContainsKey("order"))
                                foto.portada = !(0 == (int.Parse(((JsonPrimitive)(((JsonValue)f)["order"])).ToString())));
                            if (((JsonValue)f).ContainsKey(StringResources.GetString(-114098753)))
                                foto.descripcion = ((JsonValue)f)[StringResources.GetString(-114098753)] == null
                                    ? string.Empty
                                    : getString((JsonPrimitive)(((JsonValue)f)[StringResources.GetString(-114098753)]));
                            fotosDic.Add(foto.nombre, foto);
                            // The first photo that parsed is kept as the fallback cover.
                            if (service_image)
                            {
                                fpRef = foto;
                                service_image = false;
                            }

                            // A nonzero order marks a cover; when several are marked, the last one
                            // wins in fp.
                            if (foto.portada)
                                fp = foto;
                        }
                        catch (Exception e)
                        {
                            Utils.Logs.Add_Log("Error en la imagen " + (foto == null ? 0L : foto.id) + " se guardó la propiedad " + casa.id
                                + StringResources.GetString(-114100091) + e.Message);
                        }
                    }
                    if (fotosDic.Count != 0)
                    {
                        //aseguro que exista una portada
                        if (fp == null)
                            fpRef.portada = true;

                        Concatenater fotosAct = new Concatenater();
                        // Local photos are matched by name. An equal one needs nothing, a
                        // different one gets an update statement, and both are removed from
                        // fotosDic. Unmatched local names, with quotes doubled, go into fotosAct
                        // for deletion.
                        foreach (FotoDTO fotoLocal in fotosCasaLocal)
                        {
                            if (fotosDic.ContainsKey(fotoLocal.nombre))
                            {
                                FotoDTO fotoServidor = fotosDic[fotoLocal.nombre];

                                if (fotoServidor == fotoLocal) //si es igual a la imagen de la base de datos local
                                {
                                    fotosDic.Remove(fotoLocal.nombre);
                                }
                                else //si es diferente se actualiza
                                {
                                    string updt = FotosManager.DescribeFotoChanges(fotoServidor, fotoLocal);
                                    if (updt != string.Empty)
                                        fUpdate.Add(updt);
                                    fotosDic.Remove(fotoLocal.nombre);
                                }
                            }
                            else
                                fotosAct.Add(StringResources.GetString(-114105987) + fotoLocal.nombre.Replace("'", "''") + StringResources.GetString(-114105994));
                        }
                        // With fotosAct.Lines counting the local photos queued for deletion, three
                        // local photos all found on the server give 0 ≠ 3 and true, while no local
                        // photos give 0 == 0 and false. Any deletion resets it to false just
                        // below.
                        casa.fotos = fotosAct.Lines != fotosCasaLocal.Count;
                        if (fotosDic.Count != 0)
                        {
                            // Photos left in fotosDic exist only on the server. Their names, each
                            // with a resource prefix, become fotos_server, with the cover pushed
                            // to the front.
                            strUpdate.Reset();
                            foreach (KeyValuePair<string, FotoDTO> entry in fotosDic)
                            {
                                if (entry.Value.portada)
                                    strUpdate.Push(StringResources.GetString(-114106226) + entry.Key + StringResources.GetString(-114106234));
                                else
                                    strUpdate.Add(StringResources.GetString(-114106226) + entry.Key);
                            }
                            // Substring(1) drops the first character of the concatenated list.
                            casa.fotos_server = strUpdate.Concatenate().Substring(1);
                        }
                        if (fotosAct.Count != 0)
                        {
                            string fotosSup = fotosAct.Concatenate().Substring(1);
                            fDelete.Add("DELETE FROM foto WHERE id_casa=" + casa.id + StringResources.GetString(-114106187) + fotosSup + StringResources.GetString(-114106148));
                            casa.fotos = false;
                        }
                    }
                    else
                    {
                        // With no server photos, every local photo of the casa is deleted.
                        if (fotosTemp.ContainsKey(casa.id))
                            fDelete.Add("DELETE FROM foto WHERE id_casa=" + casa.id + ";");
                    }

                    maxFecha = maxFecha < casa.fecha_modificado ? casa.fecha_modificado : maxFecha;
                    insert.Add(casa);
                    invokeFunction(StringResources.GetString(-114106155) + casa.id, false, false);
                }
                catch (Exception e)
                {
                    Utils.Logs.Add_Log("Error actualizando la propiedad " + casa.id + StringResources.GetString(-114100091) + e.Message);
                    invokeFunction(StringResources.GetString(-114106341) + casa.id, false, false);
                }
            }

            // The batches run as photo updates, then photo deletes, then visit deletes, and only
            // then are the casas replaced. These set_Query calls are not wrapped, so their
            // failures reach the caller.
            if (fUpdate.Count != 0)
            {
                invokeFunction(StringResources.GetString(-114106312) + fUpdate.Lines + StringResources.GetString(-114106292), false, false);
                Master_Manager.DataBase.set_Query(fUpdate.Concatenate());
            }

            if (fDelete.Count != 0)
            {
                invokeFunction(StringResources.GetString(-114106248), false, false);
                Master_Manager.DataBase.set_Query(fDelete.Concatenate());
            }

            if (cDelete.Count != 0)
            {
                invokeFunction(StringResources.GetString(-114104424), false, false);
                Master_Manager.DataBase.set_Query(cDelete.Concatenate());
            }

            invokeFunction("Insertando Casas en base de datos", false, false);
            if (insert.Count != 0)
            {
                try
                {
                    // As in actualizarContactos, the table is cleared just before the accepted
                    // casas are loaded. With none accepted, nothing is written.
                    Master_Manager.CasaManager.DeleteData();
                    Master_Manager.CasaManager.loadData(insert.ToArray());
                }
                catch (Exception ex)
                {
                    Utils.Logs.Add_Log("Error insertando las casas en BD" + ex.Message);
                }
            }
            return true;
        }

        #region varibles para el procesado de imagenes
        /// <summary>
        /// The number of photo or visit workers still alive. hiloTerminado lowers it with
        /// Interlocked when a worker is disposed.
        /// </summary>
        int hilosDescargaActivos = 0;
        /// <summary>
        /// Rows not yet handed to a worker. The completion handlers take the next row from here
        /// when they reuse a worker.
        /// </summary>
        Queue<DataRow> filasImagenesTemp = null;
        /// <summary>
        /// Results posted by the completion handlers and drained on the thread running
        /// DownloadPhotos or UploadVirtualVisits, always under a lock on the queue.
        /// </summary>
        Queue<VisitPayload> resultadosDescarga = new Queue<VisitPayload>();
        List<BackgroundWorker> backGroundsTh = new List<BackgroundWorker>();

        /// <summary>
        /// Descarga en varios hilos las fotos de las propiedades que aun no las tienen y las guarda en la base de datos
        /// </summary>
        internal void DownloadPhotos()
        {
            // Each row holds the casa id as a long in column 0 and a comma-separated list of photo
            // names in column 1, as descargarFotos reads them.
            DataRowCollection casaWithOutImages = Master_Manager.DataBase.LoadData(StringResources.GetString(-114104558)).Rows;

            if (casaWithOutImages.Count == 0)
            {
                invokeFunction("Las imagenes estan correctas");
                return;
            }

            resultadosDescarga = new Queue<VisitPayload>();
            filasImagenesTemp = new Queue<DataRow>(casaWithOutImages.Count);

            // Rows are enqueued last to first, so the final row is downloaded first.
            int index = casaWithOutImages.Count - 1;
            while (index > -1)
            {
                filasImagenesTemp.Enqueue(casaWithOutImages[index]);
                index--;
            }

            casaWithOutImages = null;
            // One task per casa plus a final one.
            tareasTotal = filasImagenesTemp.Count + 1;
            tareasRealizadas = 0;
            invokeFunction(StringResources.GetString(-114104671));

            DownloadJob.ImagesUrl = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101935))
                + Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101862));

            // Ordered ultra, high, middle, low, the same keys as the ImageQuality setter, so
            // descargarFotos tries the highest quality first and falls back.
            string[] rutasImagenes = new string[4];
            rutasImagenes[0] = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114102004));
            rutasImagenes[1] = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101780));
            rutasImagenes[2] = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101814));
            rutasImagenes[3] = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101845));
            DownloadJob.ImagePaths = rutasImagenes;

            backGroundsTh.Clear();
            index = 0;
            // Starts at most eight workers, each with its own WebClient. Its index becomes the job
            // Message, which labels its log lines.
            while (index < 8 && filasImagenesTemp.Count != 0)
            {
                BackgroundWorker HilosDescargas = new BackgroundWorker();
                HilosDescargas.WorkerSupportsCancellation = true;
                HilosDescargas.WorkerReportsProgress = true;
                HilosDescargas.DoWork += descargarFotos;
                HilosDescargas.RunWorkerCompleted += descargaFotosTerminada;
                HilosDescargas.Disposed += hiloTerminado;
                backGroundsTh.Add(HilosDescargas);
                DownloadJob data = new DownloadJob();
                data.Downloader = new WebClient();
                data.Downloader.Headers[HttpRequestHeader.UserAgent] = userAgent;
                data.Row = filasImagenesTemp.Dequeue();
                data.Worker = HilosDescargas;
                data.Message = index.ToString();
                HilosDescargas.RunWorkerAsync(data);
                index++;
            }
            // Set after all workers have started. The loop below ends only when every worker has
            // been disposed and all posted results are consumed.
            hilosDescargaActivos = backGroundsTh.Count;
            while (hilosDescargaActivos != 0 || resultadosDescarga.Count != 0)
            {
                // An empty queue makes the loop check again at once, without sleeping.
                if (resultadosDescarga.Count == 0)
                    continue;

                VisitPayload tempProcesado;
                lock (resultadosDescarga) tempProcesado = resultadosDescarga.Dequeue();
                if (tempProcesado.Photos.Count != 0)
                {
                    long idCasa = tempProcesado.Photos[0].id_casa;
                    invokeFunction(StringResources.GetString(-114104615) + tempProcesado.CasaId);
                    foreach (FotoDTO foto in tempProcesado.Photos)
                    {
                        // Retries each insert until it succeeds or a photo with the same name
                        // already exists for the casa.
                        while (true)
                        {
                            try
                            {
                                Master_Manager.FotosManager.SetData(foto);
                                break;
                            }
                            catch (Exception ex)
                            {
                                invokeFunction(StringResources.GetString(-114104588) + idCasa);
                                Utils.Logs.Add_Log(StringResources.GetString(-114104775) + foto.nombre + StringResources.GetString(-114104737)
                                    + foto.id_casa + StringResources.GetString(-114100091) + ex.Message);
                                if (Master_Manager.FotosManager.ExistsWithNameForCasa(foto.nombre, foto.id_casa))
                                    break;
                            }
                        }
                    }
                    invokeFunction(StringResources.GetString(-114104615) + idCasa + StringResources.GetString(-114104732));

                    if (tempProcesado.Queries != string.Empty)
                    {
                        invokeFunction(StringResources.GetString(-114104706) + idCasa);
                        // The queries are retried until they succeed or the casa already has
                        // images.
                        while (true)
                        {
                            try
                            {
                                Master_Manager.DataBase.set_Query(tempProcesado.Queries);
                                break;
                            }
                            catch (Exception ex)
                            {
                                invokeFunction(StringResources.GetString(-114104916) + idCasa);
                                Utils.Logs.Add_Log(StringResources.GetString(-114104880) + tempProcesado.Queries + StringResources.GetString(-114100091) + ex.Message);
                                if (Master_Manager.CasaManager.HasImages(idCasa))
                                    break;
                            }
                        }
                        invokeFunction(StringResources.GetString(-114104706) + idCasa + StringResources.GetString(-114104732));
                    }
                }
                else if (tempProcesado.Queries != string.Empty)
                {
                    try
                    {
                        // A result without photos runs its queries once, and failures are ignored.
                        Master_Manager.DataBase.set_Query(tempProcesado.Queries);
                    }
                    catch (Exception)
                    {
                    }
                    invokeFunction(StringResources.GetString(-114104844) + tempProcesado.CasaId);
                }
            }

            invokeFunction("Imagenes procesadas", false, true);
        }

        void hiloTerminado(object sender, EventArgs e)
        {
            // Interlocked, because disposal can happen on a different thread from the one polling
            // the counter.
            Interlocked.Decrement(ref hilosDescargaActivos);
        }

        /// <summary>
        /// metodo que se encarga de la logica del procesado de las imagenes descargadas
        /// </summary>
        void descargaFotosTerminada(object sender, RunWorkerCompletedEventArgs e)
        {
            VisitUploadState res = null;
            try
            {
                // When DoWork threw or was cancelled, reading e.Result rethrows. The handler then
                // returns without disposing the worker or assigning another row.
                res = (VisitUploadState)e.Result;
            }
            catch (Exception)
            {
                return;
            }
            invokeFunction(res.Title, false, false);
            // Only results with photos or queries are queued; empty results are only reported by
            // title.
            if (res.Photos.Count != 0)
            {
                try
                {
                    VisitPayload proc = new VisitPayload();
                    proc.CasaId = res.CasaId;
                    proc.Photos = res.Photos;
                    proc.Queries = res.Queries;
                    lock (resultadosDescarga) resultadosDescarga.Enqueue(proc);
                }
                catch (Exception)
                {
                }
            }
            else if (res.Queries != string.Empty)
            {
                try
                {
                    VisitPayload proc = new VisitPayload();
                    proc.CasaId = res.CasaId;
                    proc.Queries = res.Queries;
                    lock (resultadosDescarga) resultadosDescarga.Enqueue(proc);
                }
                catch (Exception)
                {
                }
            }

            if (e.Error != null)
                res.Messages.Add(e.Error.Message + " (InnerException)" + (e.Error.InnerException != null ? e.Error.InnerException.Message : string.Empty));

            // On a stop request every worker is asked to cancel, and this worker is disposed,
            // which lowers hilosDescargaActivos.
            if (StopMultimediaDownload)
            {
                invokeFunction("Cancelando Hilos", false, false);
                foreach (BackgroundWorker backth in backGroundsTh)
                {
                    if (!backth.CancellationPending)
                        try
                        {
                            backth.CancelAsync();
                        }
                        catch
                        {
                        }
                }

                // "Hilos cancelados" is reported only when there is exactly one worker.
                if (backGroundsTh.Count == 1)
                    invokeFunction("Hilos cancelados", false, false);
                res.Job.Worker.CancelAsync();
                res.Job.Worker.Dispose();
            }
            else if (filasImagenesTemp.Count == 0)
            {
                res.Job.Worker.CancelAsync();
                res.Job.Worker.Dispose();
            }
            else
            {
                // Otherwise the same worker and its WebClient take the next row.
                DownloadJob temp = res.Job;
                res = null;
                temp.Row = filasImagenesTemp.Dequeue();
                temp.Worker.RunWorkerAsync(temp);
            }
        }

        void descargarFotos(object sender, DoWorkEventArgs e)
        {
            DownloadJob dwExt = (DownloadJob)e.Argument;
            VisitUploadState fullresult = new VisitUploadState();
            fullresult.Job = dwExt;
            // Set first, so the completion handler gets a state object with its Job even after an
            // early return.
            e.Result = fullresult;

            if (StopMultimediaDownload)
                return;

            long idCasa = (long)dwExt.Row.ItemArray[0];
            fullresult.CasaId = idCasa;
            // Photos are separated by commas. A name containing ':' marks the cover, and only the
            // text before the ':' is used as the file name.
            string[] nombresSql = ((string)dwExt.Row.ItemArray[1]).Split(new char[] { ',' });
            List<string> fotosPorFalta = new List<string>(nombresSql);
            bool portada = false;
            int errores500 = 0;
            foreach (string nombreFoto in nombresSql)
            {
                if (StopMultimediaDownload)
                    break;
                errores500 = 0;
                int intentosYDeerror = 0, intentosYSidonexist = 0, indexResultImages = 0;
                byte[] downedData = null;
                string[] partesNombre = nombreFoto.Split(new char[] { ':' });
                portada = partesNombre.Length != 1;
                string uriToInvoke;

                // Tries each quality path in order. The loop ends on the first valid download or
                // once every path has been abandoned.
                while (indexResultImages != DownloadJob.ImagePaths.Length)
                {
                    uriToInvoke = DownloadJob.ImagesUrl + idCasa + "/" + DownloadJob.ImagePaths[indexResultImages] + partesNombre[0];
                    try
                    {
                        if (StopMultimediaDownload)
                            break;

                        downedData = dwExt.Downloader.DownloadData(uriToInvoke);

                        // Decoding the bytes both as an ImageBrush and as a System.Drawing image
                        // turns content that is not an image into an exception, which counts like
                        // a failed download.
                        Utils.fromBytesToImageBrush(downedData);
                        System.Drawing.Image.FromStream(new MemoryStream(downedData));
                        break;
                    }
                    catch (Exception excep)
                    {
                        string detalle = "Error arq n:" + dwExt.Message + "(" + uriToInvoke + StringResources.GetString(-114101280)
                            + (excep.InnerException == null ? string.Empty : excep.InnerException.ToString() + StringResources.GetString(-114101280)
                                + (excep.InnerException.InnerException == null ? string.Empty : excep.InnerException.InnerException.Message)
                                + StringResources.GetString(-114101280))
                            + excep.Message;
                        Utils.Logs.Add_Log(detalle);
                        fullresult.Messages.Add(detalle);

                        // A "FAILED" message retries the same path up to 5 times. A WebException
                        // moves to the next path at once and counts it as a 500 error when its
                        // message contains "500". Any other error retries 5 times.
                        if (excep.Message == "FAILED")
                        {
                            intentosYSidonexist++;
                            if (intentosYSidonexist == 5)
                            {
                                intentosYSidonexist = 0;
                                indexResultImages++;
                            }
                        }
                        else if (excep is WebException)
                        {
                            if (excep.Message.Contains("500"))
                            {
                                indexResultImages++;
                                errores500++;
                            }
                            else
                                indexResultImages++;
                            intentosYSidonexist = 0;
                        }
                        else
                        {
                            intentosYDeerror++;
                            if (intentosYDeerror == 5)
                            {
                                indexResultImages++;
                                intentosYDeerror = 0;
                                intentosYSidonexist = 0;
                            }
                        }
                    }
                }

                // When all four paths failed with 500, the name is recorded in falta_por_descargar
                // with today's date and quotes doubled, and no photo is kept.
                if (errores500 == DownloadJob.ImagePaths.Length)
                {
                    fullresult.Queries = fullresult.Queries + "INSERT INTO falta_por_descargar VALUES(" + idCasa + StringResources.GetString(-114105987)
                        + partesNombre[0].Replace("'", "''") + StringResources.GetString(-114105276)
                        + Utils.ConvertDateTimeToDateBD(DateTime.Today) + "'" + StringResources.GetString(-114106148);
                }
                else if (indexResultImages != DownloadJob.ImagePaths.Length)
                {
                    FotoDTO foto = new FotoDTO();
                    foto.id_casa = idCasa;
                    foto.foto_raw = downedData;
                    foto.nombre = partesNombre[0];
                    foto.portada = portada;
                    portada = false;
                    try
                    {
                        fullresult.Photos.Add(foto);
                        fotosPorFalta.Remove(nombreFoto);
                    }
                    catch (Exception ex)
                    {
                        fullresult.Messages.Add("Error arq n:" + dwExt.Message + StringResources.GetString(-114105237) + idCasa
                            + StringResources.GetString(-114101280) + ex.Message);
                    }
                }
            }

            // Only when at least one photo succeeded is a statement built that stores the
            // remaining names, joined with a resource separator and with quotes doubled, for this
            // casa.
            if (fotosPorFalta.Count != nombresSql.Length)
            {
                string restantes = string.Empty;
                if (fotosPorFalta.Count != 0)
                {
                    restantes = fotosPorFalta[0];
                    for (int i = 1; i < fotosPorFalta.Count; i++)
                        restantes = restantes + StringResources.GetString(-114106226) + fotosPorFalta[i];
                }
                try
                {
                    fullresult.Queries = fullresult.Queries + StringResources.GetString(-114103421) + restantes.Replace("'", "''")
                        + StringResources.GetString(-114103376) + idCasa + ";";
                }
                catch (Exception ex)
                {
                    fullresult.Messages.Add("Error arq n:" + dwExt.Message + StringResources.GetString(-114103358) + idCasa
                        + StringResources.GetString(-114101280) + ex.Message);
                }
            }
            // The title shows downloaded names out of the total. For example, 5 names with 3
            // remaining shows 2 of 5.
            fullresult.Title = StringResources.GetString(-114103297) + dwExt.Message + "(" + (nombresSql.Length - fotosPorFalta.Count).ToString()
                + StringResources.GetString(-114103531) + nombresSql.Length + StringResources.GetString(-114103520) + idCasa;
        }

        #endregion

        #region varibles para el procesado de visitas virtuales

        /// <summary>
        /// Descarga las visitas virtuales pendientes y las guarda en la base de datos
        /// </summary>
        internal void DownloadVirtualVisits()
        {
            // Each row holds the casa id in column 0 and the visit name in column 1. Rows are
            // downloaded one at a time on the calling thread.
            DataRowCollection results = Master_Manager.DataBase.LoadData(StringResources.GetString(-114103480)).Rows;

            if (results.Count == 0)
            {
                invokeFunction("No hay visitas virtuales q procesar");
                return;
            }

            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = userAgent;
            string plantillaUri = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101935))
                + Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114102131));
            // These static ServiceEndpoint settings are cleared again after the loop.
            ServiceEndpoint.DefaultUrl = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114103554));
            ServiceEndpoint.DefaultApiKey = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114103807));
            ServiceEndpoint.DefaultBaseAddress = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114103788));
            tareasTotal = results.Count + 1;
            tareasRealizadas = 0;
            invokeFunction(StringResources.GetString(-114103770));

            foreach (DataRow fila in results)
            {
                if (StopMultimediaDownload)
                    break;

                long idCasa = (long)fila.ItemArray[0];
                string nombre = (string)fila.ItemArray[1];
                string uri = string.Empty;
                bool porServicio = false;
                // With no service URL configured, the visit is fetched from a URI template with
                // its two placeholders replaced by the casa id and the name. Otherwise a relative
                // path goes to ServiceEndpoint.Download.
                if (ServiceEndpoint.DefaultUrl == null || ServiceEndpoint.DefaultUrl == string.Empty)
                {
                    uri = plantillaUri.Replace(StringResources.GetString(-114103721), idCasa.ToString());
                    uri = uri.Replace(StringResources.GetString(-114103712), nombre);
                    porServicio = false;
                }
                else
                {
                    uri = StringResources.GetString(-114103687) + idCasa + StringResources.GetString(-114103933) + nombre;
                    porServicio = true;
                }

                int intentos = NUMERO_INTENTOS;
                byte[] datos = null;
                while (intentos != 0)
                {
                    try
                    {
                        datos = porServicio ? ServiceEndpoint.Download(uri) : client.DownloadData(uri);
                        // An empty download counts as a failed try.
                        if (datos == null || datos.Length == 0)
                            throw new Exception(StringResources.GetString(-114103906));
                        break;
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114103894) + uri + StringResources.GetString(-114100091) + ex.Message);
                        intentos--;
                    }
                }

                // A nonzero count means a try succeeded; for example, with 3 tries a success on
                // the second leaves 2.
                if (intentos != 0)
                {
                    VisitaVirtualDTO visita = new VisitaVirtualDTO();
                    visita.id_casa = idCasa;
                    visita.visita = datos;
                    visita.nombre = nombre;
                    // Only the id is filled in, since it is all SetData receives about the casa
                    // here.
                    CasaDTO casa = new CasaDTO();
                    casa.id = idCasa;
                    try
                    {
                        Master_Manager.VisitaVirtualManager.SetData(visita, casa);
                    }
                    catch (Exception ex)
                    {
                        Utils.Logs.Add_Log(StringResources.GetString(-114103866) + idCasa + StringResources.GetString(-114100091) + ex.Message);
                    }
                }
                // Counted for every row, whether or not its visit was saved.
                invokeFunction(StringResources.GetString(-114104055) + idCasa, false, true);
            }

            // Clears all three static endpoint settings so that they do not carry over to later
            // callers.
            ServiceEndpoint.DefaultApiKey = ServiceEndpoint.DefaultUrl = ServiceEndpoint.DefaultBaseAddress = string.Empty;
            if (StopMultimediaDownload)
                invokeFunction("Hilos cancelados", false, true);
            invokeFunction("Imagenes AR procesadas", false, true);
        }

        /// <summary>
        /// Procesa en hilos las visitas virtuales pendientes y las guarda en la base de datos
        /// </summary>
        internal void UploadVirtualVisits()
        {
            // Rows are queued in query order and processed by two descargarVisita workers.
            // Completed visits are saved on this thread.
            DataRowCollection results = Master_Manager.DataBase.LoadData(StringResources.GetString(-114103960)).Rows;

            if (results.Count == 0)
            {
                invokeFunction("No hay visitas virtuales q procesar");
                return;
            }

            resultadosDescarga = new Queue<VisitPayload>();
            filasImagenesTemp = new Queue<DataRow>(results.Count);
            foreach (DataRow fila in results)
                filasImagenesTemp.Enqueue(fila);
            results = null;

            tareasTotal = filasImagenesTemp.Count + 1;
            tareasRealizadas = 0;
            invokeFunction(StringResources.GetString(-114103770));

            DownloadJob.BaseUrl = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114101935))
                + Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114102131));
            // Clears the static image paths set by DownloadPhotos. Visit jobs do not use them.
            DownloadJob.ImagePaths = null;

            backGroundsTh.Clear();
            ServiceEndpoint.DefaultUrl = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114103554));
            ServiceEndpoint.DefaultApiKey = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114103807));
            ServiceEndpoint.DefaultBaseAddress = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114103788));

            int index = 0;
            while (index < 2 && filasImagenesTemp.Count != 0)
            {
                BackgroundWorker HilosDescargas = new BackgroundWorker();
                HilosDescargas.WorkerSupportsCancellation = true;
                HilosDescargas.WorkerReportsProgress = true;
                HilosDescargas.DoWork += descargarVisita;
                HilosDescargas.RunWorkerCompleted += descargaVisitaTerminada;
                HilosDescargas.Disposed += hiloTerminado;
                backGroundsTh.Add(HilosDescargas);
                DownloadJob data = new DownloadJob();
                data.Row = filasImagenesTemp.Dequeue();
                data.Worker = HilosDescargas;
                data.Message = index.ToString();
                HilosDescargas.RunWorkerAsync(data);
                index++;
            }
            hilosDescargaActivos = backGroundsTh.Count;
            // Same polling scheme as DownloadPhotos. A result is queued only when its Visit is
            // set, so procesado.Visit is never null here.
            while (hilosDescargaActivos != 0 || resultadosDescarga.Count != 0)
            {
                if (resultadosDescarga.Count == 0)
                    continue;

                VisitPayload procesado;
                lock (resultadosDescarga) procesado = resultadosDescarga.Dequeue();
                invokeFunction(StringResources.GetString(-114104097) + procesado.Visit.id_casa);
                VisitaVirtualDTO visita = procesado.Visit;
                // Each save is retried until it succeeds or a visit with the same name already
                // exists for the casa.
                while (true)
                {
                    try
                    {
                        CasaDTO casa = new CasaDTO();
                        casa.id = visita.id_casa;
                        Master_Manager.VisitaVirtualManager.SetData(visita, casa);
                        break;
                    }
                    catch (Exception ex)
                    {
                        invokeFunction(StringResources.GetString(-114104320) + procesado.Visit.id_casa);
                        Utils.Logs.Add_Log(StringResources.GetString(-114104265) + visita.nombre + StringResources.GetString(-114104737)
                            + visita.id_casa + StringResources.GetString(-114100091) + ex.Message);
                        if (Master_Manager.VisitaVirtualManager.ExistsWithNameForCasa(visita.nombre, visita.id_casa))
                            break;
                    }
                }
                invokeFunction(StringResources.GetString(-114104097) + procesado.Visit.id_casa + StringResources.GetString(-114104732));
            }

            // Only the URL and the API key are cleared. DefaultBaseAddress keeps its value.
            ServiceEndpoint.DefaultUrl = string.Empty;
            ServiceEndpoint.DefaultApiKey = string.Empty;
            invokeFunction("Imagenes AR procesadas", false, true);
        }

        void descargaVisitaTerminada(object sender, RunWorkerCompletedEventArgs e)
        {
            VisitUploadState res = null;
            try
            {
                // As in descargaFotosTerminada, a faulted or cancelled worker makes e.Result
                // throw, and the handler returns early.
                res = (VisitUploadState)e.Result;
            }
            catch (Exception)
            {
                return;
            }
            invokeFunction(res.Title, false, false);
            // Only successful downloads carry a Visit, so failed rows are reported by title and
            // not queued.
            if (res.Visit != null)
            {
                try
                {
                    VisitPayload proc = new VisitPayload();
                    proc.Visit = res.Visit;
                    proc.Queries = res.Queries;
                    lock (resultadosDescarga) resultadosDescarga.Enqueue(proc);
                }
                catch (Exception)
                {
                }
            }

            if (e.Error != null)
                res.Messages.Add(e.Error.Message + " (InnerException)" + (e.Error.InnerException != null ? e.Error.InnerException.Message : string.Empty));

            // Stop, dispose or reuse rules are the same as in descargaFotosTerminada.
            if (StopMultimediaDownload)
            {
                invokeFunction("Cancelando Hilos", false, false);
                foreach (BackgroundWorker backth in backGroundsTh)
                {
                    if (!backth.CancellationPending)
                        try
                        {
                            backth.CancelAsync();
                        }
                        catch
                        {
                        }
                }

                if (backGroundsTh.Count == 1)
                    invokeFunction("Hilos cancelados", false, false);
                res.Job.Worker.CancelAsync();
                res.Job.Worker.Dispose();
            }
            else if (filasImagenesTemp.Count == 0)
            {
                res.Job.Worker.CancelAsync();
                res.Job.Worker.Dispose();
            }
            else
            {
                DownloadJob temp = res.Job;
                res = null;
                temp.Row = filasImagenesTemp.Dequeue();
                temp.Worker.RunWorkerAsync(temp);
            }
        }

        void descargarVisita(object sender, DoWorkEventArgs e)
        {
            // Each worker thread sets TLS 1.2 for the process before it downloads anything.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            DownloadJob dwExt = (DownloadJob)e.Argument;
            VisitUploadState fullresult = new VisitUploadState();
            fullresult.Job = dwExt;
            e.Result = fullresult;

            if (StopMultimediaDownload)
                return;

            long idCasa = (long)dwExt.Row.ItemArray[0];
            string nombre = (string)dwExt.Row.ItemArray[1];
            if (StopMultimediaDownload)
                return;

            int intentosVacios = 0, intentosYSidonexist = 0, elegido = 0;
            byte[] descargado = null;
            string uriSend = string.Empty;
            // elegido counts exhausted steps, and three ends the loop. The URI is identical in
            // every step, so the steps only set how long retrying continues.
            while (elegido != 3)
            {
                uriSend = StringResources.GetString(-114103687) + idCasa + StringResources.GetString(-114103933) + nombre;
                try
                {
                    if (StopMultimediaDownload)
                        return;

                    descargado = ServiceEndpoint.Download(uriSend);
                    if (descargado == null || descargado.Length == 0)
                        throw new Exception(StringResources.GetString(-114103906));
                    break;
                }
                catch (Exception excep)
                {
                    fullresult.Messages.Add("Error arq n:" + dwExt.Message + "(" + uriSend + StringResources.GetString(-114101280)
                        + (excep.InnerException == null ? string.Empty : excep.InnerException.ToString() + StringResources.GetString(-114101280)
                            + (excep.InnerException.InnerException == null ? string.Empty : excep.InnerException.InnerException.Message)
                            + StringResources.GetString(-114101280))
                        + excep.Message);

                    // A "FAILED" message or an empty download uses a step after 5 tries. A
                    // WebException or any other error uses a step at once. Three WebExceptions
                    // therefore give up, while up to 15 empty downloads are allowed.
                    if (excep.Message == "FAILED")
                    {
                        intentosYSidonexist++;
                        if (intentosYSidonexist == 5)
                        {
                            intentosYSidonexist = 0;
                            elegido++;
                        }
                    }
                    else if (excep is WebException)
                    {
                        elegido++;
                        intentosYSidonexist = 0;
                    }
                    else if (excep.Message == StringResources.GetString(-114103906))
                    {
                        intentosVacios++;
                        if (intentosVacios == 5)
                        {
                            elegido++;
                            intentosVacios = 0;
                            intentosYSidonexist = 0;
                        }
                    }
                    else
                    {
                        elegido++;
                        intentosYSidonexist = 0;
                    }
                }
            }

            // Title and Visit are set only on success, so a failed row has no Visit and no Title.
            if (elegido != 3)
            {
                VisitaVirtualDTO visita = new VisitaVirtualDTO();
                visita.id_casa = idCasa;
                visita.visita = descargado;
                visita.nombre = nombre;
                fullresult.Visit = visita;
                fullresult.Title = StringResources.GetString(-114104217) + dwExt.Message + "(" + nombre + StringResources.GetString(-114103520) + idCasa;
            }
        }

        #endregion

        #region listas de nomencladores
        /// <summary>
        /// The local ids of each lookup table. They are refreshed by getListStoresUpToDate and
        /// replaced by the download lookup methods after a full fetch.
        /// </summary>
        List<long> idsProvincia = new List<long>();
        List<long> idsMunicipio = new List<long>();
        List<long> idsLocalidad = new List<long>();
        List<long> idsEstadoCasa = new List<long>();
        List<long> idsTipoCasa = new List<long>();
        List<long> idsExtras = new List<long>();
        List<long> idsServicios = new List<long>();
        List<long> idsTipoConstruccion = new List<long>();
        List<long> idsTipoCocina = new List<long>();
        /// <summary>
        /// Becomes true after recibirNomencladores succeeds; from then on the lookup methods return
        /// ids without checking or fetching.
        /// </summary>
        bool nomencladoresCompletos = false;
        #endregion

        JsonValue getJsonFrom(string uri)
        {
            // Each attempt is a download, then ASCII decoding, then Utils.DecodeText, then
            // re-encoding and JSON parsing. A null download, empty text or a parse error each uses
            // one attempt. With 3 attempts, three failures return null instead of throwing.
            int intentos = NUMERO_INTENTOS;
            while (intentos != 0)
            {
                byte[] datos = downloadFiles(uri);
                if (datos == null)
                {
                    intentos--;
                    continue;
                }
                try
                {
                    string texto = new StreamReader(new MemoryStream(datos), Encoding.ASCII).ReadToEnd();
                    if (texto == null || texto == string.Empty)
                    {
                        intentos--;
                        continue;
                    }
                    texto = Utils.DecodeText(texto);
                    Encoding encoding = new ASCIIEncoding();
                    return JsonValue.Load(new MemoryStream(encoding.GetBytes(texto)));
                }
                catch (Exception)
                {
                    intentos--;
                }
            }
            return null;
        }

        byte[] downloadFiles(string uri)
        {
            // A new WebClient is made for each call. Every exception turns into null, so callers
            // cannot tell a network error from a server error.
            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = userAgent;
            try
            {
                return client.DownloadData(uri);
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Descarga imagenes desde la web
        /// </summary>
        /// <param name="urls">Direcciones de las imagenes</param>
        /// <returns>Las imagenes que se pudieron descargar</returns>
        public ImageBrush[] DownloadImagesFromWeb(string[] urls)
        {
            // One client is used for all URLs. Failed URLs are skipped, so the result can be
            // shorter than urls and its positions do not match the input.
            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = userAgent;
            List<ImageBrush> imagenes = new List<ImageBrush>();
            foreach (string url in urls)
            {
                try
                {
                    byte[] datos = client.DownloadData(url);
                    ImageBrush imagen = Utils.fromBytesToImageBrush(datos);
                    imagenes.Add(imagen);
                }
                catch (Exception)
                {
                }
            }
            return imagenes.ToArray();
        }

        /// <summary>
        /// Descarga ficheros de imagen desde la web, reintentando cada uno
        /// </summary>
        /// <param name="urls">Direcciones de los ficheros</param>
        /// <returns>Los ficheros que se pudieron descargar</returns>
        public byte[][] DownloadFilesFromWeb(string[] urls)
        {
            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = userAgent;
            List<byte[]> ficheros = new List<byte[]>();
            foreach (string url in urls)
            {
                int intentos = NUMERO_INTENTOS;
                // Each URL gets NUMERO_INTENTOS tries. Bytes that do not decode as an image use up
                // a try, and the array holds only the successes, in input order.
                while (intentos != 0)
                {
                    try
                    {
                        byte[] datos = client.DownloadData(url);
                        Utils.fromBytesToImageBrush(datos);
                        ficheros.Add(datos);
                        break;
                    }
                    catch
                    {
                        intentos--;
                    }
                }
            }
            return ficheros.ToArray();
        }

        /// <summary>
        /// Actualizacion desde base de datos, no disponible
        /// </summary>
        public bool UpdateByBD()
        {
            return false;
        }

        /// <summary>
        /// Verifica si hay conexion a Internet
        /// </summary>
        public static bool CheckIfInternetConnection()
        {
            // Each round tries two ping targets and then two HTTP targets and stops at the first
            // success. With 3 retries that is at most 12 probes.
            for (int intentos = NUMERO_INTENTOS; intentos != 0; intentos--)
            {
                if (AreYouConnectedByICMP(StringResources.GetString(-114109886))
                    || AreYouConnectedByICMP(StringResources.GetString(-114109872))
                    || AreYouConnectedByHTTPRequest(StringResources.GetString(-114109842))
                    || AreYouConnectedByHTTPRequest(StringResources.GetString(-114110068)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Verifica si hay conexion con el servidor
        /// </summary>
        public static bool CheckIfDorleVanConnection()
        {
            // Only the one HTTP target is probed, up to NUMERO_INTENTOS times.
            for (int intentos = NUMERO_INTENTOS; intentos != 0; intentos--)
            {
                if (AreYouConnectedByHTTPRequest(StringResources.GetString(-114110040)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Verifica la conexion haciendo ping
        /// </summary>
        public static bool AreYouConnectedByICMP(string ip)
        {
            bool conectado = false;
            Ping ping = new Ping();
            try
            {
                // Uses Ping's default timeout. Any exception counts as not connected.
                PingReply reply = ping.Send(ip);
                conectado = reply.Status == IPStatus.Success;
            }
            catch (Exception)
            {
            }
            return conectado;
        }

        /// <summary>
        /// Verifica la conexion haciendo una peticion HTTP
        /// </summary>
        public static bool AreYouConnectedByHTTPRequest(string uri)
        {
            // WebRequest.Create runs outside the try, so a malformed URI throws to the caller
            // instead of returning false.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Accept = StringResources.GetString(-114109970);
            request.Headers.Add(StringResources.GetString(-114110172), StringResources.GetString(-114110134));
            request.Headers.Add(StringResources.GetString(-114110113), StringResources.GetString(-114110107));
            request.Method = StringResources.GetString(-114110328);
            request.KeepAlive = true;
            try
            {
                // HttpWebResponse throws WebException for 4xx and 5xx statuses, which end up as
                // false. Only 200 OK counts as connected.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        JsonObject crearJsonPropiedad(DownUpLoadDTO propiedad)
        {
            List<KeyValuePair<string, JsonValue>> campos = new List<KeyValuePair<string, JsonValue>>();
            campos.Add(new KeyValuePair<string, JsonValue>("nombre", new JsonPrimitive(propiedad.casa.nombre)));
            campos.Add(new KeyValuePair<string, JsonValue>("superficie", new JsonPrimitive(propiedad.casa.superficie)));
            campos.Add(new KeyValuePair<string, JsonValue>("dormitorios", new JsonPrimitive(propiedad.casa.dormitorios)));
            campos.Add(new KeyValuePair<string, JsonValue>("banos", new JsonPrimitive(propiedad.casa.bannos)));
            campos.Add(new KeyValuePair<string, JsonValue>("direccion", new JsonPrimitive(propiedad.casa.direccion)));
            campos.Add(new KeyValuePair<string, JsonValue>("plantas", new JsonPrimitive(propiedad.casa.plantas)));
            campos.Add(new KeyValuePair<string, JsonValue>("piso", new JsonPrimitive(propiedad.casa.piso)));
            campos.Add(new KeyValuePair<string, JsonValue>("id_tipo_casa", new JsonPrimitive(propiedad.casa.id_tipo_casa)));
            campos.Add(new KeyValuePair<string, JsonValue>("id_tipo_construccion", new JsonPrimitive(propiedad.casa.id_tipo_construccion)));
            campos.Add(new KeyValuePair<string, JsonValue>("id_estado_casa", new JsonPrimitive(propiedad.casa.id_estado_casa)));
            campos.Add(new KeyValuePair<string, JsonValue>("id_tipo_cocina", new JsonPrimitive(propiedad.casa.id_tipo_cocina)));
            campos.Add(new KeyValuePair<string, JsonValue>("id_provincia", new JsonPrimitive(propiedad.casa.id_provincia)));
            campos.Add(new KeyValuePair<string, JsonValue>("id_municipio", new JsonPrimitive(propiedad.casa.id_municipio)));
            campos.Add(new KeyValuePair<string, JsonValue>("id_localidad", new JsonPrimitive(propiedad.casa.id_localidad)));
            // A NaN coordinate becomes JSON null. Otherwise double.ToString() uses the current
            // culture, so the decimal separator depends on the machine settings.
            campos.Add(new KeyValuePair<string, JsonValue>("longitude", double.IsNaN(propiedad.casa.longituded) ? null : propiedad.casa.longituded.ToString()));
            campos.Add(new KeyValuePair<string, JsonValue>("latitude", double.IsNaN(propiedad.casa.latituded) ? null : propiedad.casa.latituded.ToString()));

            JsonPrimitive[] valores = new JsonPrimitive[propiedad.casa.id_extras.Length];
            // The extras array is added only when there is at least one extra.
            if (valores.Length != 0)
            {
                for (int i = 0; i < valores.Length; i++)
                    valores[i] = new JsonPrimitive(propiedad.casa.id_extras[i]);
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114110333), new JsonArray(valores)));
            }

            campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114102329), new JsonPrimitive(propiedad.contacto.nombre)));
            campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114110320), new JsonPrimitive(propiedad.contacto.direccion)));
            campos.Add(new KeyValuePair<string, JsonValue>("telefonos", new JsonPrimitive(propiedad.contacto.telefonos)));
            campos.Add(new KeyValuePair<string, JsonValue>("correos", new JsonPrimitive(propiedad.contacto.correos)));
            campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114110291), new JsonPrimitive(propiedad.contacto.web)));
            campos.Add(new KeyValuePair<string, JsonValue>("horario", new JsonPrimitive(propiedad.contacto.horario)));
            campos.Add(new KeyValuePair<string, JsonValue>("dias", new JsonPrimitive(propiedad.contacto.dias)));
            campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114110297), new JsonPrimitive(propiedad.contacto.slogan)));
            // The contact photo is read from disk and embedded as Base64. A missing file throws to
            // the caller.
            if (!string.IsNullOrEmpty(propiedad.contacto_photo_path))
            {
                byte[] foto = File.ReadAllBytes(propiedad.contacto_photo_path);
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114110284), new JsonPrimitive(Convert.ToBase64String(foto))));
            }

            // Exactly one offer kind is written, checked in the order venta (1), permuta (2),
            // renta (3). Without any of them an exception is thrown.
            if (propiedad.venta != null)
            {
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114110272), new JsonPrimitive(1)));
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114098753), new JsonPrimitive(propiedad.venta.descripcion)));
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114098815), new JsonPrimitive(propiedad.venta.precio)));
            }
            else if (propiedad.permuta != null)
            {
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114110272), new JsonPrimitive(2)));
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114098753), new JsonPrimitive(propiedad.permuta.descripcion)));
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114110256), new JsonPrimitive(propiedad.permuta.condicion)));
            }
            else if (propiedad.renta != null)
            {
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114110272), new JsonPrimitive(3)));
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114098753), new JsonPrimitive(propiedad.renta.descripcion)));
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114098815), new JsonPrimitive(propiedad.renta.precio)));
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114098597), new JsonPrimitive(propiedad.renta.periodo)));
                valores = new JsonPrimitive[propiedad.renta.id_servicios.Length];
                for (int i = 0; i < valores.Length; i++)
                    valores[i] = new JsonPrimitive(propiedad.renta.id_servicios[i]);
                campos.Add(new KeyValuePair<string, JsonValue>(StringResources.GetString(-114099098), new JsonArray(valores)));
            }
            else
                throw new Exception(StringResources.GetString(-114110227));

            return new JsonObject(campos.ToArray());
        }

        /// <summary>
        /// Envio de la propiedad por correo, no disponible
        /// </summary>
        public void SendPropiedadByMail()
        {
        }

        /// <summary>
        /// Envia la propiedad por correo a traves del servidor SMTP configurado
        /// </summary>
        public void sendPropiedadByInternetMailClient(DownUpLoadDTO d)
        {
            // Upload progress events always carry 0 of 0 tasks, so only the text changes between
            // steps.
            if (UploadProgress != null)
                UploadProgress(this, new TaskProgressEventHandle(0, 0, StringResources.GetString(-114110453), false, false));

            JsonObject json = null;
            if (UploadProgress != null)
                UploadProgress(this, new TaskProgressEventHandle(0, 0, StringResources.GetString(-114110441), false, false));
            try
            {
                json = crearJsonPropiedad(d);
            }
            catch (Exception ex)
            {
                if (UploadProgress != null)
                    UploadProgress(this, new TaskProgressEventHandle(0, 0, StringResources.GetString(-114110404) + ex.Message, false, false));
                return;
            }
            if (UploadProgress != null)
                UploadProgress(this, new TaskProgressEventHandle(0, 0, StringResources.GetString(-114110395), false, false));

            MailMessage mensaje = new MailMessage();
            // The host, sender, recipient, subject, port, credentials and SSL flag all come from
            // configuration. A non-numeric port or a non-boolean SSL value throws before anything
            // is sent.
            SmtpClient smtp = new SmtpClient(Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114110358)));
            smtp.SendCompleted += envioCorreoCompletado;
            mensaje.From = new MailAddress(Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114110351)));
            mensaje.To.Add(Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114108543)));
            mensaje.Subject = Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114108513));
            // The mail body is the property's JSON text, and each path in images_path is attached
            // as a file.
            mensaje.Body = json.ToString();
            if (d.images_path != null && d.images_path.Length != 0)
            {
                foreach (string imagen in d.images_path)
                {
                    Attachment adjunto = new Attachment(imagen);
                    mensaje.Attachments.Add(adjunto);
                }
            }
            smtp.Port = int.Parse(Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114108510)));
            smtp.Credentials = new NetworkCredential(Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114108494)),
                Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114108463)));
            smtp.EnableSsl = bool.Parse(Master_Manager.ConfiguracionManager.get_(StringResources.GetString(-114108432)));

            if (UploadProgress != null)
                UploadProgress(this, new TaskProgressEventHandle(0, 0, StringResources.GetString(-114108657), false, false));
            try
            {
                // SendAsync returns at once. The real outcome arrives in envioCorreoCompletado, so
                // the last progress message only means the send was started.
                smtp.SendAsync(mensaje, null);
            }
            catch (Exception ex)
            {
                if (UploadProgress != null)
                    UploadProgress(this, new TaskProgressEventHandle(0, 0, StringResources.GetString(-114108651) + ex.Message, false, false));
                return;
            }
            if (UploadProgress != null)
                UploadProgress(this, new TaskProgressEventHandle(0, 0, StringResources.GetString(-114108620), false, false));
        }

        void envioCorreoCompletado(object sender, AsyncCompletedEventArgs e)
        {
            // e.Error is null on success, and adding null to a string adds nothing, so only the
            // resource text is shown.
            if (UploadProgress != null)
                UploadProgress(this, new TaskProgressEventHandle(0, 0, StringResources.GetString(-114108571) + e.Error, false, false));
            // Forwards the SmtpClient as the sender, together with the original completion
            // arguments.
            if (SendCompleted != null)
                SendCompleted(sender, e);
        }

        /// <summary>
        /// Prepara la propiedad para enviarla con el cliente de correo local
        /// </summary>
        public void sendByOutlookMailClient(DownUpLoadDTO d)
        {
            JsonObject json = null;
            if (UploadProgress != null)
                UploadProgress(this, new TaskProgressEventHandle(0, 0, StringResources.GetString(-114110441), false, false));
            try
            {
                // A failure while building the JSON is reported through UploadProgress and ends
                // the method.
                json = crearJsonPropiedad(d);
            }
            catch (Exception ex)
            {
                if (UploadProgress != null)
                    UploadProgress(this, new TaskProgressEventHandle(0, 0, StringResources.GetString(-114110404) + ex.Message, false, false));
                return;
            }
            if (UploadProgress != null)
                UploadProgress(this, new TaskProgressEventHandle(0, 0, StringResources.GetString(-114110395), false, false));
        }
    }
}
