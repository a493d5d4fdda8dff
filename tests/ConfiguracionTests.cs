using SolraRix.Model.Managers;
using Xunit;

namespace SolraRix.Tests
{
    [Collection("Motor")]
    public class ConfiguracionTests
    {
        [Fact]
        public void Un_valor_guardado_se_lee_al_reabrir()
        {
            string carpeta = BasesDeDatos.CarpetaNueva();
            BasesDeDatos.Abrir(carpeta);
            Assert.Equal("www.listings-host.example", Master_Manager.ConfiguracionManager.get_("domain"));
            Master_Manager.ConfiguracionManager.set_("domain", "otro.listings-host.example");

            BasesDeDatos.Abrir(carpeta);
            Assert.Equal("otro.listings-host.example", Master_Manager.ConfiguracionManager.get_("domain"));
        }
    }
}
