/*
 * Handles user passwords: encryption with a fixed passphrase, sending a new password to the
 * server, and showing the password-change dialog. UpdatePassword sends the profile name and the
 * password exactly as given in a JSON body, so any encryption has to happen before the call, for
 * example through EncryptPassword.
 */
using System;
using TELRERIX;
using TELRERIX.Forms;
using Newtonsoft.Json;

namespace TELRERIX.Controllers
{
    class UserAccountController
    {
        /// <summary>
        /// The passphrase passed to Hash.Encrypt for every password encrypted here.
        /// </summary>
        static readonly String encryptionpass = "ENCRYPTION_PASSPHRASE_PLACEHOLDER"; // main pass
        public static string EncryptPassword(string password)
        {
            return Hash.Encrypt(password, encryptionpass);
        }

        public static bool UpdatePassword(int primaryID, string profileName, string password)
        {
            bool success = false;
            var payload = new System.Collections.Generic.Dictionary<string, string>();
            payload.Add("Name", profileName);
            payload.Add("Password", password);
            // The user id goes in the call, while the name and password form the body; an empty
            // reply means success.
            String reply = TELRERIX.Data.HttpIO.UpdateUserPassword(primaryID, JsonConvert.SerializeObject(payload));
            // An empty reply is success; any text is an error.
            if (reply.Length > 0)
            {
                Console.WriteLine("Something did not go well");
                return success;
            }
            success = true;
            return success;
        }

        public static bool ChangePasswordDialog(int userID, String userProfileName)
        {
            FormUserPasswordChange dialog = new FormUserPasswordChange();
            dialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            // The dialog reads the account name and id from static fields, so they are set before
            // ShowDialog.
            FormUserPasswordChange.AccountName = userProfileName;
            FormUserPasswordChange.UserID = userID;
            var result = dialog.ShowDialog();
            dialog.Close();
            // Close does not dispose a form shown with ShowDialog
            dialog.Dispose();
            // Returns true only when the dialog ended with OK.
            return result == System.Windows.Forms.DialogResult.OK;
        }
    }
}
