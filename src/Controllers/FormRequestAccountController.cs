/*
 * Looks up users by name and creates new accounts through the data layer.
 */
using TELRERIX.Forms;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TELRERIX.Controllers
{
    class FormRequestAccountController
    {
        public List<Dictionary<string, string>> GetUserByName(string name)
        {
            return TELRERIX.Data.HttpIO.GetUserByName(name);
        }

        public bool AddUser(string userProfile)
        {
            // create account
            List<Dictionary<string, string>> accountInfo =
                TELRERIX.Data.HttpIO.AddNewUser(userProfile);
            // Returns true when the server sends back at least one row for the new account.
            if ( accountInfo.Count > 0 ) 
            {
                return true;
            }
            return false;
        }

    }
}
