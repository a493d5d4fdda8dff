using System;
using System.IO;
using System.Threading;
using SolraRix.Model.Managers;
using Xunit;

// Master_Manager guarda las bases de datos en campos estáticos: las pruebas no corren en paralelo.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolraRix.Tests
{
    /// <summary>
    /// Colección de las pruebas del motor. Los BackgroundWorker que se arrancan dentro de una prueba
    /// se cuentan como operaciones pendientes del SynchronizationContext de xunit, que espera a que
    /// terminen; el de Utils.Logs no termina nunca, así que se arranca aquí, fuera de las pruebas.
    /// </summary>
    [CollectionDefinition("Motor")]
    public class Motor : ICollectionFixture<Motor>
    {
        public Motor()
        {
            // Turning logging on here, in the collection fixture, means the log worker starts
            // outside any single test's SynchronizationContext.
            Utils.Logs.Activated = true;
        }

        /// <summary>
        /// Para las pruebas que arrancan hilos del motor que no terminan (Updater, AsyncUpdater, ...).
        /// </summary>
        internal static void SinContextoDeXunit()
        {
            // This only affects the calling thread. Without it, BackgroundWorker operations
            // started later count as pending for xunit, and a worker that never finishes keeps the
            // test waiting.
            SynchronizationContext.SetSynchronizationContext(null);
        }
    }

    /// <summary>
    /// Abre las bases de datos del motor en una carpeta temporal, como hace LoadLog en el anfitrión.
    /// </summary>
    internal static class BasesDeDatos
    {
        internal static string CarpetaNueva()
        {
            // A new GUID-named folder per call means every test starts from empty databases, with
            // no files left by another test.
            string carpeta = Path.Combine(Path.GetTempPath(), "solrarix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(carpeta);
            return carpeta;
        }

        internal static string Abrir(string carpeta)
        {
            string path = Path.Combine(carpeta, "oasis.bd");
            // InitializeDatabases replaces the static databases in Master_Manager. Each call
            // switches every manager to the databases in this folder.
            Master_Manager.InitializeDatabases(path, global::SolraRix.SolraRix.BuildLogSignature());
            return path;
        }

        internal static string AbrirNuevas()
        {
            return Abrir(CarpetaNueva());
        }
    }
}
