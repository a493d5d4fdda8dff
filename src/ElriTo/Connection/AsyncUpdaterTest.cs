using System;
using System.Windows.Threading;
using SolraRix.Model;
using System.IO;


namespace ElriTo.Connection
{
    /// <summary>
    /// Test variant of AsyncUpdater; its Update only checks that the database file exists.
    /// </summary>
    public class AsyncUpdaterTest : System.Windows.Threading.DispatcherObject
    {
        ConnectionMonitor _serverConnection;

        /// <summary>
        /// Field initializers run at construction, so Master_Manager configuration must be loaded
        /// before an instance is created.
        /// </summary>
        string _UpdRepPath = SolraRix.Model.Managers.Master_Manager.ConfiguracionManager.get_("UPD.Path");
        string _Token = SolraRix.Model.Managers.Master_Manager.ConfiguracionManager.get_("UPD.Token");        

        bool _automaticUpdate = false;
        bool _inicialized = false;
        bool _updating = false;
        string _mainDBpath = string.Empty;
        string _cacheDirectory = string.Empty;

        /// <summary>
        /// Updates de clausulas la primera vez verifica los que faltan y luego actualiza por rango de fechas
        /// </summary>
        public AsyncUpdaterTest()
        {
            AutomaticUpdate = false;
            _inicialize(false);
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
        /// Se acciona el evento cuando se inicializa
        /// </summary>
        public event EventHandler InicializedEvent;

        /// <summary>
        /// kind of inicilization enviroment that allows to test update
        /// </summary>
        /// <param name="mainDBpath"></param>
        /// <param name="cacheDirectory"></param>
        public void Inicilize(string mainDBpath, string cacheDirectory)
        {
            // Initialization happens once per instance; nothing in this class sets Inicialized
            // back to false.
            if (Inicialized)
                throw new InvalidOperationException("Can not inicilize while the aplication is openned");

            _mainDBpath = mainDBpath;
            _cacheDirectory = cacheDirectory;

            // Subscribe before Start so the first status change is delivered.
            _serverConnection = new ConnectionMonitor();
            _serverConnection.AddStatusChanged(new EventHandler(_newConnection));
            _serverConnection.Start();

            _inicialize(true);

            //posible error, que el lado del asignador no este escuchando, tal vez .net lo soluciona
            if (this.InicializedEvent != null)
                this.InicializedEvent(this, new EventArgs());
        }

        /// <summary>
        /// Kind of inicilization test only
        /// </summary>
        public void Inicilize()
        {
            // The database path is used both as the database and as the cache directory.
            string path = SolraRix.Model.Managers.Master_Manager.DataBase.Path;
            Inicilize(path, path);
        }

        /// <summary>
        /// True si se actualizaran de forma autoomatica o false si se tendra que indicar cuando se desea actualizar
        /// </summary>
        public bool AutomaticUpdate
        {
            get { return _automaticUpdate; }
            set { _automaticUpdate = value; }
        }


        /// <summary>
        /// Trata de actualizar cuando existe una nueva conexion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _newConnection(object sender, EventArgs e)
        {
            ConnectionMonitor c = (ConnectionMonitor)sender;
            if (c.LastSucceeded())
            {
                if (!Updating && AutomaticUpdate)
                {
                    //el evento llega en el hilo del monitor: un fallo de Update no debe tumbarlo
                    try { Update(); }
                    catch (Exception ex) { SolraRix.Utils.Logs.Add_Log(ex.Message); }
                }
            }
        }

        void _setUpdating()
        {
            _setUpdating(false);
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
        /// resetea el update
        /// </summary>
        void _resetUpdating() 
        {
            if (!Updating)
                return;
            
            _setUpdating(false);
        }

        /// <summary>
        /// Actualiza usando el thread intermedio
        /// </summary>
        public void Update()
        {
            // Unlike AsyncUpdater, this Update throws instead of logging; _newConnection catches
            // and logs for the monitor path.
            if (!Inicialized)
                throw new InvalidOperationException("Not inicilized");

            if (Updating)
                throw new InvalidOperationException("Is already Updating");

            // Updating is cleared again in both branches, so it is false after every call,
            // including one that throws.
            _setUpdating(true);

            if (File.Exists(_mainDBpath))
            {
                _resetUpdating();
            }
            else
            {
                // The exception is built first and the flag reset before throwing. A missing file
                // gives an ArgumentException with Updating already false.
                ArgumentException ex = new ArgumentException("The file '" + _mainDBpath + "' does not extis");
                _resetUpdating();
                throw ex;
            }
        }


    }
}
