/*
 * Reads every stored banner image and turns each one into an ImageBrush.
 */
using SolraRix.Model.Managers;


using System.Windows.Media;


namespace SolraRix.Model.Managers
{
    public class BannerManager : Manager
    {
        

        public BannerManager()
            : base() 
        { }

        /// <summary>
        /// Each row's first column is cast to byte[] and converted by Utils.fromBytesToImageBrush.
        /// An empty Banner table gives an empty array, and a NULL foto makes the cast throw.
        /// </summary>
        public ImageBrush[] GetData()
        {
            System.Data.DataRowCollection data
                         = Master_Manager.DataBase.LoadData("SELECT foto FROM Banner").Rows;

            ImageBrush[] toReturn = new ImageBrush[data.Count];

            int i = 0;
            foreach (System.Data.DataRow d in data)
            {
                toReturn[i] = Utils.fromBytesToImageBrush((byte[])d.ItemArray[0]);
                i++;
            }
            return toReturn;
        }
        
    }
}
