/*
 * Opens the program's main, configuration and favourites databases and keeps them, together with
 * one shared instance of each data manager, in static fields for the rest of the program.
 * InitializeDatabases opens the main database first, derives the other two file paths from its
 * folder and extension, and hooks a creation handler onto each DataBase before calling Inicialize.
 * It then runs two retention steps, ensures the version table exists and passes the stored
 * favourites through FavoritoManager. When the main database has to be created, a file from the
 * same folder is copied over it, and only if that copy throws is the full schema and its lookup
 * rows built as SQL text by _createTable, _insert and set_Query. The configuration database gets a
 * single key/value table, filled by one INSERT that insertString builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
	/// <summary>
	/// Every member is static, so the databases and managers act as process-wide single instances;
	/// the three DataBase properties return null until InitializeDatabases has run, so nothing may
	/// read them earlier.
	/// </summary>
	public class Master_Manager
	{
        /// <summary>
        /// Public constant held as a string, while the version table made in setTablasSistema
        /// stores its version as an INTEGER column, so the two are not of the same type.
        /// </summary>
        public const String VERSIONBD = "6.0";

        /// <summary>
        /// Main database; assigned only in InitializeDatabases and read through the DataBase
        /// property and by the schema helpers, since _createTable and _insert always target this
        /// field and not a passed-in database.
        /// </summary>
        static DataBase _dataBase = null;
        /// <summary>
        /// Favourites database; its file sits beside the main one and is named fav with the main
        /// file's extension.
        /// </summary>
        static DataBase _dataBaseFav = null;
        /// <summary>
        /// Configuration database; its file sits beside the main one and is named config with the
        /// main file's extension.
        /// </summary>
        static DataBase _dataBaseConfig = null;

        /// <summary>
        /// Read-only accessors with no setter, so these instances change only when
        /// InitializeDatabases runs again and builds new DataBase objects.
        /// </summary>
        public static DataBase DataBase { get { return _dataBase; } }
        public static DataBase DataBaseFav { get { return _dataBaseFav; } }

        public static DataBase DataBaseConfig { get { return _dataBaseConfig; } }

        /// <summary>
        /// Must run before any code reads the DataBase properties. path and pass go to the main
        /// database, and the same pass is reused for the config and favourites databases. The order
        /// matters: the config and favourites paths are computed from _dataBase.Path after its
        /// Inicialize call, so the main database must be initialised first, and the retention
        /// calls, the version table and the favourites step come only after all three are
        /// initialised.
        /// </summary>
        internal static void InitializeDatabases(string path, string pass)
        {
            _dataBase = new DataBase();
            // The handler is attached before Inicialize is called, so it is already in place if
            // Inicialize raises CreateNewDataBase; attaching it afterwards would miss an event
            // raised during that call.
            _dataBase.CreateNewDataBase += _createNewDataBase;
            // Receives the caller's path as given; the file location used for the sibling
            // databases is read back from _dataBase.Path below, not taken from this argument.
            _dataBase.Inicialize(path, pass);

            // Uses _dataBase.Path rather than the path argument, so the sibling files follow the
            // path the DataBase object reports. Example: a Path of C:\data\main.bd gives the
            // folder C:\data, and the next line makes C:\data\config.bd, keeping the main file's
            // extension.
            string pathConfig = Path.GetDirectoryName(_dataBase.Path);
            pathConfig = pathConfig + Path.DirectorySeparatorChar + "config" + Path.GetExtension(_dataBase.Path);
            _dataBaseConfig = new DataBase();
            // Same pattern as for the main database: the handler is subscribed first, so a new
            // config file gets its table and default rows during Inicialize.
            _dataBaseConfig.CreateNewDataBase += _createNewDataBaseConfig;
            _dataBaseConfig.Inicialize(pathConfig, pass);

            // Same derivation as the config path with the base name fav, so all three files live
            // in one folder and share one extension; for C:\data\main.bd this yields
            // C:\data\fav.bd.
            string pathFav = Path.GetDirectoryName(_dataBase.Path);
            pathFav = pathFav + Path.DirectorySeparatorChar + "fav" + Path.GetExtension(_dataBase.Path);
            _dataBaseFav = new DataBase();
            // Subscribed before Inicialize, like the other two, so a new favourites file receives
            // the favorito and balance tables.
            _dataBaseFav.CreateNewDataBase += _createNewDataBaseFav;
            _dataBaseFav.Inicialize(pathFav, pass);

            // Two separate calls on the shared RetentionManager, made only after all three
            // databases are initialised and before the version table and favourites steps.
            _retentionManager.LogScheduledReports();
            _retentionManager.ApplyRetentionWindow();

            // Runs on every start, for new and existing main databases alike; the IF NOT EXISTS
            // clause keeps it from failing when the table is already there.
            setTablasSistema();
            // Runs last, once the main, config and favourites databases have all been initialised.
            _completarDataBaseFav();
        }

        /// <summary>
        /// The only table created on every start rather than only when a file is new; rows get an
        /// AUTOINCREMENT id and a required integer version.
        /// </summary>
        private static void setTablasSistema()
        {
            _dataBase.set_Query(@"CREATE TABLE IF NOT EXISTS version (
                                  	id 			INTEGER	PRIMARY KEY AUTOINCREMENT,
                                  	version		INTEGER NOT NULL
                                  );");
        }

        /// <summary>
        /// Creation handler for the config database; sender and e are ignored and the static
        /// _dataBaseConfig field is used directly, which works because InitializeDatabases assigns
        /// that field before calling Inicialize.
        /// </summary>
        private static void _createNewDataBaseConfig(object sender, EventArgs e)
        {
            try
            {
                // sys_id is the primary key, so each setting name can occur once; a second row
                // with the same name would make the INSERT fail.
                _dataBaseConfig.set_Query(@"CREATE TABLE configuraciones (
                                    sys_id TEXT PRIMARY KEY,
                                    valor text
                                    )");

                // Keys become the sys_id column and values the valor column. Every value is
                // written already wrapped in single quotes because insertString quotes the key
                // itself but pastes the value in exactly as given. Dictionary.Add throws on a
                // repeated key, so a duplicated setting name fails here, before any SQL runs.
                Dictionary<string, string> data = new Dictionary<string, string>();

                // Example: this entry ends up in the statement as ('SYS_PERIODO','60'); every
                // valor is stored as text, numbers included, so readers have to parse it.
                data.Add("SYS_PERIODO", @"'60'");
                data.Add("SYS_DIA", @"'7'");
                // Yes/no switches are stored as the text values 'NO' and the like, not as integers
                // or booleans.
                data.Add("SYS_CALCULAR_FECHA_DIA", @"'NO'");
                data.Add("SYS_CALCULAR_FECHA_PERIODO", @"'NO'");
                data.Add("USE_TIEMPO_VERIFICACION_MODE_DEBUG", @"'NO'");

                // Account and host settings are kept as ordinary rows of the same table, with no
                // separate storage.
                data.Add("devloperkey", @"'YOUR_DEVELOPER_KEY'");
                data.Add("domain", @"'www.listings-host.example'");
                data.Add("username", @"'user@listings-host.example'");
                data.Add("password", @"'YOUR_PASSWORD'");

                // url_servidor holds an absolute base address, while the uri_* entries below hold
                // paths that begin with a slash.
                data.Add("url_servidor", "'http://www.listings-host.example'");
                data.Add("uri_listas", "'/listas/'");
                data.Add("uri_actualizacion", "'/actualizacion'");
                data.Add("uri_version_bd", "'/version_bd.txt'");
                data.Add("uri_publicidad", "'/publicidad'");
                // The braces are literal text in the stored value; nothing in this class replaces
                // {id_casa} or {nombre}.
                data.Add("uri_visitas_virtuales", "'/visitas/{id_casa}/{nombre}'");
                data.Add("uri_servicio", "'/servicio'");
                // carpeta_imagenes starts and ends with a slash, and the four quality folders
                // below end with one, so each reads as a folder segment.
                data.Add("carpeta_imagenes", "'/imagenes/'");
                data.Add("imagenes_ultra", "'ultra/'");
                data.Add("imagenes_alta", "'alta/'");
                data.Add("imagenes_media", "'media/'");
                data.Add("imagenes_baja", "'baja/'");
                // Stored like any other setting, as plain text in the valor column.
                data.Add("user_agent", "'Mozilla/5.0 (compatible; HabanaOasis)'");

                // smtp_puerto and smtp_ssl are stored as text like every other valor, so '587' and
                // 'true' have to be parsed by whatever reads them.
                data.Add("smtp_servidor", "'smtp.listings-host.example'");
                data.Add("smtp_puerto", "'587'");
                data.Add("smtp_ssl", "'true'");
                data.Add("correo_remitente", "'habanaoasis@listings-host.example'");
                data.Add("correo_destino", "'propiedades@listings-host.example'");
                data.Add("correo_asunto", "'Nueva propiedad desde Habana Oasis'");

                // Stored like the other rows; the backslash-escaped double quote is C# escaping
                // only and reaches SQL as a plain character inside the single-quoted literal.
                data.Add("Xkey", "'{0}1[2]3\"4:5,60718293a4b5c6d7e8f9gahbicjdkelfmgnhoipjqkrlsmtnuovpwqxryszt{u}v[w]x\"y:z,'");
                data.Add("dias_visibleset", "'7'");
                // The update address and token are config rows as well, alongside the
                // uri_actualizacion path above.
                data.Add("UPD.Path", "'http://www.listings-host.example/actualizacion'");
                data.Add("UPD.Token", "'YOUR_TOKEN'");

                // Last-used interface values share this table with the fixed settings; these are
                // only their starting values.
                data.Add("last_view_mode", "'lista'");
                data.Add("last_operation", "'venta'");
                data.Add("facebook", "'http://www.listings-host.example/facebook'");
                data.Add("tweeter", "'http://www.listings-host.example/twitter'");
                data.Add("dorlevan", "'http://www.listings-host.example/'");
                data.Add("youtube", "'http://www.listings-host.example/youtube'");
                data.Add("contact_mail", "'contacto@listings-host.example'");
                data.Add("contact_phone", "'+53 7 000 0000'");
                // Numeric limits are stored as quoted text, the same as every other value here.
                data.Add("max_properties_to_show", "'50'");
                data.Add("window_state", "'Maximized'");

                // All rows go into the database through the single statement that insertString
                // builds from the whole dictionary.
                insertString(_dataBaseConfig, "INSERT into configuraciones values", data);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Reads every stored favourite, calls Clear on the shared FavoritoManager, and only when
        /// something was read writes those rows back through Insert and then calls CleanTable.
        /// Clear runs before the emptiness check, so it happens even when nothing was loaded, while
        /// a null or empty result skips both Insert and CleanTable.
        /// </summary>
        private static void _completarDataBaseFav()
        {
            // Held in memory across the Clear call below, so the rows loaded here can be written
            // back after it.
            FavoritoDTO[] actuales = FavoritoManager.LoadAllFromFavoriteDatabase();
            _favoritoManager.Clear();
            // Guards against both null and a zero-length array; either case leaves the tables as
            // Clear left them.
            if (actuales != null && actuales.Length != 0)
            {
                FavoritoManager.Insert(actuales);
                _favoritoManager.CleanTable();
            }
        }

        /// <summary>
        /// Gives the favourites database the same favorito and balance definitions that
        /// _createDataBase uses for the main database, so both files share that layout.
        /// </summary>
        private static void _createNewDataBaseFav(object sender, EventArgs e)
        {
            _dataBaseFav.set_Query(_tablaFavorito);
            _dataBaseFav.set_Query(_tablaBalance);
        }

        /// <summary>
        /// Tabla de favoritos, igual en la BD principal y en la de favoritos
        /// </summary>
        const string _tablaFavorito = @"CREATE TABLE favorito(
                                        id_casa       INTEGER PRIMARY KEY,
                                        venta         INTEGER NOT NULL DEFAULT 0,
                                        renta         INTEGER NOT NULL DEFAULT 0,
                                        permuta       INTEGER NOT NULL DEFAULT 0
                                    )";

        /// <summary>
        /// Balance mensual de los favoritos, igual en la BD principal y en la de favoritos
        /// </summary>
        const string _tablaBalance = @"CREATE TABLE balance(
                                        periodo                 TEXT PRIMARY KEY,
                                        fecha_inicio            DATE,
                                        fecha_fin               DATE,
                                        casas_en_venta          INTEGER DEFAULT 0,
                                        valor_casas_en_venta    INTEGER DEFAULT 0,
                                        casas_en_renta          INTEGER DEFAULT 0,
                                        valor_casas_en_renta    INTEGER DEFAULT 0,
                                        casas_en_permuta        INTEGER DEFAULT 0,
                                        valor_casas_en_permuta  INTEGER DEFAULT 0,
                                        casas_visitadas         INTEGER DEFAULT 0,
                                        casas_favoritas         INTEGER DEFAULT 0
                                    )";

        /// <summary>
        /// Creation handler for the main database. It first tries to copy a ready-made database
        /// file from the same folder over the new file; when that succeeds the schema comes
        /// entirely from the copy and _createDataBase is not run. Any exception from File.Copy,
        /// such as that file being absent, switches to building the whole schema from scratch.
        /// </summary>
        private static void _createNewDataBase(object sender, EventArgs e)
        {
            try
            {
                // The third argument allows overwriting, which is needed because a file may
                // already exist at _dataBase.Path.
                File.Copy(Path.GetDirectoryName(_dataBase.Path) + Path.DirectorySeparatorChar + "BD_dorleVan.bd", _dataBase.Path, true);
            }
            catch (Exception)
            {
                // The failed copy may have left no file behind, so an empty one is made before the
                // schema queries run.
                if (!File.Exists(_dataBase.Path))
                {
                    // File.Create returns an open FileStream; Close releases it at once so this
                    // process does not keep the new file open.
                    File.Create(_dataBase.Path).Close();
                }

                // Builds every table and seed row in the main database; this happens only on the
                // fallback path.
                _createDataBase();
            }
        }      

        /// <summary>
        /// Crea la estructura de la DataBase
        /// </summary>
        private static void _createDataBase()
        {
            // Central listing table. No FOREIGN KEY clauses are declared anywhere in this schema,
            // so the id_* columns are plain integers and nothing in the database checks them
            // against other tables; permuta, vende and renta are integer flags that default to 0.
            _dataBase.set_Query(@"CREATE TABLE casa (
                                  	id 				        INTEGER	PRIMARY KEY,
                                  	id_provincia	        INTEGER,
                                  	id_municipio	        INTEGER,
                                  	id_localidad	        INTEGER,
                                  	id_contacto		        INTEGER,
                                  	dormitorios		        REAL,
                                  	bannos			        INTEGER,
                                  	fotos			        INTEGER NOT NULL DEFAULT 0,
                                  	fotos_server	        TEXT,
                                  	descripcion		        TEXT,
                                  	latitud			        REAL,
                                  	longitud		        REAL,
                                  	fecha_ingreso	        DATE,
                                  	fecha_vencimiento       DATE,
                                  	mostrar			        INTEGER NOT NULL DEFAULT 1,
                                  	visita_virtual	        INTEGER NOT NULL DEFAULT 0,
                                  	visita_virtual_server   TEXT,
                                  	permuta			        INT NOT NULL DEFAULT 0,
                                  	vende			        INT NOT NULL DEFAULT 0,
                                  	renta			        INT NOT NULL DEFAULT 0,
                                  	extras			        TEXT,
                                  	plantas			        INTEGER NOT NULL DEFAULT 0,
                                  	id_tipo_cocina	        INTEGER NOT NULL DEFAULT 0,
                                  	id_estado_casa	        INTEGER NOT NULL DEFAULT 0,
                                  	id_tipo_casa	        INTEGER NOT NULL DEFAULT 0,
                                  	superficie		        REAL,
                                  	id_tipo_construccion    INTEGER NOT NULL DEFAULT 0,
                                  	piso			        INT NOT NULL DEFAULT 0,
                                  	priorizado		        INTEGER NOT NULL DEFAULT 0,
                                  	fecha_modificado        DATE,
                                  	nombre			        TEXT,
                                  	gratis			        INT NOT NULL DEFAULT 0,
                                  	acciones		        TEXT,
                                  	direccion		        TEXT
                                  );");
            // venta, renta and permuta each carry id_casa and id_contacto as plain integers, so a
            // listing and its sale, rent or swap rows are linked only by matching values.
            _dataBase.set_Query(@"CREATE TABLE venta (
                                  	id 				INTEGER	PRIMARY KEY,
                                  	precio			INTEGER NOT NULL DEFAULT 0,
                                  	descripcion		TEXT,
                                  	vendida			INTEGER NOT NULL DEFAULT 0,
                                  	id_casa			INTEGER,
                                  	id_contacto		INTEGER,
                                  	nuevo			INTEGER NOT NULL DEFAULT 0,
                                  	fecha			DATE,
                                  	estado			INTEGER NOT NULL DEFAULT 1
                                  );");
            // periodo and dias_reserva are NOT NULL integers that default to 0 when an insert
            // omits them.
            _dataBase.set_Query(@"CREATE TABLE renta (
                                  	id 				INTEGER	PRIMARY KEY,
                                  	precio			INTEGER NOT NULL DEFAULT 0,
                                  	descripcion		TEXT,
                                  	id_servicios	TEXT,
                                  	periodo			INT NOT NULL DEFAULT 0,
                                  	fecha_reserva	DATE,
                                  	dias_reserva	INT NOT NULL DEFAULT 0,
                                  	id_casa			INTEGER,
                                  	id_contacto		INTEGER,
                                  	nuevo			INTEGER NOT NULL DEFAULT 0
                                  );");
            _dataBase.set_Query(@"CREATE TABLE permuta (
                                  	id 				INTEGER	PRIMARY KEY,
                                  	condicion		TEXT,
                                  	descripcion		TEXT,
                                  	permutada		INTEGER NOT NULL DEFAULT 0,
                                  	id_casa			INTEGER,
                                  	id_contacto		INTEGER,
                                  	nuevo			INTEGER NOT NULL DEFAULT 0,
                                  	valor			INTEGER NOT NULL DEFAULT 0
                                  );");
            // _key is the primary key, so each key holds exactly one integer value.
            _dataBase.set_Query("CREATE TABLE condiciones(_key TEXT PRIMARY KEY, valor INTEGER NOT NULL DEFAULT 0);");
            // Contact rows keep phones, mails and services as single TEXT columns rather than in
            // separate tables.
            _dataBase.set_Query(@"CREATE TABLE contacto (
                                  	id 				INTEGER	PRIMARY KEY,
                                  	nombre			TEXT,
                                  	direccion		TEXT,
                                  	correos			TEXT,
                                  	web				TEXT,
                                  	telefonos		TEXT,
                                  	horario			TEXT,
                                  	dias			TEXT,
                                  	fecha_creado	DATE,
                                  	fecha_modificado DATE,
                                  	slogan			TEXT,
                                  	servicios		TEXT,
                                  	presentador		INTEGER NOT NULL DEFAULT 0,
                                  	avatarserver	TEXT,
                                  	id_avatarimage	INTEGER NOT NULL DEFAULT 0
                                  );");
            // Images are stored as BLOB columns inside the database itself, here and in foto,
            // publicidad and banner.
            _dataBase.set_Query("CREATE TABLE avatar(id INTEGER PRIMARY KEY, id_contacto INTEGER, avatarserver TEXT, avatar BLOB);");
            // Uses AUTOINCREMENT for its id, unlike casa and most other tables, whose ids are
            // plain INTEGER PRIMARY KEY.
            _dataBase.set_Query(@"CREATE TABLE foto (
                                  	id 				INTEGER	PRIMARY KEY AUTOINCREMENT,
                                  	id_casa			INTEGER,
                                  	descripcion		TEXT,
                                  	portada			INTEGER NOT NULL DEFAULT 0,
                                  	nombre			TEXT,
                                  	foto			BLOB
                                  );");
            // Has no primary key, so several rows for the same id_casa are allowed;
            // falta_por_descargar below behaves the same way.
            _dataBase.set_Query("CREATE TABLE OasisVisitasVirtuales(id_casa INTEGER, visita BLOB, nombre TEXT, descripcion TEXT);");
            // id_casa is the primary key here, so each listing can have at most one row.
            _dataBase.set_Query("CREATE TABLE CasasLocalStorage(id_casa INTEGER PRIMARY KEY, nombreLocal TEXT);");
            _dataBase.set_Query("CREATE TABLE falta_por_descargar(id_casa INTEGER, nombre TEXT, fecha DATE);");
            _dataBase.set_Query(@"CREATE TABLE publicidad (
                                  	id 				    INTEGER	PRIMARY KEY,
                                  	id_usuario		    INTEGER NOT NULL DEFAULT 0,
                                  	nombre			    TEXT,
                                  	telefono			TEXT,
                                  	link				TEXT,
                                  	lugares_en_app	    TEXT,
                                  	server_resource     TEXT,
                                  	descripcion		    TEXT,
                                  	prioridad		    INTEGER NOT NULL DEFAULT 0,
                                  	fecha_creado	    DATE,
                                  	fecha_modificado    DATE,
                                  	fecha_vencimiento   DATE,
                                  	mostrar			    INTEGER NOT NULL DEFAULT 1,
                                  	foto_banner		    BLOB,
                                  	foto				BLOB
                                  );");
            _dataBase.set_Query("CREATE TABLE banner(id INTEGER PRIMARY KEY AUTOINCREMENT, foto BLOB);");
            // Every column apart from id is TEXT, version included, so it is a different type from
            // the version table's INTEGER column.
            _dataBase.set_Query(@"CREATE TABLE actualizacion (
                                  	id 						INTEGER	PRIMARY KEY,
                                  	ultima_actualizacion	TEXT,
                                  	version					TEXT,
                                  	estado_bd				TEXT
                                  );");
            // Receives exactly one row with value 0 at creation; the table has no key, so nothing
            // in the schema limits it to a single row.
            _dataBase.set_Query("CREATE TABLE estado(estado INTEGER NOT NULL DEFAULT 0);");
            _dataBase.set_Query("INSERT INTO estado(estado) VALUES(0);");
            // The same two definitions used for the favourites database, so the main file also
            // carries favorito and balance tables.
            _dataBase.set_Query(_tablaFavorito);
            _dataBase.set_Query(_tablaBalance);

            // Shared column layout for the simple lookup tables: an integer primary key id plus
            // text nombre, sys_id and codigo. _listaClave and _listaValor are paired by position,
            // so they must keep the same length and order.
            string[] _listaClave = new string[] {  "id",
                                                    "nombre",
                                                    "sys_id",
                                                    "codigo" };
            string[] _listaValor = new string[] {  "INTEGER PRIMARY KEY",
                                                    "TEXT",
                                                    "TEXT",
                                                    "TEXT" };

            // Column order used when inserting into extras. It differs from the CREATE order in
            // _listaClave, which is fine because the INSERT names its columns; since _insert
            // always writes NULL for the first named column, id has to stay first in this list.
            string[] _extrasClave = new string[] {  "id",
                                                     "sys_id",
                                                     "codigo",
                                                     "nombre" };
            // Produces CREATE TABLE extras(id INTEGER PRIMARY KEY,nombre TEXT,sys_id TEXT,codigo
            // TEXT); on the main database.
            _createTable("extras", _listaClave, _listaValor);
            // The first element of each row is never read by _insert, which writes NULL there so
            // the database assigns id; the last row's empty nombre is stored as an empty string,
            // not as NULL. Example: the first row becomes (NULL,'0381','O','Oportunidad') for the
            // columns id, sys_id, codigo, nombre.
            _insert("INSERT INTO extras", _extrasClave, new List<string[]>() {
                      new string[] { String.Empty
                                     ,"0381"
                                     ,"O"
                                     ,"Oportunidad"},
                      new string[] { String.Empty
                                     ,"1103"
                                     ,"P"
                                     ,"Permuta"},
                      new string[] { String.Empty
                                     ,"1506"
                                     ,"T"
                                     ,""}
            });
            
            // provincia, municipio and localidad are created empty; this method inserts no rows
            // into any of them.
            _dataBase.set_Query("CREATE TABLE provincia(id INTEGER PRIMARY KEY, nombre TEXT);");

            _dataBase.set_Query("CREATE TABLE municipio(id INTEGER PRIMARY KEY, nombre TEXT, id_localizacion INTEGER);");

            _dataBase.set_Query("CREATE TABLE localidad(id INTEGER PRIMARY KEY, nombre TEXT, lf INTEGER);");

            // servicio is created here but filled further down, after tipocasa; _insert only needs
            // the table to exist by the time it runs.
            _createTable("servicio", _listaClave, _listaValor);

            // tipococina is created with the shared lookup layout and no rows.
            _createTable("tipococina", _listaClave, _listaValor);

            // Same lookup layout; its rows are inserted right after.
            _createTable("tipoconstruccion", _listaClave, _listaValor);
            // The leading "0" in every row is skipped by _insert, so id comes from the NULL it
            // writes, not from that value; sys_id holds a GUID string and codigo a four-digit
            // code, both as text.
            _insert("INSERT INTO tipoconstruccion",
                new string[] {  "id",
                                "sys_id",
                                "codigo" ,
                                "nombre"},
                new List<string[]>() {
                    new string[] {  "0",
                                    "0a6fd047-5c5c-4988-95e6-142c94ae035b",
                                    "1101" ,
                                    "RUSTICA"},
                    new string[] {  "0",
                                    "107aa228-00a8-47bb-9232-ccc864365048",
                                    "2101" ,
                                    "CONCRETO"},
                    new string[] {  "0",
                                    "2c5e3262-a6b8-4f40-99bf-bfc4b5e79ece",
                                    "3101" ,
                                    "BLOCK"},
                    new string[] {  "0",
                                    "2776fa62-61c6-4597-9d23-97dc52bc2a2f",
                    "1002" ,
                                    "T. TECNICO"},
                    new string[] {  "0",
                                    "44a12416-7a2c-4c36-bd38-54a12ffe65f9",
                    "1001" ,
                                    "T. EBANISTERIA"}
                    });

            // Same lookup layout and same insert pattern as tipoconstruccion.
            _createTable("tipocasa", _listaClave, _listaValor);
            _insert("INSERT INTO tipocasa",
                new string[] {  "id",
                                "sys_id",
                                "codigo" ,
                                "nombre"},
                new List<string[]>() {
                    new string[] {  "0",
                                    "4cb715e6-d586-4465-8509-168333450036",
                                    "H001" ,
                                    "CASA"},
new string[] {  "0",
                                    "ed9ca2e9-85ab-434b-9296-182581ce17c0",
                                    "H002" ,
                                    "APARTAMENTO"},
new string[] {  "0",
                                    "cabfa26a-a910-4e75-bbd6-18e89d305d83",
                                    "H003" ,
                                    "MANSION"},
new string[] {  "0",
                                    "7f1e3bd1-d674-4b56-aa6f-1994b938a4db",
                                    "H004" ,
                                    "CAIMAN"}
                    });
            // Every row goes into the single statement _insert builds; names with accented
            // letters, the ½ sign and the one with HTML markup are stored exactly as written,
            // since _insert wraps each value in single quotes without changing it.
            _insert("INSERT INTO servicio",
                new string[] {  "id",
                                "sys_id",
                                "codigo" ,
                                "nombre"},
                new List<string[]>()
                {
                    
                    new string[] {  "0",
                                    "9afbd75f-5e6f-421b-bfa5-f6e07089c3a8",
                                    "1205" ,
                                    "Balcón"}
,
new string[] {  "0",
                                    "cd339e19-2488-405a-9874-71633062adfc",
                                    "1202" ,
                                    "Buena cerca"}
,
new string[] {  "0",
                                    "98c29b14-6b00-4b1c-b48e-9bcecebf8329",
                                    "1210" ,
                                    "Caja de agua"}
,
new string[] {  "0",
                                    "ea1c3a92-585a-4ddf-a67c-cde99a333b33",
                                    "1201" ,
                                    "Calidad de construccion"}
,
new string[] {  "0",
                                    "844e7080-d6d0-45c2-ad1c-37d418babba6",
                                    "1208" ,
                                    "Campanil"}
,
new string[] {  "0",
                                    "971d8b3f-2df5-4655-99cf-df753078cad7",
                                    "1211" ,
                                    "Cañero"}
,
new string[] {  "0",
                                    "db7f6ad9-dc09-4923-bf9b-2638fd58b597",
                                    "1203" ,
                                    "Cementada entrada"}
,
new string[] {  "0",
                                    "8f14e45f-ceea-467e-a9da-f75f1d1616a9",
                                    "1206" ,
                                    "Cercas"}
,
new string[] {  "0",
                                    "f942ccbd-e656-4272-b172-f28d3b1278ad",
                                    "1220" ,
                                    "Cocina de leña"}
,
new string[] {  "0",
                                    "fee8f647-86c0-4e55-a924-023fdef84b1c",
                                    "1221" ,
                                    "Colinda patio comunitario"}
,
new string[] {  "0",
                                    "94f45bae-08af-459b-a32f-8227c9eac203",
                                    "1222" ,
                                    "Colinda portal comunitario"}
,
new string[] {  "0",
                                    "8b4fe621-5d9c-44c5-9d27-46cc19a12129",
                                    "1223" ,
                                    "Colinda solar comunitario"}
,
new string[] {  "0",
                                    "aa5bad5b-a197-440e-9046-6765f673ec48",
                                    "1004" ,
                                    "Con ducha interior"}
,
new string[] {  "0",
                                    "2cdd5355-ebc2-4f2f-ad9c-f98a1f797412",
                                    "1214" ,
                                    "Con linea telefonica"}
,
new string[] {  "0",
                                    "3c8fc4e2-6e69-4e9c-aaf2-eb25d837a489",
                                    "1003" ,
                                    "Con uso y diseño multipanste"}
,
new string[] {  "0",
                                    "52b8c32a-72d3-486d-9eec-c3dc8100bbff",
                                    "1007" ,
                                    "Con uso y tramitación para multipanstería"}
,
new string[] {  "0",
                                    "f352757f-5af4-42e6-b831-f2c70b8e6202",
                                    "1006" ,
                                    "Con uso y tramitación para obra privada"}
,
new string[] {  "0",
                                    "c561a313-5e74-41c3-909d-b1d83abf96ef",
                                    "1005" ,
                                    "Con uso y tramitación para taileres"}
,
new string[] {  "0",
                                    "2091c850-3036-4d25-9c7f-03ff369ac319",
                                    "1008" ,
                                    "Construccion de mampostería"}
,
new string[] {  "0",
                                    "2d0a09c8-2588-4aee-96dc-71ef20300405",
                                    "1009" ,
                                    "Construccion de tablazón"}
,
new string[] {  "0",
                                    "8e4ad96a-5bd7-40c7-9106-75322eb54c58",
                                    "1010" ,
                                    "Con uso y tramitación para anexos"}
,
new string[] {  "0",
                                    "0c69db59-70ca-44e8-93f6-388dd182f7d9",
                                    "1009" ,
                                    "Derechos de paso"}
,
new string[] {  "0",
                                    "b238bef2-a669-4a71-8cfe-1f55c7765143",
                                    "1224" ,
                                    "Derechos de paso comunitario"}
,
new string[] {  "0",
                                    "59640dd2-4ae2-46cb-9918-ea9b58ef1eb9",
                                    "1213" ,
                                    "Derechos de paso privado"}
,
new string[] {  "0",
                                    "a462af38-9e32-4819-a22d-991202f330a7",
                                    "3704" ,
                                    "Descomunal"}
,
new string[] {  "0",
                                    "90bdc4e6-20fe-4822-801f-f20dde2feca2",
                                    "1225" ,
                                    "Disponibilidad de agua potable"}
,
new string[] {  "0",
                                    "e684f2bd-ae7b-4f96-8632-ec03b5789baa",
                                    "1105" ,
                                    "Disponibilidad de electricidad"}
,
new string[] {  "0",
                                    "d63ba63d-43d5-797e-f51a-ec03b5789baa",
                                    "1113" ,
                                    "Disponibilidad de Gas"}
,
new string[] {  "0",
                                    "553a2a39-ada0-4e38-8ac2-b3e95172a109",
                                    "1212" ,
                                    "Disponibilidad de gas envasado"}
,
new string[] {  "0",
                                    "2aca24c3-395d-4194-aa92-67f59d92b141",
                                    "1210" ,
                                    "Disponibilidad de gas natural"}
,
new string[] {  "0",
                                    "b41ca213-1b4f-42ba-bcf2-271b5cf54775",
                                    "1105" ,
                                    "Disponibilidad de telefono"}
,
new string[] {  "0",
                                    "75c3c981-0125-45de-a2a4-330184718301",
                                    "3703" ,
                                    "Enchapada cocina"}
,
new string[] {  "0",
                                    "d6e22c09-5e13-43c1-9c4c-ab8686996b3f",
                                    "3708" ,
                                    "Enchapada Servicio"}
,
new string[] {  "0",
                                    "10c0159e-77ea-4328-ad78-aa0506af8474",
                                    "3705" ,
                                    "Enchapada todos los baños"}
,
new string[] {  "0",
                                    "c0d313d7-f3c5-44ed-841e-fcafe3c544be",
                                    "1014" ,
                                    "Enchapado y pulido"}
,
new string[] {  "0",
                                    "bf7ddf09-9b51-4c2c-bce0-0c6199c19c1f",
                                    "1212" ,
                                    "Entarugada"}
,
new string[] {  "0",
                                    "e30d25ee-067d-4846-8102-3d6b1201c73e",
                                    "1001" ,
                                    "Entrada independiente"}
,
new string[] {  "0",
                                    "5fa88b16-0fb3-4c20-9fa1-a4d601cf389c",
                                    "1013" ,
                                    "Ensencillas"}
,
new string[] {  "0",
                                    "fd124e53-d425-44f0-9af9-4ba6610f2462",
                                    "1008" ,
                                    "Escalera de marmol o granito"}
,
new string[] {  "0",
                                    "90db1261-9577-453e-9291-c8e087fcee0f",
                                    "1009" ,
                                    "Escalera de marmolina"}
,
new string[] {  "0",
                                    "be6ac4aa-9078-43e8-b2bd-dc60379de2eb",
                                    "1010" ,
                                    "Escalera de mosaico"}
,
new string[] {  "0",
                                    "e8880d44-8e81-461a-870f-c5e351c63ecd",
                                    "1003" ,
                                    "Estado mas o menos"}
,
new string[] {  "0",
                                    "3255427c-8756-4e34-b5f9-9678fe513aa9",
                                    "1001" ,
                                    "Estado muy bueno"}
,
new string[] {  "0",
                                    "33144fc4-e27a-4187-88a5-e6db5617da64",
                                    "1004" ,
                                    "Estado muy malo"}
,
new string[] {  "0",
                                    "882361b1-1c0e-47fb-b61d-881fa24e570b",
                                    "1002" ,
                                    "Estado regular"}
,
new string[] {  "0",
                                    "0779ced3-12f8-426f-93f8-5c6b757a80bd",
                                    "3710" ,
                                    "Falsos"}
,
new string[] {  "0",
                                    "bff53330-af04-48d5-8d95-8d9211c239c3",
                                    "3701" ,
                                    "Hermoso patio"}
,
new string[] {  "0",
                                    "74750a2e-6505-4311-92d2-048b0b995e4e",
                                    "3001" ,
                                    "Higienico"}
,
new string[] {  "0",
                                    "aa1c90b8-a5fc-4071-b2c5-4431aaea5a4d",
                                    "1217" ,
                                    "Horno de leña exterior Casimba"}
,
new string[] {  "0",
                                    "630b3564-77eb-4dfc-9261-23d70f630148",
                                    "1216" ,
                                    "Horno de leña exterior de mampostería"}
,
new string[] {  "0",
                                    "e665bde5-09a9-4f60-ae19-ba7eefdd516a",
                                    "1215" ,
                                    "Horno de leña exterior Ecologico"}
,
new string[] {  "0",
                                    "00947ce7-426b-45ed-beb9-b4a4c31a5e2c",
                                    "3004" ,
                                    "Muchos arboles"}
,
new string[] {  "0",
                                    "1c7fd2ad-a5ef-4436-897b-f2bd764e53a9",
                                    "3002" ,
                                    "Mucho espacio"}
,
new string[] {  "0",
                                    "2384f5bf-512d-48eb-9f82-50c3fd222a73",
                                    "2005" ,
                                    "No tiene gas envasado"}
,
new string[] {  "0",
                                    "7c16c9be-89a7-42ce-abad-4f30c8ae1776",
                                    "2007" ,
                                    "No tiene gas natural"}
,
new string[] {  "0",
                                    "edcacefe-8a4a-413c-961b-31cc5f11c6f2",
                                    "2006" ,
                                    "No tiene linea telefonica"}
,
new string[] {  "0",
                                    "94ed9d36-4b30-4c46-ae1e-662cca4a7820",
                                    "1004" ,
                                    "No tiene uso"}
,
new string[] {  "0",
                                    "226fcc39-f474-4de8-a8a1-7d9ab9d80177",
                                    "1011" ,
                                    "Oficina de ingenieria"}
,
new string[] {  "0",
                                    "119168eb-e934-4d2c-a1d2-54ece25ce8d6",
                                    "1208" ,
                                    "Paso para servicio"}
,
new string[] {  "0",
                                    "96739d1e-374c-48e1-bad4-00e7336ed8bc",
                                    "1201" ,
                                    "Paticio en ½ punto I A"}
,
new string[] {  "0",
                                    "c26e3821-636a-4f3f-a81a-94ff0c288149",
                                    "1202" ,
                                    "Paticio en ½ punto I B"}
,
new string[] {  "0",
                                    "97d08c8f-ecb4-4e61-87b6-54270a4e66c4",
                                    "1203" ,
                                    "Paticio en ½ punto I C"}
,
new string[] {  "0",
                                    "d1c0db28-719b-4d64-85b4-3c2d13495a61",
                                    "1204" ,
                                    "Paticio en ½ punto II A"}
,
new string[] {  "0",
                                    "f3de9f70-9bb5-4182-8e1b-0b2fb6e97b2e",
                                    "1205" ,
                                    "Paticio en ½ punto II B"}
,
new string[] {  "0",
                                    "aab1a29c-ba59-4509-bc0a-3bea6c8a809d",
                                    "1206" ,
                                    "Paticio en ½ punto II C"}
,
new string[] {  "0",
                                    "b1b2fc0e-a450-462a-8f08-5e7d88c22aaf",
                                    "1007" ,
                                    "Piso de mosaico hidraulico"}
,
new string[] {  "0",
                                    "033e69e2-ba80-49c9-a551-62a166f44a44",
                                    "1006" ,
                                    "Piso de granito"}
,
new string[] {  "0",
                                    "2cf23ed7-6fd1-4189-bb98-31e75a22efd4",
                                    "1005" ,
                                    "Piso de ceramico viejo"}
,
new string[] {  "0",
                                    "5c924430-ae58-4bb7-8bf4-aff8dc8ee2f8",
                                    "1008" ,
                                    "Piso de cemento"}
,
new string[] {  "0",
                                    "3659c19f-b08e-41f0-a88d-6de691461a55",
                                    "1008" ,
                                    "Piso de cedro en 1 <sup>er</sup>piso"}
,
new string[] {  "0",
                                    "803a8781-cc87-4532-92e1-a26a0252dbac",
                                    "1007" ,
                                    "Piso de cedro en garaje"}
,
new string[] {  "0",
                                    "e8b696f0-fd02-4841-9eab-dec14870ad31",
                                    "1009" ,
                                    "Piso de gota de agua"}
,
new string[] {  "0",
                                    "de9c5bd8-deb5-446a-9638-5cf5ce72bfc1",
                                    "1333" ,
                                    "Piso de losetas de granito"}
,
new string[] {  "0",
                                    "ad5700dd-a3db-4f43-bd88-a7c8d49b0476",
                                    "1010" ,
                                    "Piso de losetas de gres"}
,
new string[] {  "0",
                                    "113d2765-ddcd-4f3a-b036-7efc0f4bfe49",
                                    "1007" ,
                                    "Portal con varandil"}
,
new string[] {  "0",
                                    "afce16b6-e1d8-409d-b733-b25c7b8ee7c3",
                                    "1016" ,
                                    "Portal de madera"}
,
new string[] {  "0",
                                    "e78b47a7-ce24-40aa-a9f3-7db5c68b474b",
                                    "1015" ,
                                    "Portal de marmol o granito"}
,
new string[] {  "0",
                                    "1e2d8ffa-a981-4de5-8255-231c658f2730",
                                    "1006" ,
                                    "Portal de marmolina"}
,
new string[] {  "0",
                                    "efc4b3e6-7025-4d8e-85c4-063b38c1fc1b",
                                    "1005" ,
                                    "Portal de mosaico hidraulico"}
,
new string[] {  "0",
                                    "c43bf9ef-385c-4b2f-8412-f301e238318f",
                                    "3703" ,
                                    "Preciosa"}
,
new string[] {  "0",
                                    "196c1e74-f13d-49d8-98ac-bad896e94b25",
                                    "1002" ,
                                    "Puedes poner tu uso"}
,
new string[] {  "0",
                                    "91be1e69-2c98-4b37-8347-9a7c516a8c90",
                                    "1219" ,
                                    "Restaurada eléctricas"}
,
new string[] {  "0",
                                    "73bad484-afeb-4e60-a12c-b393ae867b79",
                                    "1218" ,
                                    "Restaurada hidráulicas"}
,
new string[] {  "0",
                                    "c3a6d675-e5b8-44cb-93a3-e7ed8cddd221",
                                    "1106" ,
                                    "Se busca solar"}
,
new string[] {  "0",
                                    "1123e4aa-187f-4c89-99a5-03f4ae7a0249",
                                    "1107" ,
                                    "Se requiere proyecto"}
,
new string[] {  "0",
                                    "78391f33-baef-4331-ac68-13c152eaa4f8",
                                    "2002" ,
                                    "Se requiere uso"}
,
new string[] {  "0",
                                    "eac0c2b5-6a2e-4ecd-a66a-63e63e2c9cf9",
                                    "1003" ,
                                    "Servicios sanitarios exteriores"}
,
new string[] {  "0",
                                    "b7998ea1-d5a5-40db-8e9f-41707216b7e7",
                                    "3001" ,
                                    "Suena hueco"}
,
new string[] {  "0",
                                    "b76fd677-a032-4641-a9fa-53fb4c55aded",
                                    "3711" ,
                                    "Techo falso cocina"}
,
new string[] {  "0",
                                    "6649fc28-4c01-4e78-a16d-bf5dea7fd385",
                                    "3712" ,
                                    "Techo falso todos los baños"}
,
new string[] {  "0",
                                    "c3ddb4cb-40bc-4b37-a913-894847dbbd6c",
                                    "3709" ,
                                    "Todos los baños enchapados"}
,
new string[] {  "0",
                                    "26039afb-c25b-437c-8367-fac1bcf7d205",
                                    "3002" ,
                                    "Todos los pisos de cedro"}
,
new string[] {  "0",
                                    "70729c6d-46a1-48fe-8a0f-38f89fccd9d4",
                                    "3706" ,
                                    "Todos los pisos enchapados"}
,
new string[] {  "0",
                                    "213eac56-d3f4-411d-9613-a512068e22d6",
                                    "3002" ,
                                    "Todos los pisos recientes"}
,
new string[] {  "0",
                                    "7933421b-b12d-41e4-af7c-37eeb60390e4",
                                    "3707" ,
                                    "Todos los servicios enchapados"}
                }
                );

            // Same lookup layout; here codigo is a single-digit string from 1 to 7, and the rows
            // are not inserted in codigo order.
            _createTable("estadocasa", _listaClave, _listaValor);
            // Because codigo is TEXT, any ordering on it is textual; with single digits that
            // matches numeric order.
            _insert("INSERT INTO estadocasa",
                new string[] {  "id",
                                "sys_id",
                                "codigo" ,
                                "nombre"},
                new List<string[]>() {
                    new string[] {  "0",
                                    "719f2ecc-f77c-405b-8b23-558af7b74e09",
                                    "3" ,
                                    "MUY BUENO - Factores Económicos, Sociales y/o Politicos Favorables"}
,
new string[] {  "0",
                                    "d09ed9b4-77f3-4c6a-872c-3c1a7f1ddcc9",
                                    "2" ,
                                    "BUENO - Factores Económicos, Sociales y/o Politicos Favorables"}
,
new string[] {  "0",
                                    "4c2fb21c-586a-42ce-ad39-fdff6af33b27",
                                    "1" ,
                                    "REGULAR - Factores Económicos, Sociales y/o Politicos Favorables"},
new string[] {  "0",
                                    "83049fdb-4988-4c25-8c79-086316447c77",
                                    "6" ,
                                    "REGULAR - Factores Económicos, Sociales y/o Politicos desfavorables"},
new string[] {  "0",
                                    "c79ca3d6-3696-4a29-bac4-c809f3bb64f6",
                                    "7" ,
                                    "MUY MALO - Factores Económicos, Sociales y/o Politicos desfavorables"},
new string[] {  "0",
                                    "11b3471f-ebb8-46cf-9962-699a128adc42",
                                    "5" ,
                                    "MALO - Factores Económicos, Sociales y/o Politicos desfavorables"},
new string[] {  "0",
                                    "494910b2-09b2-43a6-b5bc-bb36e223f1e6",
                                    "4" ,
                                    "A REPARAR - Factores Económicos, Sociales y/o Politicos Favorables"}
                });
            
            // diasemana and periodo receive fixed ids in their INSERT instead of NULL, so their
            // ids are known in advance: 1 is Lunes and 7 is Domingo.
            _dataBase.set_Query("CREATE TABLE diasemana(id INTEGER PRIMARY KEY, nombre TEXT);");
            _dataBase.set_Query("INSERT INTO diasemana(id, nombre) VALUES (1,'Lunes'),(2,'Martes'),(3,'Miércoles'),(4,'Jueves'),(5,'Viernes'),(6,'Sábado'),(7,'Domingo');");

            // valor is each period's length in days, for example id 4 Mensual is 30 and id 6
            // Trimestral is 90.
            _dataBase.set_Query("CREATE TABLE periodo(id INTEGER PRIMARY KEY, nombre TEXT, valor INT NOT NULL DEFAULT 0);");
            _dataBase.set_Query("INSERT INTO periodo(id, nombre, valor) VALUES (1,'Diario',1),(2,'Semanal',7),(3,'Quincenal',15),(4,'Mensual',30),(5,'Bimestral',60),(6,'Trimestral',90);");

            #region Tablas del codigo antiguo
            // Tables in this region are created with no rows.
            _dataBase.set_Query("CREATE TABLE habitacion(id_casa INTEGER, habitaciones TEXT);");
            // Every column except id_casa is a NOT NULL integer flag that defaults to 0.
            _dataBase.set_Query(@"CREATE TABLE servicios_adicionales (
                                  	id_casa				INTEGER,
                                  	amueblada			INTEGER NOT NULL DEFAULT 0,
                                  	aire_acondicionado	INTEGER NOT NULL DEFAULT 0,
                                  	bomba_agua			INTEGER NOT NULL DEFAULT 0,
                                  	calefaccion			INTEGER NOT NULL DEFAULT 0,
                                  	cercado				INTEGER NOT NULL DEFAULT 0,
                                  	comision			INTEGER NOT NULL DEFAULT 0,
                                  	confort				INTEGER NOT NULL DEFAULT 0,
                                  	domotica			INTEGER NOT NULL DEFAULT 0,
                                  	electricidad		INTEGER NOT NULL DEFAULT 0,
                                  	gas					INTEGER NOT NULL DEFAULT 0,
                                  	hipotecable			INTEGER NOT NULL DEFAULT 0,
                                  	linea_fija			INTEGER NOT NULL DEFAULT 0,
                                  	luz_krolar			INTEGER NOT NULL DEFAULT 0,
                                  	oportunidad			INTEGER NOT NULL DEFAULT 0,
                                  	rapido_gestion		INTEGER NOT NULL DEFAULT 0,
                                  	reformado			INTEGER NOT NULL DEFAULT 0
                                  );");
            _dataBase.set_Query("CREATE TABLE proveedor(id_casa INTEGER);");
            // id_casa is TEXT in this table, unlike the INTEGER id_casa columns elsewhere.
            _dataBase.set_Query("CREATE TABLE afhabanas(id INTEGER PRIMARY KEY, id_casa TEXT);");

            // _inspeccionClave and _inspeccionValor pair up by position, ten entries each, and are
            // reused for two tables, so inspections and InspectionsTO1 get identical layouts.
            string[] _inspeccionClave = new string[] {
                    "file_index",
                    "file_index_start",
                    "file_index_end",
                    "ucp1",
                    "adm_ucp",
                    "adm_validated",
                    "ADM_CPO_AGENT",
                    "state_add",
                    "Synced",
                    "DataSynced"
                };
            string[] _inspeccionValor = new string[] {
                    "INTEGER PRIMARY KEY",
                    "INTEGER",
                    "INTEGER",
                    "TEXT",
                    "TEXT",
                    "INTEGER",
                    "TEXT",
                    "INTEGER NOT NULL DEFAULT 0",
                    "INTEGER NOT NULL DEFAULT 0",
                    "DATETIME"
                };
            // Goes through _createTable, so the CREATE statement is built from the two arrays
            // above and runs on the main database.
            _createTable("inspections", _inspeccionClave, _inspeccionValor);
            _createTable("InspectionsTO1", _inspeccionClave, _inspeccionValor);
            // Column and type arrays are given inline; both hold nine entries, which _createTable
            // needs because it reads valores at the same index as claves.
            _createTable("inspections_commerce",
                new string[] {
                    "file_index",
                    "Estado_Send",
                    "IDCheck",
                    "IDCheckXML",
                    "fecha_cierre",
                    "estado_actual",
                    "state_competition",
                    "Synced",
                    "DataSynced"
                },
                new string[] {
                    "INTEGER PRIMARY KEY",
                    "INTEGER",
                    "TEXT",
                    "TEXT",
                    "DATE",
                    "INTEGER",
                    "INTEGER",
                    "INTEGER NOT NULL DEFAULT 0",
                    "DATETIME"
                });
            // The last tables are written as literal CREATE statements rather than through
            // _createTable; Cupsmartle has no primary key.
            _dataBase.set_Query("CREATE TABLE inspectionscommitter(file_index INTEGER PRIMARY KEY, file_index_start INTEGER, file_index_end INTEGER);");
            _dataBase.set_Query("CREATE TABLE FacturadorEnvios_ComerInstacion(if_idSend INTEGER PRIMARY KEY, if_file_index INTEGER, CorrectaFactura INTEGER);");
            _dataBase.set_Query("CREATE TABLE Cupsmartle(file_index INTEGER, estado_send TEXT, idcheck TEXT, idcheckxml TEXT, fecha DATE);");
            #endregion
        }  

        /// <summary>
        /// Builds one INSERT for every dictionary entry by adding ('key',value) pairs after the
        /// given prefix, separated by commas and ended with a semicolon, and runs it on the
        /// database passed in, unlike _createTable and _insert, which always use the main database.
        /// Keys get single quotes here and values are appended untouched, which is why callers pass
        /// them already quoted. Example: the prefix INSERT into configuraciones values with {A:'1',
        /// B:'2'} gives INSERT into configuraciones values('A','1'),('B','2'); and rows follow the
        /// dictionary's enumeration order.
        /// </summary>
        private static void insertString(DataBase db, string tabla, Dictionary<string, string> valores)
        {
            // Marks the first entry, which is joined straight onto the prefix instead of getting a
            // leading comma.
            bool primero = true;
            string consulta = string.Empty;
            foreach (var item in valores)
            {
                if (primero)
                {
                    consulta = tabla + "('" + item.Key + "'," + item.Value + ")";
                    primero = false;
                    // Skips the comma branch below for the first entry only.
                    continue;
                }
                consulta = consulta + ",('" + item.Key + "'," + item.Value + ")";
            }
            // With an empty dictionary the loop never runs, so consulta is just this semicolon,
            // without the prefix.
            consulta = consulta + ";";
            db.set_Query(consulta);
        }


        /// <summary>
        /// Writes CREATE TABLE name(col type,...) from two parallel arrays and runs it on the main
        /// database. claves needs at least one element, because claves[0] is read before the loop,
        /// and valores must be at least as long as claves. It uses plain CREATE TABLE without IF
        /// NOT EXISTS, so it is called only while building a new schema. Example: ("servicio",
        /// _listaClave, _listaValor) gives CREATE TABLE servicio(id INTEGER PRIMARY KEY,nombre
        /// TEXT,sys_id TEXT,codigo TEXT);.
        /// </summary>
        private static void _createTable(string tableName, string[] claves, string[] valores)
        {
            string query = "CREATE TABLE " + tableName + "(";

            query += claves[0] + " " + valores[0];
            // Starts at 1 because the first column was written above without a leading comma.
            for (int index = 1; index < claves.Length; index++)
            {
                query += ","+ claves[index] + " " + valores[index];
            }
            query += ");";
            _dataBase.set_Query(query);
        }

        /// <summary>
        /// Builds a multi-row INSERT from a prefix holding INSERT INTO and the table name, the
        /// column list and the rows. Each row opens with NULL for the first column followed by
        /// elements 1 onward, each wrapped in single quotes, so element 0 of every row is never
        /// read and each row needs as many elements as claves. data must hold at least one row.
        /// Example: claves {id,sys_id,codigo,nombre} and the row {"0","g","H001","CASA"} give
        /// (id,sys_id,codigo,nombre) VALUES (NULL,'g','H001','CASA');.
        /// </summary>
        private static void _insert(string tabla, string[] claves, List<string[]> data)
        {
            // el id (primera clave) lo asigna la BD
            string valores = "(NULL";
            
            for (int index = 0; index < data.Count; index++)
            {
                
                // Rows after the first need a separating comma before their opening (NULL; the
                // first row's opening comes from the initial value.
                if (index != 0)
                {
                    valores += ",(NULL";
                }
                // Starts at column 1 because column 0 is already covered by the NULL written
                // above.
                for (int columna = 1; columna < data[index].Length; columna++)
                {
                    valores += ",'" + data[index][columna] + "'";
                }
                valores += ")";
            }
            valores += ";";
            // Joins the column names with commas and appends the VALUES list to the caller's
            // prefix, which must already name the table.
            _dataBase.set_Query(tabla + "(" + string.Join(",", claves) + ") VALUES " + valores);
            
        }

               
		
		/// <summary>
		/// Every manager below is created by a static field initializer, so a single shared
		/// instance exists as soon as the class is initialised, before InitializeDatabases can run;
		/// their constructors therefore run while the DataBase properties are still null.
		/// </summary>
		static BusquedaVentaManager _busquedaVentaManager = new BusquedaVentaManager();
		public static BusquedaVentaManager BusquedaVentaManager
		{
			get { return _busquedaVentaManager; }
		}
		
		static BusquedaPermutaManager _busquedaPermutaManager = new BusquedaPermutaManager();
		public static BusquedaPermutaManager BusquedaPermutaManager
		{
			get { return _busquedaPermutaManager; }
		}
		
		static BusquedaRentaManager _busquedaRentaManager = new BusquedaRentaManager();
		public static BusquedaRentaManager BusquedaRentaManager
		{
			get { return _busquedaRentaManager; }
		}
		
		
		
		/// <summary>
		/// Exposed through an internal method rather than a public property, so only code in the
		/// same assembly can reach it; RetentionManager and DatabaseCleanup follow the same
		/// pattern.
		/// </summary>
		static ActionSyncManager _actionSyncManager = new ActionSyncManager();
		internal static ActionSyncManager GetActionSyncManager()
		{
			return _actionSyncManager;
		}
		
		/// <summary>
		/// Shared instance returned to every caller; nothing in this class ever replaces it.
		/// </summary>
		static CasaManager _casaManager = new CasaManager();
		public static CasaManager CasaManager
		{
			get { return _casaManager; }
		}
		
		/// <summary>
		/// The extras table is seeded with three rows only when the schema is built by
		/// _createDataBase, not when the ready-made file is copied in.
		/// </summary>
		static ExtrasManager _extrasManager = new ExtrasManager();
		public static ExtrasManager ExtrasManager
		{
			get { return _extrasManager; }
		}
		
		static TipoConstruccionManager _tipoConstruccionManager = new TipoConstruccionManager();
		public static TipoConstruccionManager TipoConstruccionManager
		{
			get { return _tipoConstruccionManager; }
		}
		
		static MunicipioManager _municipioManager = new MunicipioManager();
		public static MunicipioManager MunicipioManager
		{
			get { return _municipioManager; }
		}
		
		static ProvinciaManager _provinciaManager = new ProvinciaManager();
		public static ProvinciaManager ProvinciaManager
		{
			get { return _provinciaManager; }
		}
		
		static LocalidadManager _localidadManager = new LocalidadManager();
		public static LocalidadManager LocalidadManager
		{
			get { return _localidadManager; }
		}
		
		static EstadoCasaManager _estadoCasaManager = new EstadoCasaManager();
		public static EstadoCasaManager EstadoCasaManager
		{
			get { return _estadoCasaManager; }
		}
		
		static TipoCasaManager _tipoCasaManager = new TipoCasaManager();
		public static TipoCasaManager TipoCasaManager
		{
			get { return _tipoCasaManager; }
		}
		
		/// <summary>
		/// Kept as a separate instance from FotosPortadaManager below, and each property returns
		/// its own field.
		/// </summary>
		static FotosManager _fotosManager = new FotosManager();
		public static FotosManager FotosManager
		{
			get { return _fotosManager; }
		}

        static FotosPortadaManager _fotosPortadaManager= new FotosPortadaManager();
        public static FotosPortadaManager FotosPortadaManager
		{
			get { return _fotosPortadaManager; }
		}
		
		
		static TipoCocinaManager _tipoCocinaManager = new TipoCocinaManager();
		public static TipoCocinaManager TipoCocinaManager
		{
			get { return _tipoCocinaManager; }
		}

        /// <summary>
        /// The same instance that _completarDataBaseFav calls Clear and CleanTable on during
        /// InitializeDatabases.
        /// </summary>
        static FavoritoManager _favoritoManager = new FavoritoManager();
        public static FavoritoManager FavoritoManager
		{
			get { return _favoritoManager; }
		}

		static ServicioManager _servicioManager= new ServicioManager();
		public static ServicioManager ServicioManager
		{
			get { return _servicioManager; }
		}
		
		static ActualizacionManager _actualizacionManager= new ActualizacionManager();
		public static ActualizacionManager ActualizacionManager
		{
			get { return _actualizacionManager; }
		}
		
		static PeriodoManager _periodoManager= new PeriodoManager();
		public static PeriodoManager PeriodoManager
		{
			get { return _periodoManager; }
		}
		
		static VisitaVirtualManager _visitaVirtualManager= new VisitaVirtualManager();
		public static VisitaVirtualManager VisitaVirtualManager
		{
			get { return _visitaVirtualManager; }
		}
		
		static ContactosManager _contactosManager= new ContactosManager();
		public static ContactosManager ContactosManager
		{
			get { return _contactosManager; }
		}
		
		static DiaSemanaManager _diaSemanaManager= new DiaSemanaManager();
		public static DiaSemanaManager DiaSemanaManager
		{
			get { return _diaSemanaManager; }
		}


        static BannerManager _bannerManager = new BannerManager();
        public static BannerManager BannerManager
        {
            get { return _bannerManager; }
        }
		/// <summary>
		/// The setting rows themselves live in the config database that _createNewDataBaseConfig
		/// fills with its default values.
		/// </summary>
		static ConfiguracionManager _configuracionManager= new ConfiguracionManager();
		public static ConfiguracionManager ConfiguracionManager
		{
			get { return _configuracionManager; }
		}

        /// <summary>
        /// Used inside InitializeDatabases for LogScheduledReports and ApplyRetentionWindow; static
        /// initialisation guarantees the instance exists by the time those calls run.
        /// </summary>
        static RetentionManager _retentionManager = new RetentionManager();
        internal static RetentionManager GetRetentionManager()
		{
			return _retentionManager;
		}
		
		/// <summary>
		/// Internal access only, like the ActionSyncManager and RetentionManager getters.
		/// </summary>
		static DatabaseCleanup _databaseCleanup = new DatabaseCleanup();
        internal static DatabaseCleanup GetDatabaseCleanup()
		{
			return _databaseCleanup;
		}
		
		
		/// <summary>
		/// Public property over one shared instance, the same pattern as the lookup managers above.
		/// </summary>
		static OrderByManager _orderByManager = new OrderByManager();
        public static OrderByManager OrderByManager
        {
			get { return _orderByManager; }
		}

        /// <summary>
        /// Shared instance, created by a static initializer like the others before any database is
        /// open.
        /// </summary>
        static PublicidadManager _publicidadManager = new PublicidadManager();
		public static PublicidadManager PublicidadManager
        {
            get { return _publicidadManager; }
        }
	}
}
