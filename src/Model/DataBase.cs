/*
 * Wraps one SQLite connection to a file, opened with an optional password, and runs queries and
 * parameterized inserts on it. Inicialize, or the copy constructor, stores the path and password
 * and opens the connection; every other method expects that to have happened. A StateChange
 * handler reopens the connection whenever it closes, and close_connection detaches that handler
 * before closing. When the database file did not exist before opening, the CreateNewDataBase event
 * is raised. Insert methods each run inside their own transaction, committed once at the end.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;


namespace SolraRix.Model
{
    public class DataBase
    {
        /// <summary>
        /// Replaced with a fresh connection object each time open_connection runs.
        /// </summary>
        private SQLiteConnection m_dbConnection = null;
        private string path = string.Empty;
        private string pass = string.Empty;
        private EventHandler m_CreateNewDataBase = null;
        /// <summary>
        /// Guards the StateChange subscription. It is set when a handler is attached and cleared
        /// only in close_connection.
        /// </summary>
        private bool has_eventhandler = false;

        public DataBase(){;}

        /// <summary>
        /// Opens a separate connection with the same path and password. Subscribers to
        /// CreateNewDataBase on the source object are not carried over.
        /// </summary>
        public DataBase(DataBase database) { Inicialize(database.path, database.pass); }


        public string Path { get { return path; } }
        /// <summary>
        /// Handlers are combined into a private delegate field, so open_connection can invoke them
        /// directly.
        /// </summary>
        public event EventHandler CreateNewDataBase { add { m_CreateNewDataBase = (EventHandler)Delegate.Combine(m_CreateNewDataBase, value); } remove { m_CreateNewDataBase = (EventHandler)Delegate.Remove(m_CreateNewDataBase, value); } }
        /// <summary>
        /// Must run before any query. It stores the credentials used by later reopens and opens the
        /// connection at once.
        /// </summary>
        public void Inicialize(string path, string pass)
        {
            this.path = path;
            this.pass = pass;
            open_connection();
        }


        //busqueda mediante CommandText
        //no devuelve nada o puede presentar problemas si no existe la tabla en la que nos queremos basar para la busqueda
        public DataTable LoadData(string CommandText)
        {
            
            // Fills a new DataSet and returns only its first table. If the query produces no
            // result table, Tables[0] throws.
            SQLiteDataAdapter m_SQLiteDataAdapter = new SQLiteDataAdapter(CommandText, m_dbConnection);
            DataSet m_DataSet = new DataSet();
            m_DataSet.Reset();
            m_SQLiteDataAdapter.Fill(m_DataSet);
            return m_DataSet.Tables[0];
        }



        /// <summary>
        /// Runs the same command once per row of my_params, binding values by position to unnamed
        /// parameters. For example, 3 rows of 2 values create 2 parameters and make 3 executions in
        /// one transaction.
        /// </summary>
        public void insert(string cmd_query, object[][] my_params)
        {
            using (SQLiteTransaction m_SQLiteTransaction = m_dbConnection.BeginTransaction())
            {                
                using (SQLiteCommand m_SQLiteCommand = new SQLiteCommand(m_dbConnection))
                {
                    // The parameter count comes from the first row. An empty my_params throws
                    // here, and a shorter later row throws when its values are bound.
                    SQLiteParameter[] temp_params = new SQLiteParameter[my_params[0].Length];
                    for (int k = 0; k < temp_params.Length; k++) { temp_params[k] = new SQLiteParameter(); }

                    m_SQLiteCommand.CommandText = cmd_query;
                    
                    for (int k = 0; k < temp_params.Length; k++) { m_SQLiteCommand.Parameters.Add(temp_params[k]); }

                    for (int k = 0; k < my_params.Length; k++)
                    {
                        // The parameter objects are reused, and only their values change between
                        // executions.
                        for (int j = 0; j < temp_params.Length; j++) { temp_params[j].Value = my_params[k][j]; }
                        m_SQLiteCommand.ExecuteNonQuery();
                    }
                    

                }
                // Reached only if every execution succeeded. An exception leaves the using block
                // without Commit, so the transaction is not committed.
                m_SQLiteTransaction.Commit();
            }
        }
        public void insertBinary(string cmd_query, byte[] data)
        {
            using (SQLiteTransaction m_SQLiteTransaction = m_dbConnection.BeginTransaction())
            {
                using (SQLiteCommand m_SQLiteCommand = new SQLiteCommand(m_dbConnection))
                {
                    m_SQLiteCommand.CommandText = cmd_query;
                    SQLiteParameter temp_parameter = new SQLiteParameter("@value", DbType.Binary);
                    temp_parameter.Value = data;
                    m_SQLiteCommand.Parameters.Add(temp_parameter);
                    m_SQLiteCommand.ExecuteNonQuery();
                }
                m_SQLiteTransaction.Commit();
            }
        }
        public void insertBinary(string cmd_query, byte[] data0, byte[] data1)
        {
            using (SQLiteTransaction m_SQLiteTransaction = m_dbConnection.BeginTransaction())
            {
                using (SQLiteCommand m_SQLiteCommand = new SQLiteCommand(m_dbConnection))
                {
                    m_SQLiteCommand.CommandText = cmd_query;
                    SQLiteParameter temp_parameter = new SQLiteParameter("@value0", DbType.Binary);
                    temp_parameter.Value = data0;
                    m_SQLiteCommand.Parameters.Add(temp_parameter);
                    temp_parameter = new SQLiteParameter("@value1", DbType.Binary);
                    temp_parameter.Value = data1;
                    m_SQLiteCommand.Parameters.Add(temp_parameter);
                    m_SQLiteCommand.ExecuteNonQuery();
                }
                m_SQLiteTransaction.Commit();
            }
        }
        public void insertString(string cmd_query, string data)
        {
            using (SQLiteTransaction m_SQLiteTransaction = m_dbConnection.BeginTransaction())
            {
                using (SQLiteCommand m_SQLiteCommand = new SQLiteCommand(m_dbConnection))
                {
                    m_SQLiteCommand.CommandText = cmd_query;
                    SQLiteParameter temp_parameter = new SQLiteParameter("@value", DbType.String);
                    temp_parameter.Value = data;
                    m_SQLiteCommand.Parameters.Add(temp_parameter);
                    m_SQLiteCommand.ExecuteNonQuery();
                }
                m_SQLiteTransaction.Commit();
            }
        }
        /// <summary>
        /// Executes the statement directly on the connection, without an explicit transaction or
        /// parameters.
        /// </summary>
        public void set_Query(string query)
        {
            
            using (SQLiteCommand m_command = new SQLiteCommand(m_dbConnection))
            {
                m_command.CommandText = query;
                m_command.ExecuteNonQuery();
            }       
            
        }
        /// <summary>
        /// Called by Inicialize and by the StateChange handler. Each call builds a new connection
        /// from the stored path and password.
        /// </summary>
        public void open_connection()
        {                                   
            // The check happens before opening, because opening can create the file and would hide
            // that it was new.
            bool exist = File.Exists(path);
             // The connection string fixes a 360 timeout, in-memory journal, synchronous off,
             // pooling and SQLite version 3. The New flag is chosen by whether a password was
             // given.
             m_dbConnection = new SQLiteConnection("Data Source=" + path + ";Default Timeout=360;Journal Mode=Memory;Synchronous=Off;" +
                                          "Read Only=False;" + 
                                          "Pooling=True;" + 
                                          "Version=3;" + 
                                          (pass == string.Empty ? "New=True;FailIfMissing=False" : "New=False;FailIfMissing=False"));
            // The password is applied before Open, as SetPassword requires a closed connection.
            if (pass != string.Empty) m_dbConnection.SetPassword(pass);
            if (!has_eventhandler) 
            {
                m_dbConnection.StateChange += new System.Data.StateChangeEventHandler(m_dbConnection_StateChange);
                has_eventhandler = true;
            }
            m_dbConnection.Open();     
            // Subscribers run after the connection is open, so they can issue statements on the
            // new file.
            if (!exist && m_CreateNewDataBase != null) m_CreateNewDataBase(this, new EventArgs());
        }
        /// <summary>
        /// Any transition to Closed triggers an immediate reopen with the stored credentials.
        /// </summary>
        void m_dbConnection_StateChange(object sender, StateChangeEventArgs e)
        {
            if (e.CurrentState == ConnectionState.Closed) open_connection();                
        }
        /// <summary>
        /// Errors during close or dispose are swallowed, so calling this twice, or from the
        /// finalizer, does not throw.
        /// </summary>
        public void close_connection()
        {
            if (m_dbConnection != null)
            {
                try
                {
                    //sin el manejador, el Close no vuelve a abrir la conexion
                    m_dbConnection.StateChange -= m_dbConnection_StateChange;
                    has_eventhandler = false;
                    m_dbConnection.Close();
                    m_dbConnection.Dispose();
                }
                catch { }
            }
        }
        /// <summary>
        /// Finalization closes and disposes the connection if it was never closed explicitly.
        /// </summary>
        ~DataBase()
        {                     
            close_connection();
        }
    }
}
