/*
 * Checks two Utils helpers: formatting a date for the database and stripping HTML tags while
 * keeping the text.
 */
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
            // The time of day is dropped, so 23:59 on 21 November still gives that same date.
            Assert.Equal("1980-11-21", Utils.ConvertDateTimeToDateBD(new DateTime(1980, 11, 21, 23, 59, 0)));
        }

        [Fact]
        public void StripHTML_quita_la_etiqueta_con_estilo_y_deja_el_texto_que_sigue()
        {
            // Contains is used because the check covers only kept text and removed attributes, not
            // the exact spacing left between paragraphs.
            string texto = Utils.StripHTML("<p style=\"color:red\">Casa grande</p><p>con patio</p>");
            Assert.Contains("Casa grande", texto);
            Assert.Contains("con patio", texto);
            Assert.DoesNotContain("style", texto);
        }
    }
}
