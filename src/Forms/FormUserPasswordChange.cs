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
        private Label labelPassword;
        private Label labelConfirm;
        private TextBox textPassword;
        private TextBox textConfirm;
        private Button buttonOK;
        private Button buttonCancel;

        public FormUserPasswordChange()
        {
            InitializeComponent();
            labelAccount.Text = "Account: " + AccountName;
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            if (textPassword.Text.Length == 0 || textPassword.Text != textConfirm.Text)
            {
                MessageBox.Show("Enter the same new password twice.", "Change Password");
                return;
            }
            bool changed = UserAccountController.UpdatePassword(UserID, AccountName, UserAccountController.EncryptPassword(textPassword.Text));
            MessageBox.Show(changed ? "The password was changed." : "The password could not be changed.\r\nCheck system log for more details.", "Change Password");
            if (changed)
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void InitializeComponent()
        {
            labelAccount = new Label();
            labelPassword = new Label();
            labelConfirm = new Label();
            textPassword = new TextBox();
            textConfirm = new TextBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            SuspendLayout();
            labelAccount.Location = new System.Drawing.Point(15, 10);
            labelAccount.AutoSize = true;
            labelPassword.Location = new System.Drawing.Point(15, 35);
            labelPassword.AutoSize = true;
            labelPassword.Text = "New password";
            textPassword.Location = new System.Drawing.Point(15, 50);
            textPassword.Name = "textPassword";
            textPassword.Width = 200;
            textPassword.UseSystemPasswordChar = true;
            labelConfirm.Location = new System.Drawing.Point(15, 80);
            labelConfirm.AutoSize = true;
            labelConfirm.Text = "Confirm new password";
            textConfirm.Location = new System.Drawing.Point(15, 95);
            textConfirm.Name = "textConfirm";
            textConfirm.Width = 200;
            textConfirm.UseSystemPasswordChar = true;
            buttonOK.Location = new System.Drawing.Point(15, 130);
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "OK";
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            buttonCancel.Location = new System.Drawing.Point(140, 130);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            ClientSize = new System.Drawing.Size(235, 170);
            Controls.Add(labelAccount);
            Controls.Add(labelPassword);
            Controls.Add(textPassword);
            Controls.Add(labelConfirm);
            Controls.Add(textConfirm);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "FormUserPasswordChange";
            Text = "Change Password";
            ResumeLayout(false);
        }
    }
}
