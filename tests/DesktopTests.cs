using System.Linq;
using System.Windows.Forms;
using TELRERIX.Forms;
using Xunit;

namespace TELRERIX.Tests
{
    public class DesktopTests
    {
        // The desktop as the program starts it: shown, then the login dialog answered
        internal static FormDesktop LogIn(string name, string password)
        {
            FormDesktop desktop = new FormDesktop();
            desktop.Show();
            Ui.PumpUntil(() => desktop.Text != "TELRERIX" || !desktop.Visible);
            return desktop;
        }

        internal static (string, System.Action<Form>) LoginStep(string name, string password, string button = "buttonLogIn")
        {
            return ("FormLogin", f =>
            {
                Ui.Find<TextBox>(f, "textName").Text = name;
                Ui.Find<TextBox>(f, "textPassword").Text = password;
                Ui.Click(f, button);
            });
        }

        [Fact]
        public void LoginAcceptsTheRightPasswordAndRefusesAWrongOne()
        {
            Ui.Run(() =>
            {
                FormDesktop desktop = LogIn("librarian", "librarian-pass");
                Assert.Equal("Lee Librarian", FormDesktop.UsersName);
                Assert.Equal("Acme Electronics", FormDesktop.CurrentCompany);
                Assert.Contains("Server version: 1.0.0", Ui.Find<StatusStrip>(desktop, "statusStrip").Items[0].Text);
                Assert.Contains("The name or password was refused.", Ui.Messages);
            },
            LoginStep("librarian", "wrong"),
            LoginStep("librarian", "librarian-pass"));
        }
    }
}
