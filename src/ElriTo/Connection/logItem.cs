/*
 * Holds one message with the time it was created and writes it to the AplicacionLogs table.
 */
using System;
using SolraRix.Model;
using System.Windows.Threading;

namespace ElriTo.Connection
{
    public class logItem
    {
        protected string log = string.Empty;
        protected string time = string.Empty;

        public logItem(string log) 
        {
            this.log = log;
            // Local time at construction, which is when the item is queued, not when it is
            // written.
            this.time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public string Log { get { return log; } }
        public string Time { get { return time; } }

        /// <summary>
        /// If the insert fails, the table is created if missing and the insert is retried once; a
        /// second failure goes to the caller.
        /// </summary>
        public virtual void Insert(DataBase bd) 
        {
            try
            {
                bd.set_Query("insert into AplicacionLogs(Log,Time) values('" + Escape(this.log) + "','" + this.time + "');");            
            }
            catch 
            {
                //create a table if not existes
                bd.set_Query("create table if not exists AplicacionLogs ("+ 
                                    "Log Text,Time Text" +
                                    ");");

                bd.set_Query("insert into AplicacionLogs(Log,Time) values('" + Escape(this.log) + "','" + this.time + "');");            
                
            }
        }

        /// <summary>
        /// Doubles single quotes so text stays inside a SQL literal: it's becomes it''s.
        /// </summary>
        protected static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
