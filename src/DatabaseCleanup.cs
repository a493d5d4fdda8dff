/*
 * Prunes local inspection records in a fixed sequence of steps. In most steps a select gathers the
 * matching file_index values, the values are logged as one comma-joined list, and a DELETE with
 * the same kind of condition follows; when the select is empty, both the log and the delete are
 * skipped. Several steps take their query and log texts from StringResources. The steps run in
 * order, so each sees the table after the earlier deletions. After the inspection steps, Refresh
 * purges synced InspectionsTO1 entries, removes inspections tied to synced InspectionsTO1 entries,
 * and finally calls FavoritoManager.CleanTable.
 */
using System.Collections;

internal sealed class DatabaseCleanup : SolraRix.Model.Managers.Manager
{
   public DatabaseCleanup()
   {
   }

   internal void Refresh()
   {
      try
      {
         // First step: a row matches when its FILE_INDEX lies within its own file_index_start to
         // file_index_end range, file_index_end is nonzero, and either ucp1 is non-empty or
         // adm_ucp is non-empty and not 'CHUSA'. Example: FILE_INDEX 40 with start 30, end 50 and
         // ucp1 'A' matches, but the same row with end 0 does not. A NULL ucp1 or adm_ucp makes
         // its comparison unknown in SQL, so that branch does not match.
         System.Data.DataRowCollection dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData("SELECT file_index FROM inspections WHERE  FILE_INDEX >= file_index_start AND FILE_INDEX <= file_index_end AND file_index_end !=0 AND (ucp1!='' OR (adm_ucp!='' and adm_ucp!='CHUSA'))").Rows;
         // Reset before each select, so every log line lists only the rows of its own step.
         string fileIndexes = string.Empty;
         // An empty result skips both the log and the DELETE for this step.
         if (dataRowCollection.Count != 0)
         {
            System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
                  // Each value gets a trailing separator, so rows 12 and 15 give "12, 15, ".
                  fileIndexes = fileIndexes + dataRow.ItemArray[0] + ", ";
               }
            }
            finally
            {
               // Disposes the enumerator when it supports disposal, as a foreach loop would.
               System.IDisposable disposable = enumerator as System.IDisposable;
               if (disposable != null)
               {
                  disposable.Dispose();
               }
            }
            // The log is written before the DELETE runs, so the list is recorded even if the
            // delete then throws.
            SolraRix.Utils.Logs.Add_Log("Se eliminan N Inspecciones>FI: " + fileIndexes + "| Descripción: Estas inspecciones se eliminan por estar pasadas de Fecha o tener incidencias establecidas");
            // The DELETE repeats the select's conditions instead of using the logged list, so it
            // removes whatever matches when it runs.
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query("DELETE FROM inspections WHERE FILE_INDEX >= file_index_start AND FILE_INDEX <= file_index_end AND file_index_end !=0 AND (ucp1!='' OR (adm_ucp!='' and adm_ucp!='CHUSA'))");
         }
         // Second step: rows not listed in InspectionsTO1 with state_add=0 whose adm_validated is
         // set and nonzero.
         dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData("SELECT file_index FROM inspections WHERE FILE_INDEX not in (select file_index from InspectionsTO1 where state_add=0) AND adm_validated!=0 AND adm_validated is not null").Rows;
         fileIndexes = string.Empty;
         if (dataRowCollection.Count != 0)
         {
            System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
                  fileIndexes = fileIndexes + dataRow.ItemArray[0] + ", ";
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
            SolraRix.Utils.Logs.Add_Log("Se eliminan N Inspecciones>FI: " + fileIndexes + "| Descripción: Inspecciones pasadas por rechazos");
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query("DELETE FROM inspections WHERE FILE_INDEX not in (select file_index from InspectionsTO1 where state_add=0) AND adm_validated=1;");
         }
         // The following steps take their select, delete and log texts from StringResources but
         // keep the same select, log, delete pattern. Several of them share one log suffix.
         dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData(StringResources.GetString(-114120678)).Rows;
         fileIndexes = string.Empty;
         if (dataRowCollection.Count != 0)
         {
            System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
                  fileIndexes = fileIndexes + dataRow.ItemArray[0] + ", ";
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
            SolraRix.Utils.Logs.Add_Log("Se eliminan N Inspecciones>FI: " + fileIndexes + "| Descripción: Inspecciones no pertenecientes para este TO2");
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query(StringResources.GetString(-114118739));
         }
         // Fourth step: rows with no InspectionsTO1 entry at all whose ADM_CPO_AGENT is null,
         // empty or 'CHUSA'. Here null is tested explicitly, unlike the comparisons of the first
         // step.
         dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData("SELECT File_Index from inspections where File_Index not in (select File_Index from InspectionsTO1) and (ADM_CPO_AGENT is null or ADM_CPO_AGENT = '' or ADM_CPO_AGENT = 'CHUSA')").Rows;
         fileIndexes = string.Empty;
         if (dataRowCollection.Count != 0)
         {
            System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
                  fileIndexes = fileIndexes + dataRow.ItemArray[0] + ", ";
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
            SolraRix.Utils.Logs.Add_Log("Se eliminan N Inspecciones>FI: " + fileIndexes + "| Descripción: Inspecciones sin agente asignado - CHUSA");
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query("DELETE FROM inspections WHERE FILE_INDEX not in (select file_index from InspectionsTO1) AND (ADM_CPO_AGENT is null or ADM_CPO_AGENT = '' or ADM_CPO_AGENT = 'CHUSA');");
         }
         // Fifth step: file indexes from inspectionscommitter that still exist in inspections and
         // lie within their own start and end range.
         dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData("SELECT file_index FROM inspectionscommitter WHERE File_Index in (select File_Index from inspections) and  FILE_INDEX >= file_index_start AND FILE_INDEX <= file_index_end").Rows;
         fileIndexes = string.Empty;
         if (dataRowCollection.Count != 0)
         {
            System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
                  fileIndexes = fileIndexes + dataRow.ItemArray[0] + ", ";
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
            SolraRix.Utils.Logs.Add_Log("Se eliminan N Inspecciones>FI: " + fileIndexes + "| Descripción: Inspecciones ya subidas");
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query("DELETE FROM inspections WHERE File_Index in (select File_Index from inspectionsCommitter);");
         }
         dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData(StringResources.GetString(-114119398)).Rows;
         fileIndexes = string.Empty;
         if (dataRowCollection.Count != 0)
         {
            System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
                  fileIndexes = fileIndexes + dataRow.ItemArray[0] + ", ";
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
            SolraRix.Utils.Logs.Add_Log(StringResources.GetString(-114119320) + fileIndexes + StringResources.GetString(-114119540));
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query(StringResources.GetString(-114119529));
         }
         dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData(StringResources.GetString(-114119454)).Rows;
         fileIndexes = string.Empty;
         if (dataRowCollection.Count != 0)
         {
            System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
                  fileIndexes = fileIndexes + dataRow.ItemArray[0] + ", ";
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
            SolraRix.Utils.Logs.Add_Log(StringResources.GetString(-114119608) + fileIndexes + StringResources.GetString(-114119540));
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query(StringResources.GetString(-114119575));
         }
         dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData(StringResources.GetString(-114125892)).Rows;
         fileIndexes = string.Empty;
         if (dataRowCollection.Count != 0)
         {
            System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
                  fileIndexes = fileIndexes + dataRow.ItemArray[0] + ", ";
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
            SolraRix.Utils.Logs.Add_Log(StringResources.GetString(-114126078) + fileIndexes + StringResources.GetString(-114119540));
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query(StringResources.GetString(-114126045));
         }
         dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData(StringResources.GetString(-114126197)).Rows;
         fileIndexes = string.Empty;
         if (dataRowCollection.Count != 0)
         {
            System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
                  fileIndexes = fileIndexes + dataRow.ItemArray[0] + ", ";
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
            SolraRix.Utils.Logs.Add_Log(StringResources.GetString(-114126123) + fileIndexes + StringResources.GetString(-114119540));
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query(StringResources.GetString(-114126328));
         }
         dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData(StringResources.GetString(-114126241)).Rows;
         fileIndexes = string.Empty;
         if (dataRowCollection.Count != 0)
         {
            System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
                  fileIndexes = fileIndexes + dataRow.ItemArray[0] + ", ";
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
            SolraRix.Utils.Logs.Add_Log(StringResources.GetString(-114126412) + fileIndexes + StringResources.GetString(-114119540));
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query(StringResources.GetString(-114126368));
         }
         // Runs without a row check, so this log line and the InspectionsTO1 purge below happen on
         // every call.
         SolraRix.Utils.Logs.Add_Log(StringResources.GetString(-114126526) + fileIndexes);
         // Removes InspectionsTO1 entries marked state_add=1 and Synced=1 whose file no longer
         // exists in inspections. It has to follow the inspection deletions above so that it also
         // catches the files they removed.
         SolraRix.Model.Managers.Master_Manager.DataBase.set_Query("DELETE FROM InspectionsTO1 WHERE state_add=1 and Synced = 1 and File_Index not in (select File_Index from inspections);");
         // The reverse case: inspections that still exist although their InspectionsTO1 entry is
         // marked state_add=1 and Synced=1.
         dataRowCollection = SolraRix.Model.Managers.Master_Manager.DataBase.LoadData("SELECT File_Index from inspections WHERE File_index in (SELECT File_Index from inspectionsTO1 WHERE state_add=1 and Synced = 1)").Rows;
         fileIndexes = string.Empty;
         if (dataRowCollection.Count != 0)
         {
            System.Collections.IEnumerator enumerator = dataRowCollection.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  System.Data.DataRow dataRow = (System.Data.DataRow)enumerator.Current;
                  fileIndexes = fileIndexes + dataRow.ItemArray[0] + ", ";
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
            SolraRix.Utils.Logs.Add_Log(StringResources.GetString(-114126763) + fileIndexes + StringResources.GetString(-114119540));
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query("DELETE FROM inspections WHERE File_index in (SELECT File_Index from inspectionsTO1 WHERE state_add=1 and Synced = 1);");
            // A second query from StringResources runs right after that delete, and only when this
            // step found rows.
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query(StringResources.GetString(-114124855));
         }
         // Runs last and unconditionally, after all inspection steps have finished.
         SolraRix.Model.Managers.Master_Manager.FavoritoManager.CleanTable();
      }
      catch
      {
         // Rethrows the exception unchanged; steps that have already run are not undone here.
         throw;
      }
   }
}
