/*
 * Tests the search controllers for sales, rents and exchanges, the statistics and the managers
 * behind them. Every test that needs data starts from the same fixed set loaded by CargarDatos. A
 * search is configured by picking items from the Get_ lists and passing them to the Set_ methods,
 * then runs with Busca. Result order comes from OrderByManager, which is global. Tests that change
 * the order restore Default in finally, so later tests see the default order.
 */
using System;
using System.Linq;
using SolraRix.Controller;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using Xunit;

namespace SolraRix.Tests
{
    /// <summary>
    /// Shares the Motor collection, so these tests never run alongside other engine tests that use
    /// the static managers.
    /// </summary>
    [Collection("Motor")]
    public class BusquedaTests
    {
        /// <summary>
        /// Carga los datos como la actualización: listas, casas y acciones (venta 1, permuta 2, renta 3).
        /// </summary>
        static void CargarDatos()
        {
            // Fresh databases first, so no rows from earlier tests remain.
            BasesDeDatos.AbrirNuevas();
            Master_Manager.ProvinciaManager.loadData(new[] { Prov(1, "La Habana"), Prov(2, "Matanzas") });
            Master_Manager.MunicipioManager.loadData(new[] { Mun(10, "Plaza", 1), Mun(11, "Playa", 1), Mun(20, "Varadero", 2) });
            Master_Manager.LocalidadManager.loadData(new[] { Loc(100, "Vedado", 10), Loc(101, "Nuevo Vedado", 10), Loc(110, "Miramar", 11), Loc(200, "Varadero", 20) });
            Master_Manager.TipoCasaManager.loadData(new[] { new TipoCasaDTO { id = 1, nombre = "Casa" }, new TipoCasaDTO { id = 2, nombre = "Apartamento" } });
            Master_Manager.ServicioManager.loadData(new[] { new ServicioDTO { id = 1, nombre = "Desayuno" }, new ServicioDTO { id = 2, nombre = "Piscina" } });

            // Arguments: id, province, municipality, locality, bedrooms, bathrooms, area, house
            // type. Houses 1, 2, 5 and 6 lie in municipality 10, house 3 in 11 and house 4 in 20.
            Master_Manager.CasaManager.loadData(new[] {
                Casa(1, 1, 10, 100, 3, 2, 120, 1), Casa(2, 1, 10, 100, 2, 1, 80, 2), Casa(3, 1, 11, 110, 4, 3, 200, 1),
                Casa(4, 2, 20, 200, 2, 2, 90, 2), Casa(5, 1, 10, 101, 1, 1, 50, 2), Casa(6, 1, 10, 100, 3, 2, 100, 1) });

            // Sales (type 1): 11 for house 1 at 50000, 12 for house 2 at 30000, 13 for house 3 at
            // 90000, and 16 for house 6 at 70000, already sold. Rents (type 3): houses 2, 4 and 5.
            // Exchange 33 (type 2) covers houses 1, 3, 4 and 5.
            Master_Manager.GetActionSyncManager().loadData(new[] {
                Accion(11, 1, 50000, 1), Accion(12, 1, 30000, 2), Accion(13, 1, 90000, 3), Accion(16, 1, 70000, 6, true),
                Accion(22, 3, 500, 2, periodo: 30, servicios: new long[] { 1 }), Accion(24, 3, 40, 4, periodo: 1, servicios: new long[] { 2 }),
                Accion(25, 3, 300, 5, periodo: 30, servicios: new long[] { 1, 2 }),
                Accion(33, 2, 0, 3, casas: new long[] { 1, 3, 4, 5 }) });
        }

        static ProvinciaDTO Prov(long id, string nombre) { return new ProvinciaDTO { id = id, nombre = nombre }; }
        static MunicipioDTO Mun(long id, string nombre, long prov) { return new MunicipioDTO { id = id, nombre = nombre, id_provincia = prov }; }
        static LocalidadDTO Loc(long id, string nombre, long mun) { return new LocalidadDTO { id = id, nombre = nombre, id_municipio = mun }; }

