/*
 * Polls one URL from a background thread to track whether the connection works and whether it is
 * slow. Start builds a fresh BackgroundWorker whose DoWork loop sends a GET at once and then every
 * ten seconds, stores the outcome in _Success and _IsSlow, and reports progress after each check.
 * The progress handler then invokes the handlers added through AddStatusChanged. Stop clears
 * _IsChecking and requests cancellation, which the loop notices at its next check. IsSlow and
 * LastSucceeded only read the flags the worker last wrote.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows.Threading;

internal sealed class ConnectionMonitor : System.Windows.Threading.DispatcherObject
{
   private System.ComponentModel.BackgroundWorker _BackgroundWorker;

   private string _URL4Ping = "http://www.listings-host.example/conexion";

   /// <summary>
   /// Slow threshold in milliseconds, compared with the measured round trip of a successful
   /// request. It is separate from the 10000 ms request timeout, so a reply after 6200 ms counts as
   /// successful and slow.
   /// </summary>
   private long _TimeOut = 5000L;

   /// <summary>
   /// Start does nothing while this is true, and the DoWork loop runs only while it stays true.
   /// </summary>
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
      if (!this._IsChecking)
      {
         this.ResetState();
         try
         {
            // A worker left from an earlier Start and Stop is cancelled and disposed here. Its
            // loop also tests its own CancellationPending, so it still exits even though
            // _IsChecking is set back to true below.
            if (this._BackgroundWorker != null)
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
            // Set before RunWorkerAsync because the DoWork loop ends at once if it finds the flag
            // false when it begins.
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
      bool pingedBefore = false;
      while (this._IsChecking)
      {
         System.Net.HttpWebRequest httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(this._URL4Ping);
         httpWebRequest.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/vnd.ms-powerpoint, application/vnd.ms-excel, application/msword, application/x-shockwave-flash, application/QVOD, application/QVOD, */*";
         httpWebRequest.Headers.Add("Accept-Language", "es-es,es;q=0.9,en-gb;q=0.8,en;q=0.7");
         httpWebRequest.Headers.Add("Cache-Control", "no-cache");
         httpWebRequest.Method = "GET";
         httpWebRequest.Timeout = 10000;
         System.ComponentModel.BackgroundWorker backgroundWorker = (System.ComponentModel.BackgroundWorker)sender;
         int pingTime = 0;
         bool success = false;
         // The pause comes before the stop check, so after Stop the loop may sleep for up to ten
         // more seconds before it exits.
         if (pingedBefore)
         {
            System.Threading.Thread.Sleep(10000);
         }
         pingedBefore = true;
         if (!this._IsChecking || backgroundWorker.CancellationPending)
         {
            break;
         }
         pingTime = System.Environment.TickCount;
         success = false;
         try
         {
            using (System.Net.HttpWebResponse httpWebResponse = (System.Net.HttpWebResponse)httpWebRequest.GetResponse())
            {
               using (System.IO.Stream responseStream = httpWebResponse.GetResponseStream())
               {
                  if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                  {
                     success = true;
                     pingTime = System.Environment.TickCount - pingTime;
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
         if (success)
         {
            // Example: a 200 reply after 6200 ms gives 6200 >= 5000, so _IsSlow becomes true; a
            // reply after 800 ms leaves it false.
            this._IsSlow = pingTime >= this._TimeOut;
         }
         else
         {
            this._IsSlow = false;
         }
         if (!this._IsChecking || backgroundWorker.CancellationPending)
         {
            break;
         }
         backgroundWorker.ReportProgress(0);
      }
   }

   /// <summary>
   /// Adds the handler without a lock. It builds a combined list from the value it read and
   /// publishes it only if the field still holds that value; otherwise CompareExchange returns the
   /// newer list and the loop retries with it.
   /// </summary>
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
      if (this.ConnectionChanged != null)
      {
         this.ConnectionChanged(this, new System.EventArgs());
      }
   }

   private void bgCheckerOnline_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
   {
   }

   /// <summary>
   /// Does nothing if no check is running. Cancellation is only a request, and the worker may still
   /// be sleeping or waiting on a request when this returns.
   /// </summary>
   public void Stop()
   {
      if (this._IsChecking)
      {
         this._BackgroundWorker.CancelAsync();
         this._IsChecking = false;
         this._Success = false;
      }
   }

   public bool IsSlow()
   {
      return this._IsSlow;
   }

   public bool LastSucceeded()
   {
      return this._Success;
   }

   private void ResetState()
   {
      this._IsSlow = false;
      this._IsChecking = false;
      this._Success = false;
   }
}
