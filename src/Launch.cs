/*
 * Program entry point. It sets up WinForms rendering and log4net, logs the version and the local
 * IP address, and shows a borderless splash. It then hands control, together with the splash, to
 * MainController.RunApp.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELRERIX.Controllers;
using TELRERIX.Diagnostics;

namespace TELRERIX
{
    /// <summary>
    /// The start of the program: logging from App.config, a splash, then the main controller.
    /// </summary>
    static class Launch
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment for its common dialogs and clipboard.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            log4net.Config.XmlConfigurator.Configure();
            Logger.Log.Info("TELRERIX " + Application.ProductVersion + " starting.");
            // A failed IP lookup is only logged as a warning and does not stop start-up.
            try
            {
                Logger.Log.Info("Local IP address: " + Network.GetLocalIPAddress());
            }
            catch (Exception ex)
            {
                Logger.Log.Warn(ex.Message);
            }

            Form splash = new Form();
            splash.FormBorderStyle = FormBorderStyle.None;
            splash.StartPosition = FormStartPosition.CenterScreen;
            splash.ClientSize = new Size(320, 120);
            Label title = new Label();
            title.Dock = DockStyle.Fill;
            title.TextAlign = ContentAlignment.MiddleCenter;
            title.Font = new Font(title.Font.Name, title.Font.Size + 6, FontStyle.Bold);
            title.Text = "TELRERIX\r\nLoading...";
            splash.Controls.Add(title);
            splash.Show();
            // Refresh paints the splash at once, since no message loop is running yet.
            splash.Refresh();

            new MainController().RunApp(splash);
        }
    }
}
