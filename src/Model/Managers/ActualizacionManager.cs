using System;
using System.Data.SQLite;

namespace SolraRix.Model.Managers
{
    /// <summary>
    /// Keeps update state in a single row of the Actualizacion table with id 1, created on the
    /// first write.
    /// </summary>
    public class ActualizacionManager : Manager
    {
       
        public ActualizacionManager() : base()
        {
        }

        /// <summary>
        /// Returns an empty string when the row is missing or the column value is not a string,
        /// e.g. NULL.
        /// </summary>
        string GetField(string campo)
        {
            System.Data.DataRowCollection dr = Master_Manager.DataBase.LoadData("SELECT " + campo + " FROM Actualizacion WHERE id = 1").Rows;
            if (dr.Count == 0)
                return string.Empty;
            else
                return dr[0].ItemArray[0] is string ? (string)dr[0].ItemArray[0] : string.Empty;
        }

        void SetField(string campo, string valor)
        {
            // Single quotes are doubled because the value is spliced into an SQL string literal.
            if (valor != null) valor = valor.Replace("'", "''");
            System.Data.DataRowCollection dr = Master_Manager.DataBase.LoadData("SELECT " + campo + " FROM Actualizacion WHERE id = 1").Rows;
            if (dr.Count == 0)
                Master_Manager.DataBase.set_Query("INSERT INTO Actualizacion (id," + campo + ") VALUES (1,'" + valor + "')");
            else
                Master_Manager.DataBase.set_Query("UPDATE Actualizacion SET " + campo + "='" + valor + "' WHERE id = 1");
        }

        void SetField(string campo, object valor)
        {
            // Values are stored as text, so SetInicialStateBD writes "0" or "1".
            this.SetField(campo, valor.ToString());
        }

        #region ImplementacíonManager
        public Model.DTO.ActualizacionDTO GetData()
        {
            Model.DTO.ActualizacionDTO dto = new DTO.ActualizacionDTO();
            dto.id = 1;
            dto.ultima_atualizacion = this.GetLastActualizationDate();
            dto.versionDB = this.GetVersionBD();
            dto.inicialStateBD = this.GetInicialStateBD();
            return dto;
        }

        public void SetData(Model.DTO.ActualizacionDTO dto)
        {
            // The date is written before the version is checked, so an empty versionDB throws
            // after the date is already stored.
            this.SetLastActualizationDate(dto.ultima_atualizacion);
            this.SetVersinBD(dto.versionDB);
            this.SetInicialStateBD(dto.inicialStateBD);

            return;
        }
        #endregion

        #region Funcionalidades

        #region Métodos
        /// <summary>
        /// Devuelve la fecha de la última actualizacón de contenidos
        /// </summary>
        public DateTime GetLastActualizationDate()
        {
            try
            {
                // An unparsable or empty value gives DateTime.MinValue.
                return DateTime.Parse(this.GetField("ultima_actualizacion"));
            }
            catch { return DateTime.MinValue; }
        }

        /// <summary>
        /// Establece la fecha de la última actualización de contenidos
        /// </summary>
        /// <param name="lastdate">La fecha a establecer</param>
        public void SetLastActualizationDate(DateTime lastdate)
        {
            // Removes every ":00" from the formatted date before storing; the result must still
            // parse in GetLastActualizationDate.
            this.SetField("ultima_actualizacion", Utils.ConvertDateTimeToDateBD(lastdate).Replace(":00", string.Empty));
        }

        /// <summary>
        /// Devuelve la versión de la Base de Datos para controlar la actualización de la base de datos
        /// </summary>
        /// <returns>Cadena que representa la versión</returns>
        public string GetVersionBD()
        {
            return this.GetField("version");
        }

        /// <summary>
        /// Establece la versión de la Base de Datos para controlar la actualización de la base de datos
        /// </summary>
        /// <param name="versionBD">La cadena que representa la versión</param>
        public void SetVersinBD(string versionBD)
        {
            if (versionBD == null || versionBD.Trim() == string.Empty)
                throw new ArgumentException("La version de la Base de Datos no es un valor válido");
            this.SetField("version", versionBD);
        }

        /// <summary>
        /// Devuelve el estado final de la Base de Datos, para detectar si se esta actualizando de una versión a otra
        /// </summary>
        /// <returns>El estado de la Base de Datos</returns>
        public bool GetInicialStateBD()
        {
            // Anything other than "1", including a missing row, counts as the initial state.
            return this.GetField("estado_bd") != "1";
        }

        /// <summary>
        /// Establece el estado final de la Base de Datos, para detectar si se esta actualizando de una versión a otra
        /// </summary>
        /// <param name="inicialStateBD">El estado a establecer</param>
        public void SetInicialStateBD(bool inicialStateBD)
        {
            // true is stored as 0 and false as 1, the inverse of the flag's name.
            this.SetField("estado_bd", inicialStateBD == true ? 0 : 1);
        }
        #endregion

        #endregion
    }
}
