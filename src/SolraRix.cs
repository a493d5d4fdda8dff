using System;
using System.Text;
using SolraRix.Model;
using SolraRix.Controller;
using System.IO;
using System.Diagnostics;
using SolraRix.Model.Managers;

namespace SolraRix
{
    /// <summary>
    /// Motor de DorleVan: carga de los log de las búsquedas y chequeo de la licencia.
    /// </summary>
    public class SolraRix
    {
        #region atributos = propiedades
        public const String GetLogVersionCompatible = "2.0";


        #region metodos del log
        /// <summary>
        /// Carga la ruta donde se almacenan los log de las busquedas.
        /// </summary>

        public static void LoadLog()
        {
            if (IsRequiredProcessRunning())
            {           
                Master_Manager.InitializeDatabases(GetLogPath(), BuildLogSignature());
            }
        }

        /// <summary>
        /// Carga la ruta pasada por parametro donde se almacenan los log de las busquedas.
        /// </summary>
        /// <param name="path"></param>
        public static void LoadLog(String path)
        {
            if (IsRequiredProcessRunning())
            {            
                Master_Manager.InitializeDatabases(path, BuildLogSignature());
            }
        }

        /// <summary>
        /// obtiene la ruta solicitada para escribir los log
        /// </summary>
        /// <returns></returns>
        public static String GetLogPath()
        {
            return Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]) + @"\HabanaOasisLog\";
        }

        /// <summary>
        /// obtiene la cadena que se pasa junto a la ruta al cargar los log
        /// </summary>
        /// <returns></returns>
        internal static String BuildLogSignature()
        {
            return Math.Pow(2,30) + ":" + 3 + ":" + 21*Math.Pow(10,2) + ":" + 777;
        }

        /// <summary>
        /// Indica si se está ejecutando alguno de los procesos requeridos para cargar los log
        /// </summary>
        /// <returns></returns>
        private static bool IsRequiredProcessRunning()
        {
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process.ProcessName == StringResources.GetString(-114108881) || process.ProcessName == StringResources.GetString(-114108879))
                    {
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                    // el proceso terminó después de listarlo
                }
            }
            return false;
        }
        #endregion

        #region JUSTADOIT
        private static bool JUSTADOIT = false;

        /// <summary>
        /// Indica si el metodo JustDoit fue llamado
        /// </summary>
        public static bool MaybeDoit
        {
            get { return JUSTADOIT; }
        }

        /// <summary>
        /// Chequea la licencia
        /// </summary>
        public static void JustDoit()
        {
            String LicenciaPath = Environment.CurrentDirectory + Path.DirectorySeparatorChar + "DF.exe";
            StreamReader reader = null;
            if (File.Exists(LicenciaPath))
            {
                try
                {
                    reader = new StreamReader(LicenciaPath);
                    LicenciaPath = reader.ReadToEnd();
                    if (LicenciaPath == "da38da21963b0f69d68d16f3e8321487")
                    {
                        JUSTADOIT = true;
                    }
                    reader.Close();
                    return;
                }
                catch (Exception)
                {

                }
                if(reader!=null)
                    reader.Close();
            }
            JUSTADOIT = false;
        }
        #endregion
        #endregion
    }
}
