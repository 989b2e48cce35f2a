/*
 * Password change dialog. On Load it names the account from the AccountName static. OK requires
 * both boxes to hold the same non-empty text, then passes UserID, AccountName and the output of
 * UserAccountController.EncryptPassword to UpdatePassword and reports the result.
 */
using System.Windows.Forms;
using TELRERIX.Controllers;

namespace TELRERIX.Forms
{
    /// <summary>
    /// Takes a new password twice for the account in the statics, which
    /// UserAccountController.ChangePasswordDialog sets before showing it.
    /// </summary>
    class FormUserPasswordChange : Form
    {
        public static string AccountName;
        public static int UserID;
        private Label labelAccount;
        private TextBox textPassword;
        private TextBox textConfirm;
        private Button buttonOK;
        private Button buttonCancel;

        public FormUserPasswordChange()
        {
            InitializeComponent();
        }

        // The statics are set after construction, so the account is named when the dialog shows
        private void FormUserPasswordChange_Load(object sender, System.EventArgs e)
        {
            labelAccount.Text = "Account: " + AccountName;
        }

        /// <summary>
        /// OK has no DialogResult, so the dialog stays open after a refused entry or a failed
        /// update and closes only when the change succeeds.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            if (textPassword.Text.Length == 0 || textPassword.Text != textConfirm.Text)
            {
                MessageBox.Show("Enter the same new password twice.", "Change Password");
                return;
            }
            // The typed text goes to UpdatePassword only after passing through EncryptPassword.
            bool changed = UserAccountController.UpdatePassword(UserID, AccountName, UserAccountController.EncryptPassword(textPassword.Text));
            MessageBox.Show(changed ? "The password was changed." : "The password could not be changed.\r\nCheck system log for more details.", "Change Password");
            if (changed)
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void InitializeComponent()
        {
            int y = 35;
            labelAccount = new Label();
            buttonOK = new Button();
            buttonCancel = new Button();
            SuspendLayout();
            labelAccount.Location = new System.Drawing.Point(15, 10);
            labelAccount.AutoSize = true;
            textPassword = FieldStack.Add(this, "New password", "textPassword", ref y);
            textPassword.UseSystemPasswordChar = true;
            textConfirm = FieldStack.Add(this, "Confirm new password", "textConfirm", ref y);
            textConfirm.UseSystemPasswordChar = true;
            buttonOK.Location = new System.Drawing.Point(15, 130);
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "OK";
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            buttonCancel.Location = new System.Drawing.Point(190, 130);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            ClientSize = new System.Drawing.Size(285, 170);
            Controls.Add(labelAccount);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "FormUserPasswordChange";
            Text = "Change Password";
            Load += new System.EventHandler(FormUserPasswordChange_Load);
            ResumeLayout(false);
        }
    }
}
