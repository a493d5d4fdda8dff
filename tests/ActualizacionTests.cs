/*
 * Exercises the update engine against a local HTTP test server. The ServidorDePrueba fixture finds
 * or starts that server and installs it as the process-wide WebRequest.DefaultWebProxy. Each test
 * opens fresh databases in a temporary folder, drives Updater, AsyncUpdater or ConnectionMonitor,
 * then checks the stored tables, the progress messages and FinalResult. State is shared through
 * the static Master_Manager managers and the global default proxy. The test-class constructor
 * therefore reconnects the proxy before every test, because some tests point it at an address
 * where nothing listens. Private Updater methods and JSON parsing are reached through reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using SolraRix.Connection;
using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using Xunit;

namespace SolraRix.Tests
{
    /// <summary>
    /// El servidor de prueba (stubs/servidor.py). Usa el que .ci/run arrancó (http_proxy);
    /// si http_proxy no está puesto, arranca uno propio en un puerto libre y lo para al final.
    /// Las peticiones del motor llegan a él por WebRequest.DefaultWebProxy.
    /// </summary>
    public sealed class ServidorDePrueba : IDisposable
    {
        /// <summary>
        /// URL of the test server used as the HTTP proxy. It comes from http_proxy, or from the
        /// startup line printed by the server launched here.
        /// </summary>
        internal readonly string Proxy;
        /// <summary>
        /// Nearest ancestor of the test assembly's folder that contains stubs/servidor.py, or null
        /// if no ancestor has it. It is the working directory for every python3 launch, so the
        /// relative script path resolves.
        /// </summary>
        internal readonly string Raiz;
        /// <summary>
        /// Server process started by this fixture. It stays null when http_proxy is set, and then
        /// Dispose does nothing.
        /// </summary>
        readonly Process propio;

        public ServidorDePrueba()
        {
            string dir = Path.GetDirectoryName(typeof(ServidorDePrueba).Assembly.Location);
            // Climbs one parent per pass. Path.GetDirectoryName returns null above the root, which
            // ends the loop with no folder found.
            while (dir != null && !File.Exists(Path.Combine(dir, "stubs", "servidor.py")))
                dir = Path.GetDirectoryName(dir);
            Raiz = dir;

            Proxy = Environment.GetEnvironmentVariable("http_proxy");
            // An empty variable counts as unset, so a server of its own is launched in that case
            // too.
            if (string.IsNullOrEmpty(Proxy))
            {
                // termina solo cuando se cierra su entrada, aunque este proceso muera sin llamar a Dispose
                propio = Process.Start(new ProcessStartInfo("python3", "stubs/servidor.py --puerto 0 --hasta-cerrar-entrada")
                {
                    WorkingDirectory = Raiz,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardInput = true,
                });
                // "servidor de prueba en http://127.0.0.1:PUERTO (use http_proxy=...)"
                string linea = propio.StandardOutput.ReadLine();
                Proxy = linea.Split(' ')[4];
            }
            // Runs on both paths, so the proxy is installed whether the server came from the
            // environment or was started here.
            Conectar();
        }

        internal void Conectar()
        {
            // Replaces the default proxy for the whole process. Every later WebRequest, on any
            // thread, goes to the test server until Desconectar swaps it again.
            WebRequest.DefaultWebProxy = new WebProxy(Proxy);
        }

        /// <summary>Un proxy donde no escucha nadie: el servidor de la empresa no contesta.</summary>
        internal static void Desconectar()
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
        }

        internal string EscribirFichero()
        {
            // A fresh temporary folder per call, so repeated calls never overwrite one another's
            // file.
            string path = Path.Combine(BasesDeDatos.CarpetaNueva(), "servidor.txt");
            Process p = Process.Start(new ProcessStartInfo("python3", "stubs/servidor.py --fichero \"" + path + "\"")
            {
                WorkingDirectory = Raiz,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // Draining stdout before WaitForExit keeps the child from blocking on a full output
            // pipe while this process waits for it to exit.
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return path;
        }

        public void Dispose()
        {
            // Kills only a server this fixture launched and that is still running. A server given
            // through http_proxy is left alone.
            if (propio != null && !propio.HasExited)
                propio.Kill();
        }
    }

    /// <summary>
    /// Joining the Motor collection runs the Motor fixture first, which turns logging on. The
    /// assembly setting keeps these tests from running in parallel with other engine tests.
    /// </summary>
    [Collection("Motor")]
    public class ActualizacionTests : IClassFixture<ServidorDePrueba>
    {
        readonly ServidorDePrueba servidor;

        public ActualizacionTests(ServidorDePrueba servidor)
        {
            this.servidor = servidor;
            // xunit builds a new instance for each test but shares one fixture per class.
            // Reconnecting here undoes a Desconectar left by an earlier test.
            servidor.Conectar();
        }

        static Updater NuevoUpdater(List<string> mensajes)
        {
            Updater u = new Updater();
            // No resource downloads, so only lists, houses and actions are fetched.
            u.DownloadsResources = DownloadsResources.None;
            // Each progress Description is appended under a lock on the list itself, so events
            // raised off the test thread do not corrupt it.
            u.DownloadProgress += (s, e) => { lock (mensajes) mensajes.Add(e.Description); };
            return u;
        }

        [Fact]
        public void Actualizar_por_internet_carga_las_listas_y_pide_todas_las_fechas()
        {
            // Drops xunit's synchronization context, so the updater's never-ending worker threads
            // do not keep the test waiting.
            Motor.SinContextoDeXunit();
            BasesDeDatos.AbrirNuevas();
            List<string> mensajes = new List<string>();
            Updater u = NuevoUpdater(mensajes);

            // Bajo Mono se detiene en el paso de los contactos (ContactoDTO tiene un campo WPF).
            Record.Exception(() => u.UpdateByInternet());

            // Any exception from the update is absorbed by Record.Exception, so these checks see
            // whatever was stored: provinces 1 and 2, municipalities 10, 11 and 20, localities
            // 100, 101 and 200, and kitchen types 1 and 2.
            Assert.Equal(new long[] { 1, 2 }, Master_Manager.ProvinciaManager.loadIdFromDB().OrderBy(x => x));
            Assert.Equal(new long[] { 10, 11, 20 }, Master_Manager.MunicipioManager.loadIdFromDB().OrderBy(x => x));
            Assert.Equal(new long[] { 100, 101, 200 }, Master_Manager.LocalidadManager.loadIdFromDB().OrderBy(x => x));
            Assert.Equal(new long[] { 1, 2 }, Master_Manager.TipoCocinaManager.loadIdFromDB().OrderBy(x => x));
            // After the lists are loaded, the database is expected to report that it is no longer
            // in its initial state.
            Assert.False(Master_Manager.ActualizacionManager.GetInicialStateBD());
            // "100%" must be one of the recorded progress descriptions, not merely a substring of
            // one.
            Assert.Contains("100%", mensajes);
            Assert.Equal(FinalResult.OK, u.FinalResult);
        }

        // --- ayudas: System.Json no está referenciado por las pruebas; se usa el del motor ---
        static object Json(string texto)
        {
            // Finds System.Json among the engine assembly's references, loads it and calls the
            // static JsonValue.Parse. The parsed value is returned as a plain object.
            AssemblyName nombre = typeof(Updater).Assembly.GetReferencedAssemblies().First(a => a.Name == "System.Json");
            return Assembly.Load(nombre).GetType("System.Json.JsonValue").GetMethod("Parse").Invoke(null, new object[] { texto });
        }

        static object Campo(object json, string clave)
        {
            // Reads a member through the indexer that takes a string key, found as the property
            // Item with one string parameter.
            return json.GetType().GetProperty("Item", new[] { typeof(string) }).GetValue(json, new object[] { clave });
        }

        static int Cuenta(object json)
        {
            // Reads Count by reflection and unboxes it to int.
            return (int)json.GetType().GetProperty("Count").GetValue(json, null);
        }

        static long[] Ids(string sql)
        {
            // First column of every row, cast to long and sorted ascending. The cast needs the
            // database to return that column as a 64-bit integer.
            return Master_Manager.DataBase.LoadData(sql).Rows.Cast<System.Data.DataRow>().Select(r => (long)r[0]).OrderBy(x => x).ToArray();
        }

        static CasaDTO Casa(long id, string visita)
        {
            // Minimal house: empty extras and action-id arrays, and the given virtual-visit name;
            // an empty name means no visit.
            CasaDTO c = new CasaDTO();
            c.id = id;
            c.nombre = "Casa " + id;
            c.id_extras = new long[0];
            c.id_acciones_asociadas = new long[0];
            c.visita_virtual_server = visita;
            return c;
        }

        [Fact]
        public void El_fichero_del_servidor_se_decodifica_y_sus_acciones_son_ventas_rentas_y_permutas()
        {
            Motor.SinContextoDeXunit();
            BasesDeDatos.AbrirNuevas();
            // The server file is decoded with Utils.DecodeText before parsing. It holds 6 houses,
            // 3 contacts and 7 actions.
            object datos = Json(Utils.DecodeText(File.ReadAllText(servidor.EscribirFichero())));
            Assert.Equal(6, Cuenta(Campo(datos, "casas")));
            Assert.Equal(3, Cuenta(Campo(datos, "contactos")));
            Assert.Equal(7, Cuenta(Campo(datos, "acciones")));

            // Houses 1 to 6 are stored before the actions that refer to them; the last assertion
            // shows that an action naming an unknown house throws KeyNotFoundException.
            Master_Manager.CasaManager.loadData(Enumerable.Range(1, 6).Select(i => Casa(i, string.Empty)).ToArray());
            List<string> mensajes = new List<string>();
            Updater u = NuevoUpdater(mensajes);
            // actualizarAcciones is private, so it is found with NonPublic | Instance flags and
            // given the "acciones" node as its only argument.
            typeof(Updater).GetMethod("actualizarAcciones", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(u, new object[] { Campo(datos, "acciones") });

            // la acción 7 (venta de la casa 6) venció: no se guarda
            Assert.Equal(new long[] { 1, 5 }, Ids("SELECT id FROM venta"));
            // Rents are identified by their own id, 2 and 3. Exchanges are checked by house, 4 and
            // 6.
            Assert.Equal(new long[] { 2, 3 }, Ids("SELECT id FROM renta"));
            Assert.Equal(new long[] { 4, 6 }, Ids("SELECT id_casa FROM permuta"));
            // The expired action is reported through progress with this exact text.
            Assert.Contains("Acción vencida ID: 7", mensajes);

            // una acción de una casa que no está no se calla: Updater la anota en el log
            Assert.Throws<KeyNotFoundException>(() => Master_Manager.GetActionSyncManager().loadData(new[] {
                new AccionDTO { id = 8, id_tipo_accion = 1, id_casas = new long[] { 99 }, fecha_vencimiento = DateTime.Today.AddDays(30) } }));
        }

        [Fact]
        public void Las_casas_con_decimales_se_guardan_tambien_con_coma_decimal()
        {
            BasesDeDatos.AbrirNuevas();
            CasaDTO casa = Casa(1, string.Empty);
            casa.latituded = 23.13;
            casa.superficie = 85.5;
            casa.dormitorios = 2.5;
            System.Globalization.CultureInfo cultura = System.Threading.Thread.CurrentThread.CurrentCulture;
            // es-ES writes decimals with a comma, so storing 23.13, 85.5 and 2.5 under it checks
            // that the values survive the culture. The finally block restores the previous culture
            // so later tests are unaffected.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("es-ES");
            try
            {
                Master_Manager.CasaManager.loadData(new[] { casa });
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = cultura;
            }
            // Single fails unless exactly one house 1 is read back.
            CasaDTO leida = Master_Manager.CasaManager.GetData(1).Single();
            Assert.Equal(new[] { 23.13, 85.5, 2.5 }, new[] { leida.latituded, leida.superficie, leida.dormitorios });
        }

        [Fact]
        public void Las_fotos_repetidas_de_una_casa_se_quitan_y_quedan_la_portada_y_una_de_cada_nombre()
        {
            BasesDeDatos.AbrirNuevas();
            // House 1 gets cover a.jpg, b.jpg twice and o'c.jpg, whose quote is doubled for SQL.
            // House 2 gets its own b.jpg.
            Master_Manager.DataBase.set_Query("INSERT INTO foto (id_casa, portada, nombre, foto) VALUES (1, 1, 'a.jpg', x'FFD8'), (1, 0, 'b.jpg', x'FFD8'), "
                + "(1, 0, 'b.jpg', x'FFD8'), (1, 0, 'o''c.jpg', x'FFD8'), (2, 0, 'b.jpg', x'FFD8')");

            Master_Manager.FotosManager.RemoveFotoNameFromCasaList();

            var filas = Master_Manager.DataBase.LoadData("SELECT id_casa, nombre FROM foto ORDER BY id").Rows.Cast<System.Data.DataRow>();
            // Only the second b.jpg of house 1 is removed. The same name on house 2 stays, and so
            // does the name with a quote. Rows are read in id order.
            Assert.Equal(new[] { "1 a.jpg", "1 b.jpg", "1 o'c.jpg", "2 b.jpg" }, filas.Select(r => r[0] + " " + r[1]));
        }

        [Fact]
        public void La_limpieza_y_la_retencion_finales_tratan_las_inspecciones_que_les_tocan()
        {
            BasesDeDatos.AbrirNuevas();
            // Inspection 1 has no agent and inspection 2 has 'ANA'. Refresh is expected to keep
            // only 2.
            Master_Manager.DataBase.set_Query("INSERT INTO inspections (file_index, file_index_start, file_index_end, ADM_CPO_AGENT) VALUES (1, 0, 0, NULL), (2, 0, 0, 'ANA')");
            Master_Manager.GetDatabaseCleanup().Refresh();
            Assert.Equal(new long[] { 2 }, Ids("SELECT file_index FROM inspections"));

            // File 2 was closed 30 days ago and file 3 today, both with estado_actual 1. Dates go
            // through the engine's own database date format.
            Master_Manager.DataBase.set_Query("INSERT INTO inspections_commerce (file_index, fecha_cierre, estado_actual) VALUES (2, '"
                + Utils.ConvertDateTimeToDateBD(DateTime.Today.AddDays(-30)) + "', 1), (3, '" + Utils.ConvertDateTimeToDateBD(DateTime.Today) + "', 1)");
            Master_Manager.GetRetentionManager().ApplyRetentionWindow();
            // Only the older closure is marked Synced, and the matching inspections row is marked
            // too. Today's closure is left unmarked.
            Assert.Equal(new long[] { 2 }, Ids("SELECT file_index FROM inspections_commerce WHERE Synced = 1"));
            Assert.Equal(new long[] { 2 }, Ids("SELECT file_index FROM inspections WHERE Synced = 1"));
        }

        [Fact]
        public void Una_visita_virtual_se_descarga_se_guarda_y_se_lee()
        {
            Motor.SinContextoDeXunit();
            BasesDeDatos.AbrirNuevas();
            // House 1 names a virtual visit and house 2 has none, so only house 1 should get a
            // download.
            Master_Manager.CasaManager.loadData(new[] { Casa(1, "vedado.jpg"), Casa(2, string.Empty) });

            NuevoUpdater(new List<string>()).DownloadVirtualVisits();

            VisitaVirtualDTO visita = Master_Manager.VisitaVirtualManager.GetData(1);
            Assert.Equal("vedado.jpg", visita.nombre);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, visita.visita.Take(2));
            // A house without a visit name has no stored visit, so GetData returns null.
            Assert.Null(Master_Manager.VisitaVirtualManager.GetData(2));
            // The visita_virtual flag is set on house 1 only.
            Assert.Equal(new long[] { 1 }, Ids("SELECT id FROM casa WHERE visita_virtual = 1"));
        }

        [Fact]
        public void Las_comprobaciones_de_conexion_dependen_del_servidor()
        {
            // Both checks go through the default proxy, so they pass while the test server
            // answers. They fail after Desconectar; the next test's constructor reconnects.
            Assert.True(Updater.CheckIfDorleVanConnection());
            Assert.True(Updater.CheckIfInternetConnection());

            ServidorDePrueba.Desconectar();
            Assert.False(Updater.CheckIfDorleVanConnection());
            Assert.False(Updater.CheckIfInternetConnection());
        }

        [Fact]
        public void Sin_servidor_la_actualizacion_termina_con_error_de_conexion()
        {
            Motor.SinContextoDeXunit();
            BasesDeDatos.AbrirNuevas();
            // The proxy is cut before the update starts, so the first request already fails.
            ServidorDePrueba.Desconectar();
            Updater u = NuevoUpdater(new List<string>());

            // The update reports failure, FinalResult is ConnetionError, and nothing is written to
            // the province table.
            Assert.False(u.UpdateByInternet());
            Assert.Equal(FinalResult.ConnetionError, u.FinalResult);
            Assert.Empty(Master_Manager.ProvinciaManager.loadIdFromDB());
        }

        [Fact]
        public void Con_otra_version_de_base_de_datos_no_se_actualiza()
        {
            Motor.SinContextoDeXunit();
            BasesDeDatos.AbrirNuevas();
            // Points the configured database-version URI at the stub with a version=1.5 query. The
            // update must then stop with DataBaseErrorVersion before loading any list.
            Master_Manager.ConfiguracionManager.set_("uri_version_bd", "/version_bd.txt?version=1.5");
            Updater u = NuevoUpdater(new List<string>());

            Assert.False(u.UpdateByInternet());
            Assert.Equal(FinalResult.DataBaseErrorVersion, u.FinalResult);
            Assert.Empty(Master_Manager.ProvinciaManager.loadIdFromDB());
        }

        [Fact]
        public void La_actualizacion_en_segundo_plano_carga_las_listas()
        {
            Motor.SinContextoDeXunit();
            BasesDeDatos.AbrirNuevas();
            ElriTo.Connection.AsyncUpdater a = new ElriTo.Connection.AsyncUpdater();

            a.Update();
            // Polls every 100 ms while Updating is true, for at most 600 rounds, about 60 s. The
            // assertions afterwards catch a timeout.
            for (int i = 0; i < 600 && a.Updating; i++)
                System.Threading.Thread.Sleep(100);

            Assert.False(a.Updating);
            Assert.True(a.Inicialized);
            Assert.Equal(new long[] { 1, 2 }, Master_Manager.ProvinciaManager.loadIdFromDB().OrderBy(x => x));

            // la de prueba actualiza una vez tras otra
            ElriTo.Connection.AsyncUpdaterTest prueba = new ElriTo.Connection.AsyncUpdaterTest();
            // The test updater must be initialized with Inicilize, as spelled, before Update.
            // Updating is expected to be false right after the second call, with no waiting.
            prueba.Inicilize();
            prueba.Update();
            prueba.Update();
            Assert.False(prueba.Updating);
        }

        [Fact]
        public void El_monitor_parado_y_vuelto_a_arrancar_avisa_desde_un_solo_hilo()
        {
            Motor.SinContextoDeXunit();
            ConnectionMonitor monitor = new ConnectionMonitor();
            int avisos = 0;
            // Interlocked because the handler runs on the monitor's thread while this thread reads
            // the count.
            monitor.AddStatusChanged((s, e) => System.Threading.Interlocked.Increment(ref avisos));
            monitor.Start();
            // Waits up to 200 × 50 ms = 10 s for the first notification.
            for (int i = 0; i < 200 && avisos < 1; i++) System.Threading.Thread.Sleep(50);
            monitor.Stop();
            // After Stop and Start, a second notification is expected from the restarted monitor.
            monitor.Start();
            for (int i = 0; i < 200 && avisos < 2; i++) System.Threading.Thread.Sleep(50);

            // a los 10 s solo el hilo nuevo vuelve a comprobar la conexion
            for (int i = 0; i < 300 && avisos < 3; i++) System.Threading.Thread.Sleep(50);
            // One more second after the third notification gives a thread still running from
            // before Stop time to add a fourth. The count must be exactly 3.
            System.Threading.Thread.Sleep(1000);
            monitor.Stop();
            Assert.Equal(3, avisos);
        }
    }
}
