/*
 * Fetches one design request record and shows the browse dialog for a given key.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace TELRERIX.Controllers
{
    class FormDesignBrowseController
    {
        public Dictionary<string, string> GetDesignRecord(int key)
        {
            return TELRERIX.Data.HttpIO.GetDesignRequest(key);
        }

        public void DisplayForm(int key, Form parent)
        {
            TELRERIX.Forms.FormDesignBrowse dialog = new TELRERIX.Forms.FormDesignBrowse();
            // The dialog reads the key from a static field, so it is set before ShowDialog.
            TELRERIX.Forms.FormDesignBrowse.Key = key;
            dialog.Owner = parent;
            dialog.ShowDialog();
            dialog.Close();
        }
    }
}
