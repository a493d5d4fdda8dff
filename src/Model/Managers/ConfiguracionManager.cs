/*
 * Stores named settings as text in Master_Manager.DataBaseConfig and reads them back. get_ and
 * set_ do all the database work, building queries from resource strings around the item name and
 * value. Every other method fixes the item name to one resource string and calls them, parsing
 * values or supplying a default where needed.
 */
using System.Data;
using SolraRix.Model.DTO;

namespace SolraRix.Model.Managers {
    public class ConfiguracionManager : Manager {
        public ConfiguracionManager() {
        }

        /// <summary>
        /// Returns string.Empty both when no row matches and when the first column is not a string,
        /// so a missing setting and a null value look the same.
        /// </summary>
        public string get_(string item) {
            DataRowCollection rows =  Master_Manager.DataBaseConfig.LoadData(StringResources.GetString(-114111409) + item + StringResources.GetString(-114107764)).Rows;
            string str;
            if (rows.Count == 0)
                str = string.Empty;
            else
                str = rows[0].ItemArray[0] is string ? (string)rows[0].ItemArray[0] : string.Empty;
            return str;
        }

        public void set_(string item, string val) {
            DataRowCollection rows = Master_Manager.DataBaseConfig.LoadData(StringResources.GetString(-114111373) + item + StringResources.GetString(-114107764)).Rows;
            // The lookup decides which query runs. With no row, one query carries the item and
            // then the value; otherwise another carries the value and then the item. Both are
            // inserted into the text as they are.
            if (rows.Count == 0)
                Master_Manager.DataBaseConfig.set_Query(StringResources.GetString(-114117726) + item + StringResources.GetString(-114107394) + val + StringResources.GetString(-114107652));
            else
                Master_Manager.DataBaseConfig.set_Query(StringResources.GetString(-114117654) + val + StringResources.GetString(-114107858) + item + StringResources.GetString(-114107764));
        }

        /// <summary>
        /// Stores any value through ToString; a null val throws NullReferenceException.
        /// </summary>
        public void set_(string item, object val) {
            set_(item, val.ToString());
        }

        public string get_last_view_mode() {
            return get_(StringResources.GetString(-114117886));
        }
        public void set_last_view_mode(string val) {
            set_(StringResources.GetString(-114117886), val);
        }

        public string get_last_operation() {
            return this.get_(StringResources.GetString(-114117865));
        }
        public void set_last_operation(string val) {
            set_(StringResources.GetString(-114117865), val);
        }

        public string get_facebook() {
            return this.get_(StringResources.GetString(-114117828));
        }
        public string get_tweeter() {
            return this.get_(StringResources.GetString(-114117813));
        }
        public string get_dorlevan() {
            return this.get_(StringResources.GetString(-114117799));
        }
        public string get_youtube() {
            return this.get_(StringResources.GetString(-114117781));
        }
        public string get_contact_mail() {
            return this.get_(StringResources.GetString(-114117767));
        }
        public string get_contact_phone() {
            return this.get_(StringResources.GetString(-114118004));
        }

        public int get_max_properties_to_show() {
            string valor =  get_(StringResources.GetString(-114118000));
            // An unset value reads as 0; text that is not an integer makes int.Parse throw
            // FormatException.
            return valor == string.Empty ? 0 : int.Parse(valor);
        }

        public void set_max_properties_to_show(int val) {
            set_(StringResources.GetString(-114118000), val);
        }

        /// <summary>
        /// An empty setting is first written as the maximized value and then read again, so the
        /// first call stores that default and later calls return it.
        /// </summary>
        public string get_window_state() {
            string str =  get_(StringResources.GetString(-114117955));
            if (str == string.Empty) {
                this.set_window_state_maximized();
                str =  get_(StringResources.GetString(-114117955));
            }
            return str;
        }
        /// <summary>
        /// These three setters each write one fixed value under the item name that get_window_state
        /// reads.
        /// </summary>
        public void set_window_state_maximized() {
            set_(StringResources.GetString(-114117955), StringResources.GetString(-114117952));
        }
        public void set_window_state_minimized() {
            set_(StringResources.GetString(-114117955), StringResources.GetString(-114117936));
        }
        public void set_window_state_normal() {
            set_(StringResources.GetString(-114117955), StringResources.GetString(-114117920));
        }
    }
}
