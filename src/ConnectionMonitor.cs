using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows.Threading;

internal sealed class ConnectionMonitor : System.Windows.Threading.DispatcherObject
{
   private System.ComponentModel.BackgroundWorker _BackgroundWorker;

   private string _URL4Ping = "http://www.listings-host.example/conexion";

   private long _TimeOut = 5000L;

   private bool _IsChecking = false;

   private System.EventHandler ConnectionChanged = null;

   private bool _IsSlow = false;

   private bool _Success = false;

   public ConnectionMonitor()
   {
   }

   public ConnectionMonitor(string URL) : this()
   {
      this._URL4Ping = URL;
   }

   public void Start()
   {
      bool isChecking = this._IsChecking;
      bool flag = isChecking;
      if (!flag)
      {
         this.Unsubscribe();
         try
         {
            bool flag2 = this._BackgroundWorker != null;
            bool flag3 = flag2;
            if (flag3)
            {
               this._BackgroundWorker.CancelAsync();
               this._BackgroundWorker.Dispose();
               this._BackgroundWorker = null;
            }
            this._BackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this._BackgroundWorker.WorkerReportsProgress = true;
            this._BackgroundWorker.WorkerSupportsCancellation = true;
            this._BackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgCheckerOnline_DoWork);
            this._BackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgCheckerOnline_ProgressChanged);
            this._BackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgCheckerOnline_RunWorkerCompleted);
            this._IsChecking = true;
            this._BackgroundWorker.RunWorkerAsync();
         }
         catch
         {
            this._IsChecking = false;
         }
      }
   }

   private void bgCheckerOnline_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
   {
      bool flag = false;
      while (this._IsChecking)
      {
         System.Net.HttpWebRequest httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(this._URL4Ping);
         httpWebRequest.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/vnd.ms-powerpoint, application/vnd.ms-excel, application/msword, application/x-shockwave-flash, application/QVOD, application/QVOD, */*";
         httpWebRequest.Headers.Add("Accept-Language", "es-es,es;q=0.9,en-gb;q=0.8,en;q=0.7");
         httpWebRequest.Headers.Add("Cache-Control", "no-cache");
         httpWebRequest.Method = "GET";
         httpWebRequest.Timeout = 10000;
         System.ComponentModel.BackgroundWorker backgroundWorker = (System.ComponentModel.BackgroundWorker)sender;
         int num = 0;
         bool success = false;
         bool flag2 = flag;
         if (flag2)
         {
            System.Threading.Thread.Sleep(10000);
         }
         flag = true;
         bool isChecking = this._IsChecking;
         bool flag3 = !isChecking;
         if (flag3)
         {
            break;
         }
         num = System.Environment.TickCount;
         success = false;
         try
         {
            using (System.Net.HttpWebResponse httpWebResponse = (System.Net.HttpWebResponse)httpWebRequest.GetResponse())
            {
               using (System.IO.Stream responseStream = httpWebResponse.GetResponseStream())
               {
                  bool flag5 = httpWebResponse.StatusCode == System.Net.HttpStatusCode.OK;
                  bool flag6 = flag5;
                  if (flag6)
                  {
                     success = true;
                     num = System.Environment.TickCount - num;
                  }
                  else
                  {
                     success = false;
                  }
               }
            }
         }
         catch (System.Exception)
         {
            success = false;
         }
         this._Success = success;
         bool flag7 = success;
         if (flag7)
         {
            this._IsSlow = num >= this._TimeOut;
         }
         else
         {
            this._IsSlow = false;
         }
         isChecking = this._IsChecking;
         bool flag8 = !isChecking;
         if (flag8)
         {
            break;
         }
         backgroundWorker.ReportProgress(0);
      }
   }

   public void AddStatusChanged(System.EventHandler handler)
   {
      System.EventHandler eventHandler = this.ConnectionChanged;
      System.EventHandler eventHandler2;
      do
      {
         eventHandler2 = eventHandler;
         System.EventHandler value = (System.EventHandler)System.Delegate.Combine(eventHandler2, handler);
         eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.ConnectionChanged, value, eventHandler2);
      }
      while (eventHandler != eventHandler2);
   }

   public void RemoveStatusChanged(System.EventHandler handler)
   {
      System.EventHandler eventHandler = this.ConnectionChanged;
      System.EventHandler eventHandler2;
      do
      {
         eventHandler2 = eventHandler;
         System.EventHandler value = (System.EventHandler)System.Delegate.Remove(eventHandler2, handler);
         eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.ConnectionChanged, value, eventHandler2);
      }
      while (eventHandler != eventHandler2);
   }

   private void bgCheckerOnline_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
   {
      bool flag = this.ConnectionChanged != null;
      if (flag)
      {
         this.ConnectionChanged(this, new System.EventArgs());
      }
   }

   private void bgCheckerOnline_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
   {
   }

   public void Stop()
   {
      bool isChecking = this._IsChecking;
      bool flag = isChecking;
      if (flag)
      {
         this._BackgroundWorker.CancelAsync();
         this._IsChecking = false;
         this._Success = false;
      }
   }

   public bool IsSlow()
   {
      bool isSlow = this._IsSlow;
      return isSlow;
   }

   public bool LastSucceeded()
   {
      bool success = this._Success;
      return success;
   }

   private void Unsubscribe()
   {
      this._IsSlow = false;
      this._IsChecking = false;
      this._Success = false;
   }
}
