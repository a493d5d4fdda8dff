/*
 * Carries a snapshot of task progress: a maximum, a current value, a description and two
 * completion flags, or, through the second constructor, only a connection state. Values are fixed
 * at construction and exposed through read-only getters.
 */
namespace SolraRix.Connection
{
    public class TaskProgressEventHandle
    {
        //Variables Initialization
        private int max;
        private int val;
        private string desc;
        private bool complete_tasks;
        private bool complete_data_props;
        /// <summary>
        /// Defaults to true so snapshots built by the progress constructor report connected. Only
        /// the second constructor can set it to false.
        /// </summary>
        private bool is_connected = true;

        //Constructor
        public TaskProgressEventHandle(int maximum, int value, string description, bool completeAll, bool completeDataProperties)
        {
            this.max = maximum;
            this.val = value;
            this.desc = description;
            this.complete_tasks = completeAll;
            this.complete_data_props = completeDataProperties;
        }
        /// <summary>
        /// Leaves max and val at 0, desc null and both completion flags false, so only IsConnected
        /// carries meaning on such an instance.
        /// </summary>
        public TaskProgressEventHandle(bool isConnected)
        {
            this.is_connected = isConnected;
        }

        //Getter And Setter Method
        public int Maximum
        {
            get
            {
                return this.max;
            }
        }
        public int Value
        {
            get
            {
                return this.val;
            }
        }
        public string Description
        {
            get
            {
                return this.desc;
            }
        }
        public bool CompleteAll
        {
            get
            {
                return this.complete_tasks;
            }
        }
        public bool CompleteDataProperties
        {
            get
            {
                return this.complete_data_props;
            }
        }
        public bool IsConnected
        {
            get
            {
                return this.is_connected;
            }
        }
    }
}
