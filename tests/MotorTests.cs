/*
 * Tests of the engine's startup against real temporary folders: opening the three encrypted
 * databases, rejecting a wrong password, the licence check, the settings store and the background
 * log writer. Each test prepares databases through the BasesDeDatos helpers and then reads and
 * writes through the static Master_Manager, so the managers are fetched again after every reopen.
 * The shared "Motor" collection keeps xUnit from running these tests in parallel with the other
 * classes that touch the same static state.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Threading;
using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using Xunit;

namespace SolraRix.Tests
{
    /// <summary>
    /// Arranque del motor (J1), licencia (J2), configuración (J9) y logs (J16).
    /// </summary>
    [Collection("Motor")]
    public class MotorTests
    {
        /// <summary>
        /// Tells an encrypted database from a plain one by its first 15 bytes, which a plain SQLite
        /// file fills with its format header text.
        /// </summary>
        static bool EstaCifrada(string path)
        {
            byte[] cabecera = new byte[15];
            using (FileStream f = File.OpenRead(path))
                f.Read(cabecera, 0, cabecera.Length);
            // The count returned by Read is ignored, so a file shorter than 15 bytes leaves zeros
            // in the buffer and still counts as encrypted; an empty file returns true.
            return Encoding.ASCII.GetString(cabecera) != "SQLite format 3";
        }

        [Fact]
        public void Abrir_crea_las_tres_bases_cifradas_y_al_reabrir_conserva_los_datos()
        {
            string carpeta = BasesDeDatos.CarpetaNueva();
            string path = BasesDeDatos.Abrir(carpeta);

            foreach (string nombre in new[] { "oasis.bd", "config.bd", "fav.bd" })
                Assert.True(EstaCifrada(Path.Combine(carpeta, nombre)), nombre);
            // A brand-new favourites database must open with the favorito table present and empty;
            // a missing table would throw here instead.
            Assert.Equal(0, Master_Manager.DataBaseFav.LoadData("SELECT * FROM favorito").Rows.Count);
            Master_Manager.ProvinciaManager.loadData(new[] { new ProvinciaDTO { id = 3, nombre = "La Habana" } });

            // Opening the same folder a second time must keep the province written above rather
            // than recreating the files.
            BasesDeDatos.Abrir(carpeta);

            Assert.Equal(path, Master_Manager.DataBase.Path);
            ProvinciaDTO[] provincias = Master_Manager.ProvinciaManager.GetData();
            Assert.Single(provincias);
            Assert.Equal("La Habana", provincias[0].nombre);
            // The config database comes with a default domain setting already seeded, readable
            // without any prior set_.
            Assert.Equal("www.listings-host.example", Master_Manager.ConfiguracionManager.get_("domain"));
        }

        [Fact]
        public void Una_contrasenna_equivocada_no_abre_las_bases()
        {
            string path = BasesDeDatos.AbrirNuevas();

            // The files were created with the helper's own password, so opening them with any
            // other key must fail inside SQLite rather than return an empty database.
            Assert.Throws<SQLiteException>(() => Master_Manager.InitializeDatabases(path, "otra contraseña"));
        }

        [Fact]
        public void LoadLog_fuera_del_anfitrion_no_abre_nada()
        {
            string path = Path.Combine(BasesDeDatos.CarpetaNueva(), "oasis.bd");

            global::SolraRix.SolraRix.LoadLog(path);

            // The log path points into an empty new folder, so any file here would mean LoadLog
            // created a database it should not have.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void Sin_la_clave_de_licencia_el_motor_queda_sin_licencia()
        {
            global::SolraRix.SolraRix.JustDoit();

            // Without the key, JustDoit must not leave the extra executable in the working
            // directory and must leave MaybeDoit false.
            Assert.False(File.Exists(Path.Combine(Environment.CurrentDirectory, "DF.exe")));
            Assert.False(global::SolraRix.SolraRix.MaybeDoit);
        }

        [Fact]
        public void Los_ajustes_guardados_se_leen_al_reabrir()
        {
            string carpeta = BasesDeDatos.CarpetaNueva();
            BasesDeDatos.Abrir(carpeta);
            ConfiguracionManager c = Master_Manager.ConfiguracionManager;
            Assert.Equal("Maximized", c.get_window_state());
            Assert.Equal(50, c.get_max_properties_to_show());
            // Every one of these defaults must be a non-empty string on a fresh config database.
            foreach (string valor in new[] { c.get_last_view_mode(), c.get_last_operation(), c.get_facebook(), c.get_tweeter(),
                                             c.get_dorlevan(), c.get_youtube(), c.get_contact_mail(), c.get_contact_phone() })
                Assert.NotEqual(string.Empty, valor);

            c.set_window_state_minimized();
            c.set_last_view_mode("mapa");
            c.set_last_operation("renta");
            c.set_max_properties_to_show(120);
            c.set_("domain", "otro.listings-host.example");
            c.set_("clave_nueva", "valor nuevo");

            BasesDeDatos.Abrir(carpeta);
            // The manager is fetched again after reopening so the checks go through the instance
            // Master_Manager now holds, proving the values came from disk.
            c = Master_Manager.ConfiguracionManager;
            Assert.Equal("Minimized", c.get_window_state());
            Assert.Equal("mapa", c.get_last_view_mode());
            Assert.Equal("renta", c.get_last_operation());
            Assert.Equal(120, c.get_max_properties_to_show());
            Assert.Equal("otro.listings-host.example", c.get_("domain"));
            Assert.Equal("valor nuevo", c.get_("clave_nueva"));
            // A key that was never set reads as an empty string, not null and not an exception.
            Assert.Equal(string.Empty, c.get_("clave_que_no_existe"));
        }

        [Fact]
        public void Sin_estado_de_ventana_se_guarda_maximizada()
        {
            BasesDeDatos.AbrirNuevas();
            ConfiguracionManager c = Master_Manager.ConfiguracionManager;
            // Clearing the stored state makes get_window_state fall back to Maximized, and the
            // next line shows that fallback is also written back to the store.
            c.set_("window_state", string.Empty);

            Assert.Equal("Maximized", c.get_window_state());
            Assert.Equal("Maximized", c.get_("window_state"));
        }

        [Fact]
        public void Add_Log_y_Add_ReportLog_escriben_en_la_base_de_logs_cifrada()
        {
            // The "N" format gives 32 hex digits with no hyphens or quotes, so the marker can be
            // pasted into the SQL literals below and still match only this run's rows.
            string marca = Guid.NewGuid().ToString("N");
            Utils.Logs.Add_Log("log " + marca);
            Utils.Logs.Add_ReportLog("reporte " + marca, "MotorTests");

            // The log database sits beside the running executable, named by the first command-line
            // argument, not in the test's temporary folder.
            string pathLogs = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]) + Path.DirectorySeparatorChar + ".environment.debug.log";
            DataBase logs = new DataBase();
            // The rows are only readable if this key matches the one the log writer used, so a
            // successful read also checks that key.
            logs.Inicialize(pathLogs, Math.Pow(2, 30).ToString());
            int aplicacion = 0, reportes = 0;
            // The logs are written on another thread, so this polls up to 100 times at 100 ms,
            // about 10 seconds in total, stopping as soon as both rows are found.
            for (int i = 0; i < 100 && (aplicacion == 0 || reportes == 0); i++)
            {
                Thread.Sleep(100);
                try
                {
                    aplicacion = logs.LoadData("SELECT Time FROM AplicacionLogs WHERE Log = 'log " + marca + "'").Rows.Count;
                    reportes = logs.LoadData("SELECT Time FROM ReportesLogs WHERE LogClase = 'MotorTests' AND Log = 'reporte " + marca + "'").Rows.Count;
                }
                catch (SQLiteException) { } // el hilo de los logs aún no ha creado sus tablas
            }

            Assert.Equal(1, aplicacion);
            Assert.Equal(1, reportes);
            Assert.True(EstaCifrada(pathLogs));
        }
    }
}
