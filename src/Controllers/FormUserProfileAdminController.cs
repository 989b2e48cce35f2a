/*
 * Reads the user list from the server into UserAccount objects and writes one user's editable
 * details back.
 */
using TELRERIX.Profile;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TELRERIX.Controllers
{
    class FormUserProfileAdminController
    {
        public List<UserAccount> GetUserList()
        {
            List<UserAccount> users = new List<UserAccount>();
            // The name "0" is passed as the query, and every returned row becomes one UserAccount.
            List<Dictionary<string, string>> rows = TELRERIX.Data.HttpIO.GetUserByName("0");
            foreach (Dictionary<string, string> row in rows)
            {
                UserAccount user = new UserAccount();
                // Id must be numeric text, since int.Parse throws otherwise.
                user.UserID = int.Parse(row["Id"]);
                user.UserAccountName = row["Name"];
                user.UserProfileName = row["Username"];
                user.Email = row["Email"];
                user.UserCompany = row["Company"];
                user.TelephoneNumber = row["PhoneNumber"];
                // Only the exact text "0" means unlocked; any other value, including an empty one,
                // marks the account locked.
                user.IsAccountLocked = (row["Locked"] == "0") ? false : true;
                user.PrimaryRole = row["PrimaryRole"];
                users.Add(user);
            }
            return users;
        }

        public bool UpdateUserDetails(UserAccount user)
        {
            // The id travels in the call rather than the body, and the username is not sent, so it
            // cannot be changed here; Locked is written back as "1" or "0".
            Dictionary<string, string> payload = new Dictionary<string, string>()
            {
                { "Email", user.Email },
                { "Name", user.UserAccountName },
                { "Company", user.UserCompany },
                { "PhoneNumber", user.TelephoneNumber },
                { "PrimaryRole", user.PrimaryRole },
                { "Locked",  user.IsAccountLocked ? "1" : "0" }
            };
            string json = JsonConvert.SerializeObject(payload);
            string response = TELRERIX.Data.HttpIO.UpdateUserAccountDetails(user.UserID, json);
            // Any reply text means the update failed.
            if (response == string.Empty)
            {
                return true;
            }
            return false;
        }
    }
}
