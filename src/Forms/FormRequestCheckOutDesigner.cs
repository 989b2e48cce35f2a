/*
 * Modal dialog with two check boxes, both ticked at start, plus OK and Cancel buttons. Only the OK
 * handler copies the boxes into the statics, so after Cancel they keep whatever an earlier OK
 * left. Callers read them once ShowDialog returns.
 */
using System.Windows.Forms;

namespace TELRERIX.Forms
{
    /// <summary>
    /// Asks which parts of a part request the librarian checks out. OK writes the choice to the
    /// statics that Form1Controller.CheckOutPartRequest reads.
    /// </summary>
    class FormRequestCheckOutDesigner : Form
    {
        public static bool isLogic;
        public static bool isFootPrint;
        private CheckBox checkLogic;
        private CheckBox checkFootprint;
        private Button buttonOK;
        private Button buttonCancel;

        public FormRequestCheckOutDesigner()
        {
            InitializeComponent();
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            isLogic = checkLogic.Checked;
            isFootPrint = checkFootprint.Checked;
        }

        private void InitializeComponent()
        {
            checkLogic = new CheckBox();
            checkFootprint = new CheckBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            SuspendLayout();
            checkLogic.Location = new System.Drawing.Point(15, 15);
            checkLogic.Name = "checkLogic";
            checkLogic.Text = "Logic";
            checkLogic.Checked = true;
            checkFootprint.Location = new System.Drawing.Point(15, 45);
            checkFootprint.Name = "checkFootprint";
            checkFootprint.Text = "Footprint";
            checkFootprint.Checked = true;
            buttonOK.Location = new System.Drawing.Point(15, 85);
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            buttonCancel.Location = new System.Drawing.Point(100, 85);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            ClientSize = new System.Drawing.Size(200, 125);
            Controls.Add(checkLogic);
            Controls.Add(checkFootprint);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "FormRequestCheckOutDesigner";
            Text = "Check Out";
            ResumeLayout(false);
        }
    }
}
