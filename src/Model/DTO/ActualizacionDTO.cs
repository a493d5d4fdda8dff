/*
 * Carries update metadata: the time of the last update, a database version string and a flag named
 * for the database's initial state.
 */
using System;

using System.Data.SQLite;
using System.Data.SqlClient;

namespace SolraRix.Model.DTO
{
    public class ActualizacionDTO: DTO
    {
        #region Miembros de la clase
        public DateTime ultima_atualizacion = DateTime.MinValue;
        public string versionDB = string.Empty;
        public bool inicialStateBD = false;
        #endregion Miembros de la clase
    }
}
