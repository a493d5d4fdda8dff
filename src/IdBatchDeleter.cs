/// <summary>
/// Deletes rows of a named table by id, sending one DELETE ... WHERE id in (...) statement for each
/// batch of up to 500 objects. A null or empty table name throws ArgumentException, and an empty
/// array sends nothing. Example: 1201 objects give three statements with 500, 500 and 201 ids; the
/// loop then stops because (4 - 1) * 500 = 1500 is not below 1201.
/// </summary>
internal sealed class IdBatchDeleter
{
   public IdBatchDeleter()
   {
   }

   internal static void DeleteByIdInBatches(SolraRix.Model.DTO.DTO[] objects, string tableName)
   {
      if (tableName == null || tableName == string.Empty)
      {
         throw new System.ArgumentException(StringResources.GetString(-114131627));
      }
      if (objects.Length != 0)
      {
         SolraRix.Concatenater concatenater = new SolraRix.Concatenater();
         string deletePrefix = "DELETE FROM " + tableName + " WHERE id in (";
         int batchNumber = 1;
         int index = 0;
         int batchSize = 500;
         do
         {
            concatenater.Add(deletePrefix + objects[index++].id);
            int batchEnd = System.Math.Min(batchSize * batchNumber, objects.Length);
            while (index < batchEnd)
            {
               concatenater.Add(", " + objects[index].id);
               index++;
            }
            concatenater.Add(");");
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query(concatenater.Concatenate());
            concatenater.Reset();
            batchNumber++;
         }
         while ((batchNumber - 1) * batchSize < objects.Length);
      }
   }
}
