/*
 * Exercises the controllers against a live server: the mapping between status codes and their
 * labels, account creation, and saving an edited profile. NewUser serialises a profile dictionary
 * with an encrypted password, adds it through FormRequestAccountController and asserts that the
 * add succeeded. The tests build names with Ui.Unique, so that repeated runs against data the
 * server keeps never collide.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TELRERIX.Controllers;
using TELRERIX.Profile;
using Xunit;

namespace TELRERIX.Tests
{
    /// <summary>
    /// The controllers against the running stand-in server.
    /// </summary>
    public class ServerTests
    {
        internal static string NewUser(string name, string password)
        {
            string profile = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "Name", name }, { "Username", "Test " + name }, { "Email", name + "@test.example" },
                { "Company", "Globex Industries" }, { "PhoneNumber", "555" },
                { "Password", UserAccountController.EncryptPassword(password) }
            });
            // AddUser returns false when the name already exists, so this assertion fails for any
            // reused name.
            Assert.True(new FormRequestAccountController().AddUser(profile));
            return profile;
        }

        [Fact]
        public void StatusCodesMapTheServersLabels()
        {
            RequestStatusCodes codes = new RequestStatusCodes();
            // The list holds eleven codes, including the 9999 entry for not required.
            Assert.Equal(11, codes.RequestStatusCodeList.Count);
            Assert.Equal(RequestStatusCodes.STATUS_QC_READY, codes.GetKeyFromValue("qc - ready"));
            Assert.Equal(4, RequestStatusCodes.STATUS_QC_READY);
            Assert.Equal(9999, RequestStatusCodes.STATUS_NOT_REQUIRED);
            // A label that is not in the list gives 0 rather than throwing, and an unknown key
            // gives an empty string.
            Assert.Equal(0, codes.GetKeyFromValue("Ready for QC"));
            Assert.Equal("CANCELLED", new RequestStatusCodeController().GetTextFromKey(10));
            Assert.Equal(string.Empty, codes.GetValueFromKey(12345));
            Assert.Equal(3, new RequestStatusCodeController().GetKeyFromText("Checked out"));
        }

        [Fact]
        public void AnAddedAccountIsFoundAndItsNameCannotBeTakenAgain()
        {
            FormRequestAccountController controller = new FormRequestAccountController();
            string name = Ui.Unique("acct");
            string profile = NewUser(name, "pw");
            // Single fails when the name matches no account or more than one.
            Dictionary<string, string> found = controller.GetUserByName(name).Single();
            // A new account starts locked, with "1" in the Locked field, and has the Unregistered
            // role.
            Assert.Equal("1", found["Locked"]);
            Assert.Equal("Unregistered", found["PrimaryRole"]);
            Assert.False(controller.AddUser(profile));
        }

        [Fact]
        public void AnEditedProfileIsSavedAndListed()
        {
            FormUserProfileAdminController controller = new FormUserProfileAdminController();
            string name = Ui.Unique("prof");
            NewUser(name, "pw");
            UserAccount user = controller.GetUserList().Single(u => u.UserAccountName == name);
            user.TelephoneNumber = "555-0199";
            user.IsAccountLocked = false;
            Assert.True(controller.UpdateUserDetails(user));
            // The list is read again from the server, so the check covers saved data and not the
            // local object.
            UserAccount again = controller.GetUserList().Single(u => u.UserAccountName == name);
            Assert.Equal("555-0199", again.TelephoneNumber);
            Assert.False(again.IsAccountLocked);
        }
    }
}
