using System;
using System.Data.SQLite;
using System.IO;
using System.Security.Cryptography;
using System.ComponentModel;
using SolraRix.Model;
using System.Windows.Threading;

namespace ElriTo.Connection
{
    public partial class AsyncUpdater : System.Windows.Threading.DispatcherObject
    {
        string _UpdRepPath = string.Empty;
        ConnectionMonitor _serverConnection;
        BackgroundWorker _updDownloader;
        bool _automaticUpdate = false;
        bool _inicialized = false;
        /// <summary>
        /// This stays true until the first Update calls _finishInicialize; after that,
        /// _finishInicialize throws. The connection monitor is therefore started only once.
        /// </summary>
        bool _pendingInicialize = true;
        bool _updating = false;

        /// <summary>
        /// Updates de clausulas la primera vez verifica los que faltan y luego actualiza por rango de fechas
        /// </summary>
        public AsyncUpdater()
        {
            AutomaticUpdate = false;

            // The constructor starts nothing; configuration reading and the connection monitor
            // begin with the first Update.
            _inicialize(false);
        }

        /// <summary>
        /// True si se actualizaran de forma autoomatica o false si se tendra que indicar cuando se desea actualizar
        /// </summary>
        public bool AutomaticUpdate
        {
            get { return _automaticUpdate; }
            set 
            {
                _automaticUpdate = value;
            }
        }

        /// <summary>
        /// True si se Inicilizo el objeto
        /// </summary>
        public bool Inicialized
        {
            get { return _inicialized; }
        }

        void _inicialize(bool v)
        {
            _inicialized = v;
        }

        /// <summary>
        /// True si se esta actualizando
        /// </summary>
        public bool Updating
        {
            get { return _updating; }
        }

        void _setUpdating(bool v)
        {
            _updating = v;
        }

        /// <summary>
        /// Se acciona el evento cuando se inicializa
        /// </summary>
        public event EventHandler InicializedEvent;

        /// <summary>
        /// Finaliza la inicilizacion del objeto
        /// </summary>
        void _finishInicialize() 
        {
            if (_pendingInicialize == false)
                throw new Exception("Can not inicilize while the aplication is openned");

            //Resource
            _UpdRepPath = SolraRix.Model.Managers.Master_Manager.ConfiguracionManager.get_("UPD.Path");

            //Conn
            _serverConnection = new ConnectionMonitor();
            // The handler is attached before Start, so the first status change is not missed.
            _serverConnection.AddStatusChanged(new EventHandler(_newConnection));
            _serverConnection.Start();

            // This is cleared before InicializedEvent is raised, so a handler that calls Update
            // does not initialize again.
            _pendingInicialize = false;

            _inicialize(true);

            //posible error, que el lado del asignador no este escuchando, tal vez .net lo soluciona
            if (this.InicializedEvent != null)
                this.InicializedEvent(this, new EventArgs());
        }

        /// <summary>
        /// ServicePointManager.SecurityProtocol is process-wide, so this affects every connection
        /// in the process, not only the updater.
        /// </summary>
        void _forceTls12()
        { 
            //fuerza TLS 1.2 para las conexiones
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
        }
        void _newConnection(object sender, EventArgs e) 
        {
            // An automatic update starts only when it is enabled, none is running, and the
            // monitor's last check succeeded.
            if (AutomaticUpdate && !Updating && ((ConnectionMonitor)sender).LastSucceeded())
                Update();
        }

        /// <summary>
        /// Actualiza usando el thread intermedio
        /// </summary>
        public void Update()
        {
            // Errors during initialization or start are logged, not thrown to the caller.
            try
            {
                if (_pendingInicialize)
                    this._finishInicialize();

                //Make a downloader

                _forceTls12();

                // Only _newConnection checks Updating; each direct call creates and starts a new
                // worker.
                _updDownloader = new BackgroundWorker();
                
                _updDownloader.WorkerSupportsCancellation = true;
                
                _updDownloader.WorkerReportsProgress = true;

                _updDownloader.DoWork += this._download;

                _updDownloader.RunWorkerCompleted += this._finishedDownload;

                _updDownloader.Disposed += this._disposed;

                _setUpdating(true);

                _updDownloader.RunWorkerAsync();
            }
            catch (Exception ex) 
            {
                _pushInfo("Error en la actualizacion en segundo plano: " + ex.Message);
            }
        }

        void _pushInfo(string a) 
        {
            SolraRix.Utils.Logs.Add_Log(a);
        }

        /// <summary>
        /// Descarga la informacion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _download(object sender, DoWorkEventArgs e)
        {
            // Exceptions thrown here are caught by BackgroundWorker and arrive in e.Error of
            // _finishedDownload.
            e.Result = new SolraRix.Connection.Updater().UpdateByInternet();
        }

        /// <summary>
        /// Termina la actualizacion y deja constancia en el log
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _finishedDownload(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is tested first because reading e.Result when e.Error is set throws.
            _pushInfo(e.Error != null ? "Error en la actualizacion en segundo plano: " + e.Error.Message : "Actualizacion en segundo plano terminada: " + e.Result);
            _setUpdating(false);
        }

        void _disposed(object sender, EventArgs e)
        {
            // Disposing the worker also clears Updating.
            _setUpdating(false);
        }
    }
}
