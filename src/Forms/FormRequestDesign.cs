/*
 * Form that asks for a design quote. The constructor pre-fills contact name, company and email
 * from FormDesktop's statics. Browse puts the chosen file's path in the attachment box. Submit
 * sends all six boxes as one keyed payload through FormRequestDesignController and shows the
 * request number it returns. The Submit button has no DialogResult of its own, so the form closes
 * only when the handler sets OK after a success.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using TELRERIX.Controllers;

namespace TELRERIX.Forms
{
    /// <summary>
    /// Asks for a design quote. An attached file is uploaded before the request is made.
    /// </summary>
    class FormRequestDesign : Form
    {
        private readonly FormRequestDesignController controller = new FormRequestDesignController();
        private TextBox textContactName;
        private TextBox textCompany;
        private TextBox textEmail;
        private TextBox textTelephone;
        private TextBox textDescription;
        private TextBox textAttachment;
        private Button buttonBrowse;
        private Button buttonSubmit;
        private Button buttonCancel;

        public FormRequestDesign()
        {
            InitializeComponent();
            textContactName.Text = FormDesktop.UsersName;
            textCompany.Text = FormDesktop.CurrentCompany;
            textEmail.Text = FormDesktop.UsersEmail;
        }

        private void buttonBrowse_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();
            if (fd.ShowDialog() == DialogResult.OK)
            {
                textAttachment.Text = fd.FileName;
            }
        }

        private void buttonSubmit_Click(object sender, System.EventArgs e)
        {
            // Keys are the field names the controller receives. The attachment is the local path
            // as typed or browsed, or empty when none was given.
            Dictionary<string, string> payload = new Dictionary<string, string>()
            {
                { "ContactName", textContactName.Text },
                { "ContactCompanyName", textCompany.Text },
                { "ContactEmail", textEmail.Text },
                { "ContactTelephone", textTelephone.Text },
                { "Description", textDescription.Text },
                { "Attachment", textAttachment.Text }
            };
            string number = controller.RestAddDesignRequestQuote(payload);
            // The controller returns an empty string instead of a number when the request fails,
            // and the form then stays open so the user can retry.
            if (number == string.Empty)
            {
                MessageBox.Show("The design quote could not be requested.\r\nCheck system log for more details.", "Design Quote");
                return;
            }
            MessageBox.Show("Design quote requested. Request number: " + number, "Design Quote");
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            int y = 10;
            SuspendLayout();
            textContactName = FieldStack.Add(this, "Contact name", "textContactName", ref y);
            textCompany = FieldStack.Add(this, "Company", "textCompany", ref y);
            textEmail = FieldStack.Add(this, "Email", "textEmail", ref y);
            textTelephone = FieldStack.Add(this, "Telephone", "textTelephone", ref y);
            textDescription = FieldStack.Add(this, "Description", "textDescription", ref y);
            textDescription.Multiline = true;
            textDescription.Height = 80;
            y += 65;
            textAttachment = FieldStack.Add(this, "Attachment (optional)", "textAttachment", ref y);
            buttonBrowse = new Button();
            buttonBrowse.Location = new System.Drawing.Point(270, y - 31);
            buttonBrowse.Name = "buttonBrowse";
            buttonBrowse.Text = "Browse...";
            buttonBrowse.Click += new System.EventHandler(buttonBrowse_Click);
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
            Controls.Add(buttonBrowse);
            Controls.Add(buttonSubmit);
            Controls.Add(buttonCancel);
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(360, y + 40);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "FormRequestDesign";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Design Quote";
            ResumeLayout(false);
        }
    }
}
