/*
 * Keeps local inspection tables in step with a retention window counted in days. The day count is
 * a static field shared by all instances. ApplyRetentionWindow reloads it from the dias_visibleset
 * setting, marks records closed on or before the cutoff as synced, and inserts a summary row for
 * each into Cupsmartle. LogScheduledReports logs pending records in fixed seven-day windows around
 * today, and Flush runs it before ApplyRetentionWindow.
 */
using System.Collections;

internal sealed class RetentionManager : SolraRix.Model.Managers.Manager
{
   /// <summary>
   /// ApplyRetentionWindow overwrites this from configuration on every run, so a value set through
   /// SetRetentionDays lasts only until then.
   /// </summary>
   private static int retentionDays = 7;

   public RetentionManager()
   {
   }

   public static int GetRetentionDays()
   {
      return RetentionManager.retentionDays;
   }

   public static void SetRetentionDays(int value)
   {
      // Zero is accepted and gives a cutoff of today; only negative values throw.
      if (value < 0)
      {
         throw new System.Exception("El valor debe ser superior a 0");
      }
      RetentionManager.retentionDays = value;
   }

   public void LogScheduledReports()
   {
      // Past window: fecha_cierre from seven days ago through today, both ends inclusive, using a
      // fixed 7 rather than retentionDays. It keeps only rows with estado_actual below 8,
      // Estado_Send 3 and both check ids null.
      System.Data.DataRowCollection dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData("SELECT File_Index, Estado_Send, IDCheck, IDCheckXML FROM inspections_commerce WHERE fecha_cierre>='" + SolraRix.Utils.ConvertDateTimeToDateBD(System.DateTime.Today.Add(new System.TimeSpan(-7, 0, 0, 0))) + "' AND fecha_cierre <='" + SolraRix.Utils.ConvertDateTimeToDateBD(System.DateTime.Today) + "' AND estado_actual < 8 AND Estado_Send=3 AND idcheck IS NULL AND idcheckxml IS NULL").Rows;
      System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
      try
      {
         while (enumerator.MoveNext())
         {
            System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
            SolraRix.Utils.Logs.Add_ReportLog(StringResources.GetString(-114108257) + dataRow.ItemArray[0].ToString() + " => [ " + dataRow.ItemArray[1] + ", " + dataRow.ItemArray[2] + ", " + dataRow.ItemArray[3], StringResources.GetString(-114108196));
         }
      }
      finally
      {
         System.IDisposable disposable = enumerator as System.IDisposable;
         if (disposable != null)
         {
            disposable.Dispose();
         }
      }
      // Future window, from today through seven days ahead. Both windows include today, so a
      // record closed today is logged twice, once with each category text.
      dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData("SELECT File_Index, Estado_Send, IDCheck, IDCheckXML FROM inspections_commerce WHERE fecha_cierre>='" + SolraRix.Utils.ConvertDateTimeToDateBD(System.DateTime.Today) + "' AND fecha_cierre <='" + SolraRix.Utils.ConvertDateTimeToDateBD(System.DateTime.Today.Add(new System.TimeSpan(7, 0, 0, 0))) + "' AND estado_actual < 8 AND Estado_Send=3 AND idcheck IS NULL AND idcheckxml IS NULL").Rows;
      enumerator = dataRowCollection.GetEnumerator();
      try
      {
         while (enumerator.MoveNext())
         {
            System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
            SolraRix.Utils.Logs.Add_ReportLog(StringResources.GetString(-114108257) + dataRow.ItemArray[0].ToString() + " => [ " + dataRow.ItemArray[1] + ", " + dataRow.ItemArray[2] + ", " + dataRow.ItemArray[3], StringResources.GetString(-114108313));
         }
      }
      finally
      {
         System.IDisposable disposable = enumerator as System.IDisposable;
         if (disposable != null)
         {
            disposable.Dispose();
         }
      }
   }