        static CasaDTO Casa(long id, long prov, long mun, long loc, double dormitorios, int bannos, double superficie, long tipo)
        {
            return new CasaDTO
            {
                id = id, id_provincia = prov, id_municipio = mun, id_localidad = loc, dormitorios = dormitorios, bannos = bannos,
                superficie = superficie, id_tipo_casa = tipo, nombre = "Casa " + id, id_extras = new long[0], id_acciones_asociadas = new long[0]
            };
        }

        /// <summary>
        /// When casas is given it replaces the single house. Expiry is 30 days ahead, so no action
        /// counts as expired.
        /// </summary>
        static AccionDTO Accion(long id, long tipo, int precio, long casa, bool cumplida = false, int periodo = 0, long[] servicios = null, long[] casas = null)
        {
            return new AccionDTO
            {
                id = id, id_tipo_accion = tipo, precio = precio, id_casas = casas ?? new[] { casa }, accion_cumplida = cumplida,
                periodo = periodo, id_servicios = servicios, condicion = "Buena", fecha_vencimiento = DateTime.Today.AddDays(30)
            };
        }

        /// <summary>
        /// Keeps the search's own order, for tests that check ordering.
        /// </summary>
        static long[] Ids(BusquedaResultDTO[] res) { return res.Select(r => r.casa.id).ToArray(); }

        /// <summary>
        /// Sorted ids, for tests that check only which houses match.
        /// </summary>
        static long[] Ordenados(BusquedaResultDTO[] res) { return Ids(res).OrderBy(id => id).ToArray(); }

        /// <summary>
        /// Returns the very items from the list whose id is among ids, so any change to them acts
        /// on the list's objects.
        /// </summary>
        static Item_Seleccionable[] Elegir(Item_Seleccionable[] lista, params long[] ids) { return lista.Where(i => ids.Contains(i.id)).ToArray(); }

        [Fact]
        public void Busca_ventas_devuelve_las_casas_que_cumplen_los_criterios()
        {
            CargarDatos();
            var busqueda = new BusquedaVenta();
            busqueda.Set_Provincia(Elegir(busqueda.Get_Provincia(), 1));
            busqueda.Set_Municipio(Elegir(busqueda.Get_Municipio(), 10));
            busqueda.Set_Precio_min(40000);
            // Sales in municipality 10 are houses 1 (50000), 2 (30000) and 6 (sold). A minimum of
            // 40000 leaves only house 1.
            Assert.Equal(new long[] { 1 }, Ordenados(busqueda.Busca()));

            // marcado, el item sigue siendo el de la lista (Equals y GetHashCode)
            Item_Seleccionable marcada = Elegir(busqueda.Get_Provincia(), 1)[0];
            // Flipping selected must not change equality or hash, because a HashSet built from a
            // fresh Get_Provincia list must still find the item.
            marcada.selected = !marcada.selected;
            Assert.Contains(marcada, new System.Collections.Generic.HashSet<Item_Seleccionable>(busqueda.Get_Provincia()));

            busqueda.Mostrar_Vendidas = true;
            BusquedaVentaResultDTO[] res = busqueda.Busca();
            // With sold houses shown, house 6 at 70000 joins house 1. Sorted by id, res[0] is
            // house 1 in Plaza and Vedado.
            Assert.Equal(new long[] { 1, 6 }, Ordenados(res));
            Assert.Equal("Plaza", res[0].Municipio);
            Assert.Equal("Vedado", res[0].Localidad);
        }

