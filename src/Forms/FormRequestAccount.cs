/*
 * Gathers a new user's details, checks that the login name is not already in use, then sends the
 * profile as JSON with the password passed through EncryptPassword. The dialog closes with OK only
 * after AddUser succeeds. A taken name or a failed add leaves it open with the entered fields
 * kept, so the user can try again.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using TELRERIX.Controllers;

namespace TELRERIX.Forms
{
    /// <summary>
    /// Asks for a new account. The account starts locked until an administrator unlocks it.
    /// </summary>
    class FormRequestAccount : Form
    {
        private readonly FormRequestAccountController controller = new FormRequestAccountController();
        private TextBox textName;
        private TextBox textUsername;
        private TextBox textEmail;
        private TextBox textCompany;
        private TextBox textPhone;
        private TextBox textPassword;
        private Button buttonSubmit;
        private Button buttonCancel;

        public FormRequestAccount()
        {
            InitializeComponent();
        }

        private void buttonSubmit_Click(object sender, System.EventArgs e)
        {
            // A null reply is treated like no match, so the request goes ahead.
            List<Dictionary<string, string>> existing = controller.GetUserByName(textName.Text);
            if (existing != null && existing.Count > 0)
            {
                MessageBox.Show("The login name " + textName.Text + " is taken. Choose another.", "Request Account");
                return;
            }
            // Name holds the login name and Username the full name, matching the captions given to
            // these boxes in InitializeComponent.
            Dictionary<string, string> profile = new Dictionary<string, string>()
            {
                { "Name", textName.Text },
                { "Username", textUsername.Text },
                { "Email", textEmail.Text },
                { "Company", textCompany.Text },
                { "PhoneNumber", textPhone.Text },
                { "Password", UserAccountController.EncryptPassword(textPassword.Text) }
            };
            if (controller.AddUser(JsonConvert.SerializeObject(profile)))
            {
                MessageBox.Show("Your account was requested. An administrator unlocks it before you can log in.", "Request Account");
                DialogResult = DialogResult.OK;
            }
            else
            {
                // The log hint is the same text FormDesktop adds to its own failure messages.
                MessageBox.Show("The account could not be requested.\r\nCheck system log for more details.", "Request Account");
            }
        }

        private void InitializeComponent()
        {
            int y = 10;
            SuspendLayout();
            textName = FieldStack.Add(this, "Login name", "textName", ref y);
            textUsername = FieldStack.Add(this, "Full name", "textUsername", ref y);
            textEmail = FieldStack.Add(this, "Email", "textEmail", ref y);
            textCompany = FieldStack.Add(this, "Company", "textCompany", ref y);
            textPhone = FieldStack.Add(this, "Phone number", "textPhone", ref y);
            textPassword = FieldStack.Add(this, "Password", "textPassword", ref y);
            textPassword.UseSystemPasswordChar = true;
            buttonSubmit = new Button();
            buttonSubmit.Location = new System.Drawing.Point(15, y);
            buttonSubmit.Name = "buttonSubmit";
            buttonSubmit.Text = "Submit";
            buttonSubmit.Click += new System.EventHandler(buttonSubmit_Click);
            buttonCancel = new Button();
            buttonCancel.Location = new System.Drawing.Point(190, y);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(buttonSubmit);
            Controls.Add(buttonCancel);
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(285, y + 40);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "FormRequestAccount";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Request Account";
            ResumeLayout(false);
        }
    }
}