   public void ApplyRetentionWindow()
   {
      try
      {
         // If reading or parsing the setting throws, the count falls back to 7 and 7 is stored
         // back.
         RetentionManager.retentionDays = int.Parse(SolraRix.Model.Managers.Master_Manager.ConfiguracionManager.get_("dias_visibleset"));
      }
      catch
      {
         RetentionManager.retentionDays = 7;
         SolraRix.Model.Managers.Master_Manager.ConfiguracionManager.set_("dias_visibleset", RetentionManager.retentionDays);
      }
      // With 7 days the cutoff is Today.AddDays(-7); the queries below take records closed on or
      // before it.
      System.DateTime startDate = System.DateTime.Today.AddDays(-RetentionManager.retentionDays);
      string insertPrefix = string.Empty;
      // A record is marked only when estado_actual is below 5, or is 8 with state_competition
      // other than 3, and its latest FacturadorEnvios_ComerInstacion entry by if_idSend has
      // CorrectaFactura true. A record with no such entry passes, because the iif falls back to 1.
      SolraRix.Model.Managers.Master_Manager.DataBase.set_Query("UPDATE inspections_commerce SET Synced = 1, DataSynced = datetime('now', 'localtime') WHERE fecha_cierre <= '" + SolraRix.Utils.ConvertDateTimeToDateBD(startDate) + "' AND (estado_actual<5 or (estado_actual=8 and state_competition!=3)) AND " + "iif(file_index in (select if_file_index from FacturadorEnvios_ComerInstacion), (select iif(CorrectaFactura,1,0) from FacturadorEnvios_ComerInstacion where if_file_index = file_index order by if_idSend desc limit 1), 1)=1");
      SolraRix.Model.Managers.Master_Manager.DataBase.set_Query("UPDATE inspections SET Synced = 1, DataSynced = datetime('now', 'localtime') WHERE FILE_INDEX in (SELECT file_index FROM inspections_commerce WHERE fecha_cierre <= '" + SolraRix.Utils.ConvertDateTimeToDateBD(startDate) + "');");
      System.Data.DataRowCollection dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData("SELECT file_index, Estado_Send, IDCheck, IDCheckXML FROM inspections_commerce WHERE fecha_cierre <= '" + SolraRix.Utils.ConvertDateTimeToDateBD(startDate) + "';").Rows;
      if (dataRowCollection.Count != 0)
      {
         insertPrefix = StringResources.GetString(-114106681);
         int insertedCount = 0;
         System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
         try
         {
            while (enumerator.MoveNext())
            {
               System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
               long fileIndex = long.Parse(dataRow.ItemArray[0].ToString());
               // A column counts as present when it is neither DBNull nor the text "N/D". Example:
               // the row (42, DBNull, "A1", "N/D") yields 42,'N/D','T','N/D' followed by today's
               // date.
               bool hasEstadoSend = !(dataRow.ItemArray[1] is System.DBNull) && !(dataRow.ItemArray[1].ToString() == "N/D");
               bool hasIdCheck = !(dataRow.ItemArray[2] is System.DBNull) && !(dataRow.ItemArray[2].ToString() == "N/D");
               bool hasIdCheckXml = !(dataRow.ItemArray[3] is System.DBNull) && !(dataRow.ItemArray[3].ToString() == "N/D");
               string insertQuery = string.Concat(new string[]
               {
                  insertPrefix,
                  "Cupsmartle VALUES(",
                  fileIndex.ToString(),
                  ",",
                  hasEstadoSend ? "'T'" : "'N/D'",
                  ",",
                  hasIdCheck ? "'T'" : "'N/D'",
                  ",",
                  hasIdCheckXml ? "'T'" : "'N/D'",
                  ",'",
                  SolraRix.Utils.ConvertDateTimeToDateBD(System.DateTime.Today),
                  StringResources.GetString(-114106842)
               });
               try
               {
                  SolraRix.Model.Managers.Master_Manager.DataBase.set_Query(insertQuery);
               }
               catch
               {
                  // A failing insert is skipped and the loop moves on, so one bad row does not
                  // stop the others.
                  continue;
               }
               insertedCount++;
            }
         }
         finally
         {
            System.IDisposable disposable = enumerator as System.IDisposable;
            if (disposable != null)
            {
               disposable.Dispose();
            }
         }
      }
   }

   public void SetData()
   {
      // Select * needs InspectionsTO1 to have the same column layout as inspections; files already
      // copied are left out by file_index.
      SolraRix.Model.Managers.Master_Manager.DataBase.set_Query("INSERT INTO InspectionsTO1 Select * From inspections where file_index not in (select file_index from inspectionsto1);");
   }

   public void Reset()
   {
      SolraRix.Model.Managers.Master_Manager.DataBase.set_Query("DELETE FROM InspectionsTO1;");
   }

   public void Flush()
   {
      this.LogScheduledReports();
      this.ApplyRetentionWindow();
   }
}
