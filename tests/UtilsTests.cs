using System;
using Xunit;

namespace SolraRix.Tests
{
    [Collection("Motor")]
    public class UtilsTests
    {
        [Fact]
        public void ConvertDateTimeToDateBD_da_la_fecha_en_formato_de_la_base_de_datos()
        {
            Assert.Equal("2026-03-05", Utils.ConvertDateTimeToDateBD(new DateTime(2026, 3, 5)));
            Assert.Equal("1980-11-21", Utils.ConvertDateTimeToDateBD(new DateTime(1980, 11, 21, 23, 59, 0)));
        }
    }
}
