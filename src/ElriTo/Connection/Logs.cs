/*
 * Writes log messages to a database file on a background worker. Add_Log and Add_ReportLog put
 * logItem or logReport objects on a queue. log_DoWork, started by Inicilize, opens the database,
 * takes items off the queue one at a time and calls each item's Insert. The queue is the only data
 * shared between callers and the worker, so each access locks it. Reset stops the worker through
 * the shared Worker_argument flag and empties the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using System.ComponentModel;
using SolraRix.Model;
using System.Data;
using System.IO;

namespace ElriTo.Connection
{
    public class Logs:DispatcherObject
    {
        
        BackgroundWorker work_log;
        string path_logs = string.Empty;
        Queue<logItem> log_items = new Queue<logItem>();
        Worker_argument w_argument = new Worker_argument();
        bool worker_inicilized = false;
        int sleep = 500;

        public bool Activated = true;

        string _versionName = "0.201303.log";

        public Logs()
        {
            // The path names a file called Logs in the executable's directory, and log_DoWork
            // opens that file as the database.
            this.path_logs = Path.GetDirectoryName(System.Environment.GetCommandLineArgs()[0]) + Path.DirectorySeparatorChar
                + "Logs";
            this.Inicilize();
        }
        public Logs(string path)
        {
            this.path_logs = path;
            this.Inicilize();
        }

        public int Sleep 
        {
            get { return this.sleep; }
            set 
            {
                if (value < 1)
                    value = 1;

                this.sleep = value; 
            }
        }

        /// <summary>
        /// Each call starts another worker with a fresh Worker_argument, and Reset reaches only the
        /// one stored last.
        /// </summary>
        public void Inicilize() 
        {
            this.work_log = new BackgroundWorker();

            this.work_log.DoWork += log_DoWork;
            this.w_argument = new Worker_argument();
            this.work_log.RunWorkerAsync(w_argument);

            this.worker_inicilized = true;
        }

        void log_DoWork(object sender, DoWorkEventArgs e)
        {
            Worker_argument p = (Worker_argument)e.Argument;

            DataBase bd_log = new DataBase();
            bd_log.CreateNewDataBase+=new EventHandler(bd_log_CreateNewDataBase);
            // Tested before Inicialize, which receives this path, so exist tells whether the log
            // database was already there.
            bool exist = File.Exists(this.path_logs);

            bd_log.Inicialize(this.path_logs, Math.Pow(2,30).ToString());

            if (exist)
            {
                string version = string.Empty;

                try
                {
                    DataRowCollection queryResult = bd_log.LoadData("select VersionName from VersionLog").Rows;
                    if (queryResult.Count != 0)
                    {
                        version = queryResult[0].ItemArray[0] is string ? (string)queryResult[0].ItemArray[0] : string.Empty;
                    }
                }
                catch (Exception) 
                {
                }
                try
                {
                    bd_log.set_Query("create table if not exists VersionLog (VersionName text)");
                }
                catch (Exception) 
                {
                }
            }
            
            while (p.working)
            {
                try
                {
                    logItem log;
                    // An empty queue makes Dequeue throw, and the catch turns that into a
                    // one-second wait, so the worker polls. An item whose Insert throws has
                    // already been dequeued and is lost.
                    lock (log_items) log = log_items.Dequeue();
                    log.Insert(bd_log);
                }
                catch 
                {
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
            }

            // Reached after Reset clears working. The flag is read once per pass, so this waits
            // for any current sleep or insert to finish.
            bd_log.close_connection();
        }

        /// <summary>
        /// Sets up a new log database with the log tables and a VersionLog row holding
        /// _versionName. Failures are swallowed, and the items' Insert methods create their own
        /// table if it is still missing.
        /// </summary>
        void bd_log_CreateNewDataBase(object sender, EventArgs e)
        {
             try
             {
                 DataBase db = (DataBase)sender;
                 db.set_Query(StringResources.GetString(-114137877));
                 db.set_Query("create table if not exists AplicacionLogs (Log Text,Time Text);");
                 db.set_Query("create table if not exists ReportesLogs (LogClase Text,Log Text,Time Text);");
                 db.set_Query(@"insert into VersionLog(VersionName) values('" + _versionName + "');");
             }
             catch (Exception) 
             {
             }
        }

        public void Reset()
        {
            // Cleared first so later add calls throw instead of queuing items that no worker will
            // read.
            this.worker_inicilized = false;

            if(this.w_argument != null)
                this.w_argument.working = false;
            
            lock (log_items) this.log_items.Clear();
        }

        /// <summary>
        /// Adds a message to the log queue.
        /// </summary>
        /// <param name="text"></param>
        public void Add_Log(string text) 
        {
            if(!this.worker_inicilized)
                throw new InvalidOperationException("Logs are not inicilized, please call the Logs.Inicilize() funcion before");

            // Empty text, and any text sent while Activated is false, is dropped. Null text is
            // queued and stored as empty, since its quoted SQL value becomes ''.
            if (this.Activated && text != string.Empty)
                lock (log_items) this.log_items.Enqueue(new logItem(text));
        }

        /// <summary>
        /// Adds a class message to the log queue.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="lclass"></param>
        public void Add_ReportLog(string text,string lclass) 
        {
            if(!this.worker_inicilized)
                throw new InvalidOperationException("Logs are not inicilized, please call the Logs.Inicilize() funcion before");

            if (this.Activated && text != string.Empty)
                lock (log_items) this.log_items.Enqueue(new logReport(text,lclass));
        }

        public class Worker_argument 
        {
            public bool working = true;
        }
    }
}
