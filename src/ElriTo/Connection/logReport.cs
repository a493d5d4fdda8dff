/*
 * Stores a log message together with a class label in ReportesLogs, reusing logItem's timestamp
 * and quote escaping.
 */
using SolraRix.Model;

namespace ElriTo.Connection
{
    public class logReport:logItem
    {
        protected string logClass = string.Empty;
 
        public logReport(string logRep, string logClass):base(logRep)
        {
            this.logClass = logClass;
        }

        /// <summary>
        /// Same pattern as logItem.Insert: on failure the table is created if missing and the
        /// insert is retried once, and a second failure propagates. Both text columns are escaped;
        /// time is not.
        /// </summary>
        public override void Insert(DataBase bd)
        {
            try
            {
                bd.set_Query("insert into ReportesLogs(LogClase,Log,Time) values('" + Escape(this.logClass) + "','" + Escape(this.log) + "','"+ this.time +"');");
            }
            catch
            {
                //create a table if not existes
                bd.set_Query("create table if not exists ReportesLogs (" +
                                    "LogClase Text,Log Text,Time Text" +
                                    ");");

                bd.set_Query("insert into ReportesLogs(LogClase,Log,Time) values('" + Escape(this.logClass) + "','" + Escape(this.log) + "','" + this.time + "');");
               }
        }
    }
}