        [Fact]
        public void Clone_copia_los_criterios_sin_compartirlos()
        {
            CargarDatos();
            var venta = new BusquedaVenta();
            venta.Set_Provincia(Elegir(venta.Get_Provincia(), 1));
            venta.Set_Precio_min(40000);
            BusquedaVenta copia = venta.Clone();
            // Province 1 with a minimum of 40000 gives house 1 (50000) and house 3 (90000); house
            // 6 is hidden as sold.
            Assert.Equal(new long[] { 1, 3 }, Ordenados(copia.Busca()));
            copia.Reset_Precio();
            // Resetting the copy's price leaves the original's minimum in force, so the result
            // stays 1 and 3.
            Assert.Equal(new long[] { 1, 3 }, Ordenados(venta.Busca()));

            var permuta = new BusquedaPermuta();
            permuta.Set_Superficie_min(100);
            permuta.Mostrar_Permutadas = true;
            BusquedaPermuta copiaPermuta = permuta.Clone();
            Assert.True(copiaPermuta.Mostrar_Permutadas);
            // Exchange houses with area of 100 or more are 1 (120) and 3 (200). The copy also
            // keeps Mostrar_Permutadas.
            Assert.Equal(new long[] { 1, 3 }, Ordenados(copiaPermuta.Busca()));
        }

        [Fact]
        public void Mostrar_nuevos_da_solo_las_ventas_nuevas_y_las_lee_como_nuevas()
        {
            CargarDatos();
            // A new sale on house 5, which has no sale in the fixed data.
            Master_Manager.BusquedaVentaManager.InsertVenta(new VentaDTO { id_casa = 5, precio = 1000, nuevo = true });
            BusquedaVentaResultDTO[] res = Master_Manager.BusquedaVentaManager.SearchVentas(new BusquedaVentaDTO { mostrar_nuevos = true }, false);
            Assert.Equal(new long[] { 5 }, Ordenados(res));
            // The flag is read back as new, not just used to filter.
            Assert.True(res[0].venta.nuevo);
        }

        [Fact]
        public void Busca_rentas_devuelve_las_casas_que_cumplen_los_criterios_con_su_periodo()
        {
            CargarDatos();
            var busqueda = new BusquedaRenta();
            busqueda.Set_Servicios(Elegir(busqueda.Get_Servicios(), 1));
            busqueda.Set_Precio_max(400);
            BusquedaRentaResultDTO[] res = busqueda.Busca();

            // Rents offering service 1 are 22 (house 2, 500) and 25 (house 5, 300). The 400 cap
            // leaves only house 5.
            Assert.Equal(new long[] { 5 }, Ordenados(res));
            Assert.Equal(300, res[0].Precio);
            Assert.Equal("Mensual", res[0].Periodo.nombre);
            // Service names are joined with ", " in id order.
            Assert.Equal("Desayuno, Piscina", res[0].Servicios);
        }

        [Fact]
        public void Busca_permutas_devuelve_las_casas_que_cumplen_los_criterios()
        {
            CargarDatos();
            var busqueda = new BusquedaPermuta();
            busqueda.Set_Provincia(Elegir(busqueda.Get_Provincia(), 1));
            busqueda.Set_Superficie_min(100);
            Assert.Equal(new long[] { 1, 3 }, Ordenados(busqueda.Busca()));
        }

        [Fact]
        public void Las_listas_de_opciones_cuentan_las_casas_de_cada_lugar()
        {
            CargarDatos();
            var busqueda = new BusquedaRenta();
            // Counts are of houses with a rent: La Habana has houses 2 and 5, Matanzas has house
            // 4.
            Assert.Equal(new[] { "La Habana (2)", "Matanzas (1)" }, busqueda.Get_Provincia().Select(i => i.ToString()));
            busqueda.Set_Provincia(Elegir(busqueda.Get_Provincia(), 1));
            // Playa is missing because no house there is for rent.
            Assert.Equal(new[] { "Plaza (2)" }, busqueda.Get_Municipio().Select(i => i.ToString()));
            busqueda.Set_Municipio(Elegir(busqueda.Get_Municipio(), 10));
            Assert.Equal(new[] { "Nuevo Vedado (1)", "Vedado (1)" }, busqueda.Get_Localidad().Select(i => i.ToString()));

            // The same province in an exchange search gives Plaza (houses 1 and 5) and Playa
            // (house 3).
            Assert.Equal(new[] { "Playa (1)", "Plaza (2)" }, Nombres(new BusquedaPermuta(), 1));
            Assert.Contains("Apartamento", busqueda.Get_TipoCasa().Select(i => i.nombre));
        }

