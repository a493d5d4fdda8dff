using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using System.Collections.Generic;

namespace SolraRix.Controller
{
    public class Estadisticas
    {
        public static Estadisticas Estadisticas_static = new Estadisticas();

        private List<int> ventasStatics = new List<int>();

        private List<int> rentasStatics = new List<int>();

        private List<int> premutasStatics = new List<int>();

        public int venta_Provincia
        {
            get
            {
                return ventasStatics[0];
            }
        }

        public int venta_Municipio
        {
            get
            {
                return ventasStatics[1];
            }
        }

        public int venta_Localidad
        {
            get
            {
                return ventasStatics[2];
            }
        }

        public int renta_Provincia
        {
            get
            {
                return rentasStatics[0];
            }
        }

        public int renta_Municipio
        {
            get
            {
                return rentasStatics[1];
            }
        }

        public int renta_Localidad
        {
            get
            {
                return rentasStatics[2];
            }
        }

        public int permuta_Provincia
        {
            get
            {
                return premutasStatics[0];
            }
        }

        public int permuta_Municipio
        {
            get
            {
                return premutasStatics[1];
            }
        }

        public int permuta_Localidad
        {
            get
            {
                return premutasStatics[2];
            }
        }

        public void Get_venta_estadisticas()
        {
        }


        public void Get_Renta_estadisticas()
        {
        }

        public void Get_permuta_estadisticas()
        {
        }

        public void Get_estadisticas()
        {
            Get_venta_estadisticas();
            Get_Renta_estadisticas();
            Get_permuta_estadisticas();
        }
    }
}
