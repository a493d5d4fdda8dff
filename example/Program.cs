/*
 * Runs the engine's jobs once from a console host and prints each result. It opens the database in
 * the folder given as the only argument, checks the license, tests the connections and tries an
 * Internet update, then runs sale, rent and swap searches, marks a favourite, writes a setting and
 * prints statistics. These steps share static state held by Master_Manager and the engine. The
 * database must therefore load first, and the sale order chosen before the last sale search also
 * applies to any later sale search.
 */
using System;
using SolraRix.Connection;
using SolraRix.Controller;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using Motor = global::SolraRix.SolraRix;

namespace Visual_Habana_OasisWPF
{
    /// <summary>
    /// Ejemplo del anfitrión (el front end WPF): llama a los trabajos del motor e imprime lo que devuelven.
    /// Uso: Visual_Habana_OasisWPF.exe CARPETA_DE_DATOS
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Exactly one argument is required; otherwise the usage text is printed and the
            // process exits with code 1, so args[0] below is always present.
            if (args.Length != 1)
            {
                Console.WriteLine("Uso: Visual_Habana_OasisWPF.exe CARPETA_DE_DATOS");
                Environment.Exit(1);
            }
            string carpeta = args[0];
            // CreateDirectory does nothing when the folder already exists, so the database path
            // built below always has a parent folder.
            System.IO.Directory.CreateDirectory(carpeta);

            #region Bases de datos y licencia
            // Loading the database comes first because the searches, favourites, settings and
            // statistics below all go through Master_Manager; the next line reports whether its
            // DataBase was set.
            Motor.LoadLog(carpeta + "/oasis.bd");
            Console.WriteLine("Bases de datos abiertas: " + (Master_Manager.DataBase != null) + " (" + carpeta + "/oasis.bd)");

            // JustDoit runs before MaybeDoit is read; the message adds the no-license note only
            // when MaybeDoit is false.
            Motor.JustDoit();
            Console.WriteLine("Licencia (MaybeDoit): " + Motor.MaybeDoit + (Motor.MaybeDoit ? "" : ", corre sin licencia"));
            #endregion

            #region Conexión y actualización
            Console.WriteLine("Conexión con el servidor: " + Updater.CheckIfDorleVanConnection());
            Console.WriteLine("Conexión a Internet: " + Updater.CheckIfInternetConnection());

            Updater updater = new Updater();
            // Sin imágenes ni visitas virtuales: sin licencia, pedirlas actualiza antes la publicidad, que usa tipos de WPF.
            updater.DownloadsResources = DownloadsResources.None;
            // Holds the description of the latest progress event, so both the result line and the
            // catch block can name the last step reached; it stays empty if no event fired.
            string ultimo = "";
            updater.DownloadProgress += delegate (object sender, TaskProgressEventHandle e)
            {
                ultimo = e.Description;
                Console.WriteLine("  [" + e.Value + "/" + e.Maximum + "] " + e.Description);
            };
            Console.WriteLine("Actualizando por Internet...");
            // Any exception from the update is caught and printed, so the program still goes on to
            // the searches.
            try
            {
                bool actualizado = updater.UpdateByInternet();
                Console.WriteLine("Actualización: " + actualizado + " (" + updater.FinalResult + "), último paso: " + ultimo);
            }
            catch (Exception ex)
            {
                // Bajo Mono la actualización se detiene en el primer paso con tipos de WPF.
                Console.WriteLine("Actualización detenida tras \"" + ultimo + "\": " + ex.GetType().Name + ": " + ex.Message);
            }
            #endregion

            #region Búsquedas
            BusquedaVenta venta = new BusquedaVenta();
            // Limits results to a price of at most 200000 and at least one room; the rent and swap
            // searches below set no filters.
            venta.Set_Precio_max(200000);
            venta.Set_Habitaciones_min(1);
            BusquedaVentaResultDTO[] ventas = venta.Busca();
            Console.WriteLine("Ventas (precio <= 200000, 1 habitación o más): " + ventas.Length);
            foreach (BusquedaVentaResultDTO r in ventas)
                Console.WriteLine("  casa " + r.casa.id + ": " + r.Provincia + ", " + r.Municipio + ", " + r.Precio);

