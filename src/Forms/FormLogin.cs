/*
 * Collects a login name and password and sends them as JSON, with the password passed through
 * EncryptPassword. The dialog closes with OK only once AuthorizeUser returns an account. A null
 * reply keeps the dialog open with the password cleared, and Request Account opens the account
 * request dialog without closing this one.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using TELRERIX.Controllers;

namespace TELRERIX.Forms
{
    /// <summary>
    /// Signs a user in for FormDesktop. A refused name or password asks again; User holds the
    /// accepted account's row once the dialog closes with OK.
    /// </summary>
    class FormLogin : Form
    {
        public Dictionary<string, string> User;
        private readonly Form1Controller controller = new Form1Controller();
        private TextBox textName;
        private TextBox textPassword;
        private Button buttonLogIn;
        private Button buttonRequestAccount;
        private Button buttonCancel;

        public FormLogin()
        {
            InitializeComponent();
        }

        private void buttonLogIn_Click(object sender, System.EventArgs e)
        {
            Dictionary<string, string> auth = new Dictionary<string, string>()
            {
                { "Name", textName.Text },
                { "Password", UserAccountController.EncryptPassword(textPassword.Text) }
            };
            // User is overwritten on each attempt, so after a refusal it stays null until an
            // attempt succeeds.
            User = controller.AuthorizeUser(JsonConvert.SerializeObject(auth));
            if (User == null)
            {
                MessageBox.Show("The name or password was refused.", "Log In");
                textPassword.Clear();
                return;
            }
            // Setting DialogResult closes the modal dialog, and ShowDialog then returns OK.
            DialogResult = DialogResult.OK;
        }

        private void buttonRequestAccount_Click(object sender, System.EventArgs e)
        {
            new FormRequestAccount().ShowDialog(this);
        }

        private void InitializeComponent()
        {
            int y = 10;
            SuspendLayout();
            textName = FieldStack.Add(this, "Login name", "textName", ref y);
            textPassword = FieldStack.Add(this, "Password", "textPassword", ref y);
            textPassword.UseSystemPasswordChar = true;
            buttonLogIn = new Button();
            buttonLogIn.Location = new System.Drawing.Point(15, y);
            buttonLogIn.Name = "buttonLogIn";
            buttonLogIn.Text = "Log In";
            buttonLogIn.Click += new System.EventHandler(buttonLogIn_Click);
            buttonRequestAccount = new Button();
            buttonRequestAccount.Location = new System.Drawing.Point(95, y);
            buttonRequestAccount.Name = "buttonRequestAccount";
            buttonRequestAccount.Text = "Request Account";
            buttonRequestAccount.AutoSize = true;
            buttonRequestAccount.Click += new System.EventHandler(buttonRequestAccount_Click);
            buttonCancel = new Button();
            buttonCancel.Location = new System.Drawing.Point(215, y);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(buttonLogIn);
            Controls.Add(buttonRequestAccount);
            Controls.Add(buttonCancel);
            AcceptButton = buttonLogIn;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(305, y + 40);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "FormLogin";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Log In";
            ResumeLayout(false);
        }
    }
}
