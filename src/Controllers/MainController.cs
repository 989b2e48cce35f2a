/*
 * Swaps the splash screen for the desktop form and runs the message loop until the desktop closes.
 */
using TELRERIX.Forms;
using System.Windows.Forms;

namespace TELRERIX.Controllers
{
    class MainController
    {
        public void RunApp(Form splashForm)
        {
            Form desktop = new FormDesktop();
            desktop.Show();
            splashForm.Close();

            Application.Run(desktop);
        }
    }
}
