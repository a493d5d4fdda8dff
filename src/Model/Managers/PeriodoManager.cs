using System;
using System.Data;
using System.Linq;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers
{
    /// <summary>
    /// Provée los servicios básicos del o los PeriodoDTO de la aplicación
    /// </summary>
    public class PeriodoManager: Manager
    {
        /// <summary>
        /// Constructor vacio
        /// </summary>
        public PeriodoManager():base() { }

        /// <summary>
        /// Obtiene todos los datos del PeriodoDTO
        /// </summary>
        /// <returns>Retorna un array con todos los datos existentes del PeriodoDTO</returns>
        public PeriodoDTO[] GetData()
        {
            // Ordered by valor, so the array runs from the smallest valor to the largest.
            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "SELECT id,nombre,valor from Periodo ORDER BY valor ASC"
                ).Rows;

            PeriodoDTO[] periodos = new PeriodoDTO[drs.Count];
            int i = 0;
            foreach (DataRow dr in drs)
            {
                periodos[i] = new PeriodoDTO();
                // These are unboxing casts. id must come back as long and valor as int, or the
                // cast throws InvalidCastException.
                periodos[i].id = (long)dr.ItemArray[0];
                periodos[i].nombre = (string)dr.ItemArray[1];
                periodos[i].valor = (int)dr.ItemArray[2];
                
                i++;
            }
            return periodos;
        }

        /// <summary>
        /// Devuelve los datos del PeriodoDTO correspondiente a la cantidad de días dada 
        /// por el entero.
        /// </summary>
        /// <param name="days">La cantidad de días del PeriodoDTO deseado. Este valor no puede ser menor
        /// que 1</param>
        /// <returns>Los datos del PeriodoDTO correspondiente a la cantidad de días dada 
        /// por el entero.</returns>
        public PeriodoDTO GetData(int days)
        {
            // Zero and negative values are rejected before any query runs.
            if (days < 1)
                throw new ArgumentException("El número de días no puede ser menor que 1");        

            DataRowCollection drs = Master_Manager.DataBase.LoadData(
                "SELECT id,nombre,valor from Periodo WHERE valor=" +
                days.ToString() +
                " ORDER BY valor ASC"
                ).Rows;

            PeriodoDTO periodo = new PeriodoDTO();
               
            // With no matching row, the result carries only valor = days, and id and nombre keep
            // their defaults. If several rows share valor, the first one is used.
            if (drs.Count == 0)
            {
                periodo.valor = days;
            }
            else
            {
                periodo.id = (long)drs[0].ItemArray[0];
                periodo.nombre = (string)drs[0].ItemArray[1];
                periodo.valor = (int)drs[0].ItemArray[2];
            }

            return periodo;
        }
    }
}
