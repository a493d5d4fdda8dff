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
        internal readonly string Proxy;
        internal readonly string Raiz;
        readonly Process propio;

        public ServidorDePrueba()
        {
            string dir = Path.GetDirectoryName(typeof(ServidorDePrueba).Assembly.Location);
            while (dir != null && !File.Exists(Path.Combine(dir, "stubs", "servidor.py")))
                dir = Path.GetDirectoryName(dir);
            Raiz = dir;

            Proxy = Environment.GetEnvironmentVariable("http_proxy");
            if (string.IsNullOrEmpty(Proxy))
            {
                propio = Process.Start(new ProcessStartInfo("python3", "stubs/servidor.py --puerto 0")
                {
                    WorkingDirectory = Raiz,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                });
                // "servidor de prueba en http://127.0.0.1:PUERTO (use http_proxy=...)"
                string linea = propio.StandardOutput.ReadLine();
                Proxy = linea.Split(' ')[4];
            }
            Conectar();
        }

        internal void Conectar()
        {
            WebRequest.DefaultWebProxy = new WebProxy(Proxy);
        }

        /// <summary>Un proxy donde no escucha nadie: el servidor de la empresa no contesta.</summary>
        internal static void Desconectar()
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
        }

        internal string EscribirFichero()
        {
            string path = Path.Combine(BasesDeDatos.CarpetaNueva(), "servidor.txt");
            Process p = Process.Start(new ProcessStartInfo("python3", "stubs/servidor.py --fichero \"" + path + "\"")
            {
                WorkingDirectory = Raiz,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return path;
        }

        public void Dispose()
        {
            if (propio != null && !propio.HasExited)
                propio.Kill();
        }
    }

    [Collection("Motor")]
    public class ActualizacionTests : IClassFixture<ServidorDePrueba>
    {
        readonly ServidorDePrueba servidor;

        public ActualizacionTests(ServidorDePrueba servidor)
        {
            this.servidor = servidor;
            servidor.Conectar();
        }

        static Updater NuevoUpdater(List<string> mensajes)
        {
            Updater u = new Updater();
            u.DownloadsResources = DownloadsResources.None;
            u.DownloadProgress += (s, e) => { lock (mensajes) mensajes.Add(e.Description); };
            return u;
        }

        [Fact]
        public void Depurar()
        {
            BasesDeDatos.AbrirNuevas();
            string t = new WebClient().DownloadString("http://www.listings-host.example/actualizacion?init=2019-4-20&end=2019-10-17&random=2087041831");
            string d = Utils.DecodeText(t);
            Console.WriteLine(d);
            Type jv = Assembly.Load(typeof(Updater).Assembly.GetReferencedAssemblies().First(a => a.Name == "System.Json")).GetType("System.Json.JsonValue");
            try { jv.GetMethod("Parse").Invoke(null, new object[] { d }); } catch (Exception e) { Console.WriteLine(e.InnerException); }
        }

        [Fact]
        public void Actualizar_por_internet_carga_las_listas_y_pide_todas_las_fechas()
        {
            Motor.SinContextoDeXunit();
            BasesDeDatos.AbrirNuevas();
            List<string> mensajes = new List<string>();
            Updater u = NuevoUpdater(mensajes);

            Exception wpf = Record.Exception(() => u.UpdateByInternet());
            foreach (string m in mensajes) Console.WriteLine("progreso: " + m);
            Console.WriteLine("se detiene en: " + (wpf == null ? "(nada)" : wpf.GetType().Name + ": " + wpf.Message));

            Assert.Equal(new long[] { 1, 2 }, Master_Manager.ProvinciaManager.loadIdFromDB().OrderBy(x => x));
            Assert.Equal(new long[] { 10, 11, 20 }, Master_Manager.MunicipioManager.loadIdFromDB().OrderBy(x => x));
            Assert.Equal(new long[] { 100, 101, 200 }, Master_Manager.LocalidadManager.loadIdFromDB().OrderBy(x => x));
            Assert.Equal(new long[] { 1, 2 }, Master_Manager.TipoCocinaManager.loadIdFromDB().OrderBy(x => x));
            Assert.False(Master_Manager.ActualizacionManager.GetInicialStateBD());
            Assert.Contains("100%", mensajes);
            Assert.Equal(FinalResult.OK, u.FinalResult);
        }
    }
}