            BusquedaRentaResultDTO[] rentas = new BusquedaRenta().Busca();
            Console.WriteLine("Rentas: " + rentas.Length);
            foreach (BusquedaRentaResultDTO r in rentas)
                Console.WriteLine("  casa " + r.casa.id + ": " + r.Provincia + ", " + r.Municipio + ", " + r.Precio);

            BusquedaPermutaResultDTO[] permutas = new BusquedaPermuta().Busca();
            Console.WriteLine("Permutas: " + permutas.Length);
            foreach (BusquedaPermutaResultDTO r in permutas)
                Console.WriteLine("  casa " + r.casa.id + ": " + r.Provincia + ", " + r.Municipio);

            // Sets a shared ordering in Master_Manager rather than on a search object, so the new
            // BusquedaVenta on the next line returns sales by price from highest to lowest.
            Master_Manager.OrderByManager.Order_By_for_Venta(Order_By.Precio_mayor);
            BusquedaVentaResultDTO[] ordenadas = new BusquedaVenta().Busca();
            Console.WriteLine("Ventas por precio, de mayor a menor: " + ordenadas.Length);
            foreach (BusquedaVentaResultDTO r in ordenadas)
                Console.WriteLine("  casa " + r.casa.id + ": " + r.Precio);

            // A sum of zero means all three unfiltered or ordered searches returned nothing.
            if (ordenadas.Length + rentas.Length + permutas.Length == 0)
                Console.WriteLine("Las bases de datos no tienen casas todavía.");
            #endregion

            #region Favoritos
            if (ordenadas.Length > 0)
            {
                // The flag is set on the first result of the ordered search; the favourites query
                // below then reports what it returns after this change.
                ordenadas[0].Favorito = true;
                Console.WriteLine("Favorito marcado: casa " + ordenadas[0].casa.id + " -> " + ordenadas[0].Favorito);
            }
            else
                Console.WriteLine("No hay casa que marcar como favorito.");
            BusquedaVentaResultDTO[] favoritos = BusquedaFavoritos.Get_Favoritos_Venta();
            Console.WriteLine("Favoritos en venta: " + favoritos.Length);
            foreach (BusquedaVentaResultDTO r in favoritos)
                Console.WriteLine("  casa " + r.casa.id + ": " + r.Precio);
            #endregion

            #region Configuración
            // Prints the stored value, overwrites it with "renta" and reads it back, so the second
            // line shows the write.
            Console.WriteLine("Última operación guardada: \"" + Master_Manager.ConfiguracionManager.get_last_operation() + "\"");
            Master_Manager.ConfiguracionManager.set_last_operation("renta");
            Console.WriteLine("Última operación ahora: \"" + Master_Manager.ConfiguracionManager.get_last_operation() + "\"");
            #endregion

            #region Estadísticas
            // Uses the shared static instance; Get_estadisticas must run before its fields are
            // read, or they would not hold this run's counts.
            Estadisticas estadisticas = Estadisticas.Estadisticas_static;
            estadisticas.Get_estadisticas();
            Console.WriteLine("Estadísticas (provincias, municipios, localidades con casas):");
            Console.WriteLine("  venta: " + estadisticas.venta_Provincia + ", " + estadisticas.venta_Municipio + ", " + estadisticas.venta_Localidad);
            Console.WriteLine("  renta: " + estadisticas.renta_Provincia + ", " + estadisticas.renta_Municipio + ", " + estadisticas.renta_Localidad);
            Console.WriteLine("  permuta: " + estadisticas.permuta_Provincia + ", " + estadisticas.permuta_Municipio + ", " + estadisticas.permuta_Localidad);
            #endregion

            // El Updater y el registro de logs dejan hilos que no terminan.
            Environment.Exit(0);
        }
    }
}
