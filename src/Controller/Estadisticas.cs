/*
 * Counts how many provinces, municipalities and localities have houses, separately for sales,
 * rentals and swaps. It chains the location managers: the province ids feed the municipality
 * query, and those ids feed the locality query. Each count list holds three entries in the order
 * province, municipality, locality. The properties read them by index, so they throw until the
 * matching Get_ method has run.
 */
using SolraRix.Model;
using SolraRix.Model.DTO;
using SolraRix.Model.Managers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraRix.Controller
{
    public class Estadisticas
    {
        /// <summary>
        /// Shared instance created when the type loads; its lists stay empty until a Get_ method is
        /// called.
        /// </summary>
        public static Estadisticas Estadisticas_static = new Estadisticas();

        private List<int> ventasStatics = new List<int>();

        private List<int> rentasStatics = new List<int>();

        private List<int> permutasStatics = new List<int>();

        public int venta_Provincia
        {
            get
            {
                // Index 0 is the province count written by Llenar; reading it before
                // Get_venta_estadisticas throws ArgumentOutOfRangeException.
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
                return permutasStatics[0];
            }
        }

        public int permuta_Municipio
        {
            get
            {
                return permutasStatics[1];
            }
        }

        public int permuta_Localidad
        {
            get
            {
                return permutasStatics[2];
            }
        }

        /// <summary>
        /// Llena la lista con la cantidad de provincias, municipios y localidades que tienen casas
        /// </summary>
        private static void Llenar(List<int> lista, ProvinciaDTO[] provincias, Func<long[], MunicipioDTO[]> municipios, Func<long[], LocalidadDTO[]> localidades)
        {
            long[] ids_provincias = provincias.Select(p => p.id).ToArray();
            // An empty province list skips the municipality query and counts zero, and the same
            // holds for localities below.
            long[] ids_municipios = ids_provincias.Length == 0 ? new long[0] : municipios(ids_provincias).Select(m => m.id).ToArray();

            // Clearing first keeps exactly three entries, so a repeated call replaces the counts;
            // for example, 3 provinces returning 7 municipalities and 20 localities leave [3, 7,
            // 20].
            lista.Clear();
            lista.Add(ids_provincias.Length);
            lista.Add(ids_municipios.Length);
            lista.Add(ids_municipios.Length == 0 ? 0 : localidades(ids_municipios).Length);
        }

        public void Get_venta_estadisticas()
        {
            Llenar(ventasStatics, Master_Manager.ProvinciaManager.GetData_Ventas(), Master_Manager.MunicipioManager.GetData_Ventas, Master_Manager.LocalidadManager.GetData_Ventas);
        }


        public void Get_Renta_estadisticas()
        {
            Llenar(rentasStatics, Master_Manager.ProvinciaManager.GetData_Rentas(), Master_Manager.MunicipioManager.GetData_Rentas, Master_Manager.LocalidadManager.GetData_Rentas);
        }

        public void Get_permuta_estadisticas()
        {
            Llenar(permutasStatics, Master_Manager.ProvinciaManager.GetData_Permuta(), Master_Manager.MunicipioManager.GetData_Permuta, Master_Manager.LocalidadManager.GetData_Permutas);
        }

        public void Get_estadisticas()
        {
            // The three refreshes are independent of each other; an exception in one stops the
            // ones after it.
            Get_venta_estadisticas();
            Get_Renta_estadisticas();
            Get_permuta_estadisticas();
        }
    }
}
