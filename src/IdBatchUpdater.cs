internal sealed class IdBatchUpdater
{
   public IdBatchUpdater()
   {
   }

   internal static void BuildBatchedUpdateQueries(SolraRix.Model.DTO.DTO[] objects, string tableName)
   {
      if (tableName == null || tableName == string.Empty)
      {
         throw new System.ArgumentException(StringResources.GetString(-114131627));
      }
      if (objects.Length != 0)
      {
         SolraRix.Concatenater concatenater = new SolraRix.Concatenater();
         string text = "DELETE FROM " + tableName + " WHERE id in (";
         int num = 1;
         int num2 = 1;
         int num3 = 500;
         do
         {
            concatenater.Add(text + objects[(num - 1) * num3].id);
            int num4 = System.Math.Min(num3 * num, objects.Length);
            while (num2 < num4)
            {
               concatenater.Add(", " + objects[num2].id);
               num2++;
            }
            concatenater.Add(");");
            SolraRix.Model.Managers.Master_Manager.DataBase.set_Query(concatenater.Concatenate());
            concatenater.Reset();
            num++;
         }
         while ((num - 1) * num3 < objects.Length);
      }
   }
}
