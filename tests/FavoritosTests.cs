/*
 * Tests favourites: marking them through search results, FavoritoManager and BusquedaFavoritos,
 * and keeping them after the databases in the same folder are reopened. CargarCasas gives each of
 * houses 1 to 3 exactly one operation: house 1 a sale, house 2 a rent, house 3 an exchange. Filas
 * turns the stored rows into a string, so a single assertion checks which operations each house
 * keeps.
 */
using System;
using System.Linq;
using SolraRix.Controller;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using Xunit;

namespace SolraRix.Tests
{
    [Collection("Motor")]
    public class FavoritosTests
    {
        /// <summary>
        /// Carga las casas 1, 2 y 3 con una venta (casa 1), una renta (casa 2) y una permuta (casa 3)
        /// por los pasos del motor que usa la actualizacion (CasaManager.loadData y las acciones).
        /// </summary>
        static void CargarCasas()
        {
            // The houses differ only in id and name, so the operations alone decide which searches
            // return them.
            var casas = new[] { 1L, 2L, 3L }.Select(id => new CasaDTO() { id = id, nombre = "Casa " + id, superficie = 80, id_extras = new long[0], id_acciones_asociadas = new long[0] }).ToArray();
            Master_Manager.CasaManager.loadData(casas);
            // Expiry 30 days ahead keeps all three actions current.
            Master_Manager.GetActionSyncManager().loadData(new[] {
                new AccionDTO() { id = 10, id_tipo_accion = 1, id_casas = new[] { 1L }, precio = 50000, descripcion = "venta", fecha_vencimiento = DateTime.Today.AddDays(30) },
                new AccionDTO() { id = 20, id_tipo_accion = 3, id_casas = new[] { 2L }, precio = 30, periodo = 1, descripcion = "renta", fecha_vencimiento = DateTime.Today.AddDays(30) },
                new AccionDTO() { id = 30, id_tipo_accion = 2, id_casas = new[] { 3L }, condicion = "cambio", descripcion = "permuta", fecha_vencimiento = DateTime.Today.AddDays(30) } });
        }

        static long[] Casas(BusquedaResultDTO[] r)
        {
            return r.Select(x => x.casa.id).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void Los_favoritos_marcados_siguen_al_reabrir_y_el_desmarcado_se_va()
        {
            // One folder is kept so that Abrir can reopen the same database file later in the
            // test.
            string carpeta = BasesDeDatos.CarpetaNueva();
            BasesDeDatos.Abrir(carpeta);
            CargarCasas();
            // Single holds because only house 1 has a sale and only house 2 a rent.
            BusquedaVentaResultDTO venta = new BusquedaVenta().Busca().Single();
            BusquedaRentaResultDTO renta = new BusquedaRenta().Busca().Single();
            Assert.False(venta.Favorito);
            venta.Favorito = true;
            renta.Favorito = true;

            // Reopening re-reads the file. The favourites marked through the result objects must
            // still be there.
            BasesDeDatos.Abrir(carpeta);
            Assert.Equal(new[] { 1L }, Casas(BusquedaFavoritos.Get_Favoritos_Venta()));
            Assert.Equal(new[] { 2L }, Casas(BusquedaFavoritos.Get_Favoritos_Renta()));
            Assert.Empty(BusquedaFavoritos.Get_Favoritos_Permuta());
            Assert.True(new BusquedaVenta().Busca().Single().Favorito);

            // Unmarking through a result removes the favourite at once, and reopening does not
            // bring it back.
            BusquedaFavoritos.Get_Favoritos_Renta().Single().Favorito = false;
            Assert.Empty(BusquedaFavoritos.Get_Favoritos_Renta());
            BasesDeDatos.Abrir(carpeta);
            Assert.Empty(BusquedaFavoritos.Get_Favoritos_Renta());
            Assert.Equal(new[] { 1L }, Casas(BusquedaFavoritos.Get_Favoritos_Venta()));
        }
        static string Filas(FavoritoDTO[] f)
        {
            // Sorted by house, each house shown as its id plus v, r and p for its marked
            // operations. House 1 with a sale and an exchange gives "1:vp".
            return string.Join(" ", f.OrderBy(x => x.id_casa).Select(x => x.id_casa + ":" + (x.venta ? "v" : "") + (x.renta ? "r" : "") + (x.permuta ? "p" : "")));
        }

        [Fact]
        public void Desmarcar_una_operacion_deja_las_otras_y_sin_ninguna_se_borra_la_fila()
        {
            BasesDeDatos.AbrirNuevas();
            CargarCasas();
            FavoritoManager favoritos = Master_Manager.FavoritoManager;
            // Marking the sale of house 1, which has one, is expected to return true. The exchange
            // is then added to the same row.
            Assert.True(favoritos.Update(new VentaDTO() { id_casa = 1 }, true));
            favoritos.Update(new PermutaDTO() { id_casa = 1 }, true);
            Assert.Equal("1:vp", Filas(favoritos.Get_Data()));

            // Unmarking returns false and keeps the other operation, both in memory and in the
            // favourites database.
            Assert.False(favoritos.Update(new VentaDTO() { id_casa = 1 }, false));
            Assert.Equal("1:p", Filas(favoritos.Get_Data()));
            Assert.Equal("1:p", Filas(FavoritoManager.LoadAllFromFavoriteDatabase()));

            favoritos.Update(new PermutaDTO() { id_casa = 1 }, false);
            // Once no operation is left, the row is gone: Get_Data(1) returns an object with id 0.
            Assert.Equal(0, favoritos.Get_Data(1).id);
            Assert.Empty(FavoritoManager.LoadAllFromFavoriteDatabase());

            favoritos.Update(new RentaDTO() { id_casa = 1 }, true);
            Assert.Equal("1:r", Filas(FavoritoManager.LoadAllFromFavoriteDatabase()));
        }

        [Fact]
        public void Insert_suma_las_operaciones_y_quita_solo_la_venta_de_una_casa_sin_venta()
        {
            BasesDeDatos.AbrirNuevas();
            CargarCasas();
            // Entries for the same house are merged: house 1 ends with sale and rent. House 2
            // loses the sale it does not have. House 5, which was never loaded, is not stored.
            Master_Manager.FavoritoManager.Insert(new[] {
                new FavoritoDTO() { id_casa = 1, venta = true },
                new FavoritoDTO() { id_casa = 1, renta = true },
                new FavoritoDTO() { id_casa = 2, venta = true, renta = true },
                new FavoritoDTO() { id_casa = 3, permuta = true },
                new FavoritoDTO() { id_casa = 5, venta = true } });

            Assert.Equal("1:vr 2:r 3:p", Filas(Master_Manager.FavoritoManager.Get_Data()));
            Assert.Equal("1:vr 2:r 3:p", Filas(FavoritoManager.LoadAllFromFavoriteDatabase()));

            // la casa 2 no tiene venta: marcarla no la hace favorita ni la cuenta en el balance del mes
            Master_Manager.DataBase.set_Query("INSERT INTO balance (periodo) VALUES (strftime('%Y-%m',date('now', 'localtime')))");
            // Marking a sale on house 2, which has only a rent, returns false. The current month's
            // casas_en_venta stays 0.
            Assert.False(Master_Manager.FavoritoManager.Update(new VentaDTO() { id_casa = 2 }, true));
            Assert.Equal(0L, Master_Manager.DataBase.LoadData("SELECT casas_en_venta FROM balance").Rows[0][0]);
        }
    }
}
