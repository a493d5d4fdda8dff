/*
 * Tests the DorleVanTV export against data loaded straight into the managers: the text lines it
 * builds for a sale and an exchange search result, the background Create pass with its progress
 * events and busy guard, and the mail settings the sending code reads. Each test opens fresh
 * databases first, then CargarCasas loads a province, a municipality, two houses and two actions
 * in that order. Create works in the background, so the tests poll IsWorking and a progress
 * counter with bounded sleeps rather than waiting on a signal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SolraRix.DorleVanTV;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using Xunit;

namespace SolraRix.Tests
{
    /// <summary>
    /// Shares the "Motor" collection so it never runs alongside the other tests that reset
    /// Master_Manager's databases.
    /// </summary>
    [Collection("Motor")]
    public class TVCorreoTests
    {
        /// <summary>
        /// Una casa en venta y otra en permuta, cargadas por los pasos del motor (como Updater.actualizarAcciones).
        /// Cumplidas (vendida y permutada): el TV no les hace imagen, y asi no lee la portada (FotoDTO, tipo WPF).
        /// </summary>
        static void CargarCasas(bool cumplidas)
        {
            // Both actions expire 30 days from today, so the searches below still treat them as
            // current.
            DateTime vence = DateTime.Today.AddDays(30);
            Master_Manager.ProvinciaManager.loadData(new[] { new ProvinciaDTO { id = 1, nombre = "La Habana" } });
            Master_Manager.MunicipioManager.loadData(new[] { new MunicipioDTO { id = 2, nombre = "Playa", id_provincia = 1 } });
            Master_Manager.CasaManager.loadData(new[] { Casa(10), Casa(11) });
            Master_Manager.GetActionSyncManager().loadData(new[]
            {
                new AccionDTO { id = 100, id_tipo_accion = 1, id_casas = new long[] { 10 }, precio = 25000, descripcion = "Se vende", accion_cumplida = cumplidas, fecha_vencimiento = vence },
                new AccionDTO { id = 101, id_tipo_accion = 2, id_casas = new long[] { 11 }, condicion = "Por dos apartamentos", descripcion = "Se permuta", accion_cumplida = cumplidas, fecha_vencimiento = vence },
            });
        }

        /// <summary>
        /// Both houses share every field but the id, so the two expected line lists below differ
        /// only in the reference and the operation lines; the extra and action arrays are empty
        /// rather than null.
        /// </summary>
        static CasaDTO Casa(long id)
        {
            return new CasaDTO { id = id, id_provincia = 1, id_municipio = 2, dormitorios = 3, bannos = 2, superficie = 120,
                                 id_extras = new long[0], id_acciones_asociadas = new long[0] };
        }

        static TV_arg Argumentos(string carpeta, params Info[] info)
        {
            // With no Info values passed, the list is empty, which is how the Create tests ask for
            // no text lines at all.
            TV_arg args = new TV_arg(carpeta);
            args.Info = new List<Info>(info);
            return args;
        }

        [Fact]
        public void GetStringsInBusquedaResult_da_las_lineas_que_pide_el_TV()
        {
            BasesDeDatos.AbrirNuevas();
            CargarCasas(false);
            // Nine Info values are requested but each result gives seven lines: piso and localidad
            // produce nothing for these houses, and precio_condicion gives the price for the sale
            // and the condition for the exchange.
            TV_arg args = Argumentos(Path.GetTempPath(), Info.ref_number, Info.cuartos_Banos, Info.superficie, Info.piso, Info.localidad,
                                     Info.provincia, Info.municipio, Info.precio_condicion, Info.descripcion_operacion);

            BusquedaVentaResultDTO[] ventas = Master_Manager.BusquedaVentaManager.SearchVentas(new BusquedaVentaDTO(), false);
            BusquedaPermutaResultDTO[] permutas = Master_Manager.BusquedaPermutaManager.SearchPermutas(new BusquedaPermutaDTO(), false);

            // Traced for house 10: dormitorios 3 and bannos 2 give "Cuartos: 3 - Banos: 2",
            // superficie 120 gives "Superficie: 120 m2", and the sale price 25000 gives "Precio:
            // 25000".
            Assert.Equal(new[] { "Ref: 10", "Cuartos: 3 - Banos: 2", "Superficie: 120 m2", "La Habana", "Playa", "Precio: 25000", "Se vende" },
                         DorleVanTV.DorleVanTV.GetStringsInBusquedaResult(Assert.Single(ventas), args));
            Assert.Equal(new[] { "Ref: 11", "Cuartos: 3 - Banos: 2", "Superficie: 120 m2", "La Habana", "Playa", "Condicion: Por dos apartamentos", "Se permuta" },
                         DorleVanTV.DorleVanTV.GetStringsInBusquedaResult(Assert.Single(permutas), args));
        }

        [Fact]
        public void Create_rehace_la_carpeta_DorleVan_y_no_deja_crear_mientras_trabaja()
        {
            Motor.SinContextoDeXunit();
            BasesDeDatos.AbrirNuevas();
            CargarCasas(true);
            string carpeta = BasesDeDatos.CarpetaNueva();
            // A file from an earlier pass is left inside the output tree; it must be gone
            // afterwards, showing that Create rebuilds the whole folder instead of adding to it.
            string vieja = Path.Combine(carpeta, "DorleVan", "venta", "La Habana", "Playa", "9.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(vieja));
            File.WriteAllText(vieja, "imagen de un pase anterior");

            DorleVanTV.DorleVanTV tv = new DorleVanTV.DorleVanTV();
            int avisos = 0;
            // The counter is incremented with Interlocked because the event may be raised from the
            // worker thread while the test thread reads it.
            tv.ReportProgress += (s, e) => Interlocked.Increment(ref avisos);
            tv.Create(Argumentos(carpeta));
            // The second call comes straight after the first, while the pass is still running, and
            // must be refused instead of starting a second one.
            Assert.Throws<InvalidOperationException>(() => tv.Create(Argumentos(carpeta)));

            // Waits up to 200 times 50 ms for the pass to finish, then up to another 5 seconds for
            // the last progress reports to arrive.
            for (int i = 0; i < 200 && tv.IsWorking; i++) Thread.Sleep(50);
            for (int i = 0; i < 100 && avisos < 2; i++) Thread.Sleep(50);
            Assert.False(tv.IsWorking);
            Assert.True(tv.Complete);
            Assert.True(avisos >= 2);
            Assert.False(File.Exists(vieja));
            Assert.True(Directory.Exists(Path.Combine(carpeta, "DorleVan")));
        }

        [Fact]
        public void Create_no_da_por_completo_el_pase_si_no_puede_crear_la_carpeta_DorleVan()
        {
            Motor.SinContextoDeXunit();
            BasesDeDatos.AbrirNuevas();
            CargarCasas(true);
            string carpeta = BasesDeDatos.CarpetaNueva();
            // A plain file with the folder's name makes creating the DorleVan directory fail, so
            // the pass ends without Complete being set.
            File.WriteAllText(Path.Combine(carpeta, "DorleVan"), "un fichero con el nombre de la carpeta");

            DorleVanTV.DorleVanTV tv = new DorleVanTV.DorleVanTV();
            tv.Create(Argumentos(carpeta));

            for (int i = 0; i < 200 && tv.IsWorking; i++) Thread.Sleep(50);
            Assert.False(tv.IsWorking);
            Assert.False(tv.Complete);
        }

        // El envio por correo (DownUpLoadDTO, con campo WPF) no corre aqui: se prueban los ajustes que lee, como los lee.
        [Fact]
        public void Los_ajustes_del_correo_se_leen_como_los_usa_el_envio()
        {
            BasesDeDatos.AbrirNuevas();
            // Setting names are looked up through StringResources by numeric id, then read from
            // the config database the same way the sending code reads them.
            Func<int, string> ajuste = id => Master_Manager.ConfiguracionManager.get_(StringResources.GetString(id));

            Assert.NotEmpty(ajuste(-114110358));
            // The MailAddress constructor throws on a malformed address, so these checks pass only
            // if both stored addresses parse.
            Assert.NotNull(new System.Net.Mail.MailAddress(ajuste(-114110351)));
            Assert.NotNull(new System.Net.Mail.MailAddress(ajuste(-114108543)));
            Assert.NotEmpty(ajuste(-114108513));
            // int.Parse and bool.Parse throw on text that is not a number or a boolean, so these
            // also check the stored format, not just the value.
            Assert.Equal(587, int.Parse(ajuste(-114108510)));
            Assert.True(bool.Parse(ajuste(-114108432)));
        }
    }
}