        static string[] Nombres(Busqueda busqueda, long provincia)
        {
            busqueda.Set_Provincia(Elegir(busqueda.Get_Provincia(), provincia));
            // Sorted, so the check does not depend on the list's order.
            return busqueda.Get_Municipio().Select(i => i.ToString()).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void Ordenar_por_precio_mayor_y_menor_da_ordenes_opuestos()
        {
            CargarDatos();
            try
            {
                Master_Manager.OrderByManager.Order_By_for_Venta(Order_By.Precio_mayor);
                Master_Manager.OrderByManager.Order_By_for_Renta(Order_By.Precio_mayor);
                // Highest price first: sales 3 (90000), 1 (50000), 2 (30000), and rents 2 (500), 5
                // (300), 4 (40).
                Assert.Equal(new long[] { 3, 1, 2 }, Ids(new BusquedaVenta().Busca()));
                Assert.Equal(new long[] { 2, 5, 4 }, Ids(new BusquedaRenta().Busca()));

                Master_Manager.OrderByManager.Order_By_for_Venta(Order_By.Precio_menor);
                Master_Manager.OrderByManager.Order_By_for_Renta(Order_By.Precio_menor);
                // Lowest price first gives exactly the reverse of both lists.
                Assert.Equal(new long[] { 2, 1, 3 }, Ids(new BusquedaVenta().Busca()));
                Assert.Equal(new long[] { 4, 5, 2 }, Ids(new BusquedaRenta().Busca()));
            }
            finally
            {
                Master_Manager.OrderByManager.Order_By_for_Venta(Order_By.Default);
                Master_Manager.OrderByManager.Order_By_for_Renta(Order_By.Default);
            }
        }

        [Fact]
        public void Paginar_devuelve_el_tramo_pedido()
        {
            CargarDatos();
            Master_Manager.OrderByManager.Order_By_for_Permuta(Order_By.Reciente_menos);
            try
            {
                var busqueda = new BusquedaPermuta();
                busqueda.Set_elementos_desde(1);
                busqueda.Set_elementos_cantidad(2);
                // Offset 1 skips the first exchange house, and count 2 returns the next two, 3 and
                // 4.
                Assert.Equal(new long[] { 3, 4 }, Ids(busqueda.Busca()));
            }
            finally
            {
                Master_Manager.OrderByManager.Order_By_for_Permuta(Order_By.Default);
            }
        }

        [Fact]
        public void Estadisticas_cuentan_los_lugares_con_casas_de_cada_operacion()
        {
            var estadisticas = new Estadisticas();
            BasesDeDatos.AbrirNuevas();
            estadisticas.Get_estadisticas();
            // Created before the databases are opened. On empty databases every count is 0.
            Assert.Equal(new[] { 0, 0, 0 }, new[] { estadisticas.venta_Provincia, estadisticas.venta_Municipio, estadisticas.venta_Localidad });

            CargarDatos();
            estadisticas.Get_estadisticas();
            // Unsold sales are houses 1, 2 and 3: one province, municipalities 10 and 11, and
            // localities 100 and 110.
            Assert.Equal(new[] { 1, 2, 2 }, new[] { estadisticas.venta_Provincia, estadisticas.venta_Municipio, estadisticas.venta_Localidad });
            // Rent houses 2, 4 and 5 give provinces 1 and 2, municipalities 10 and 20, and
            // localities 100, 200 and 101.
            Assert.Equal(new[] { 2, 2, 3 }, new[] { estadisticas.renta_Provincia, estadisticas.renta_Municipio, estadisticas.renta_Localidad });
            // Exchange houses 1, 3, 4 and 5 span 2 provinces, 3 municipalities and 4 localities.
            Assert.Equal(new[] { 2, 3, 4 }, new[] { estadisticas.permuta_Provincia, estadisticas.permuta_Municipio, estadisticas.permuta_Localidad });
        }

        [Fact]
        public void Periodos_y_dias_se_leen_de_sus_tablas()
        {
            BasesDeDatos.AbrirNuevas();
            Assert.Equal(new[] { 1, 7, 15, 30, 60, 90 }, PeriodoDTO.GetAll().Select(p => p.valor));
            Assert.Equal("Semanal", Master_Manager.PeriodoManager.GetData(7).nombre);
            // A value missing from the table still yields a period, shown as "[3 Días]", while 0
            // throws.
            Assert.Equal("[3 Días]", Master_Manager.PeriodoManager.GetData(3).ToString());
            Assert.Throws<ArgumentException>(() => Master_Manager.PeriodoManager.GetData(0));
            Assert.Equal(7, Master_Manager.DiaSemanaManager.GetData().Length);
            Assert.Equal("Domingo", Master_Manager.DiaSemanaManager.GetData(7).nombre);
        }

        [Fact]
        public void Los_criterios_rechazan_negativos_y_llevan_cambio_y_estado_por_defecto()
        {
            CargarDatos();
            var busqueda = new BusquedaVenta();
            Assert.Throws<ArgumentException>(() => busqueda.Set_Habitaciones_min(-1));
            Assert.Throws<ArgumentException>(() => busqueda.Set_Bannos(new Item_Value(-1, 2)));
            Assert.Throws<ArgumentException>(() => busqueda.Set_Precio_max(-1));
            Assert.Throws<ArgumentException>(() => new BusquedaPermuta().Set_Condicion_min(-1));
            Assert.Throws<ArgumentException>(() => busqueda.Set_elementos_desde(-1));
            // A page size of 0 is rejected, whereas an offset of 0 is accepted later.
            Assert.Throws<ArgumentException>(() => busqueda.Set_elementos_cantidad(0));

            Assert.True(busqueda.IsDefaultState);
            busqueda.Cambio = false;
            busqueda.Set_Precio_min(0);
            // Setting a value equal to the current one leaves Cambio false and the state default.
            Assert.False(busqueda.Cambio);
            Assert.True(busqueda.IsDefaultState);
            busqueda.Set_Precio_min(60000);
            busqueda.Set_elementos_desde(0);
            busqueda.Set_Habitaciones(busqueda.Get_Habitaciones());
            // Re-setting the current bedroom criterion does not clear the Cambio already raised by
            // the new price.
            Assert.True(busqueda.Cambio);
            Assert.False(busqueda.IsDefaultState);
            // With a minimum of 60000, only house 3 (90000) remains, since house 6 is sold.
            Assert.Equal(new long[] { 3 }, Ids(busqueda.Busca()));

            busqueda.Cambio = false;
            busqueda.Reset_Precio();
            Assert.True(busqueda.Cambio);
            Assert.Equal(0, busqueda.Get_Precio().valor_min);
            busqueda.Set_Provincia(Elegir(busqueda.Get_Provincia(), 1));
            busqueda.Set_Habitaciones_max(2);
            Assert.Contains(busqueda.Get_Provincia(), i => i.selected);
            busqueda.Reset_Provincia();
            Assert.DoesNotContain(busqueda.Get_Provincia(), i => i.selected);
            // Province reset clears the selection, but the limit of 2 bedrooms still applies. Of
            // houses 1, 2 and 3, only house 2 has 2 or fewer.
            Assert.Equal(new long[] { 2 }, Ids(busqueda.Busca()));

            busqueda.Reset_Busqueda();
            Assert.True(busqueda.IsDefaultState);
            // After a full reset, all three unsold sale houses come back.
            Assert.Equal(new long[] { 1, 2, 3 }, Ordenados(busqueda.Busca()));
        }
    }
}
