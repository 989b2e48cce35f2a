/*
 * Status picker dialog whose input and output pass through public statics. A caller sets
 * Component, isCompanyUser, isLogic and isFootprint, shows the form, and after OK reads NewStatus
 * and, for a part, the updated check boxes. The combo box is filled on Load from
 * RequestStatusCodes in SortOrder, so the code list and the combo items share indexes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TELRERIX.Controllers;

namespace TELRERIX.Forms
{
    /// <summary>
    /// Picks a new status for a request. Form1Controller.UpdateStatusDialog sets the statics before
    /// showing it and reads NewStatus, the chosen code's number as text, after OK.
    /// </summary>
    class FormUpdateStatus : Form
    {
        // 1 for a part request, which also offers the logic and footprint choice
        public static int Component;
        public static bool isCompanyUser;
        public static bool isLogic;
        public static bool isFootprint;
        public static string NewStatus = "";
        /// <summary>
        /// Filtered, ordered codes; entry i matches combo item i, which the OK handler relies on to
        /// map the selection back to a code.
        /// </summary>
        private List<RequestStatusCode> codes;
        private ComboBox comboStatus;
        private CheckBox checkLogic;
        private CheckBox checkFootprint;
        private Button buttonOK;
        private Button buttonCancel;

        public FormUpdateStatus()
        {
            InitializeComponent();
        }

        // The statics are set after construction, so the choice is built when the dialog shows
        private void FormUpdateStatus_Load(object sender, System.EventArgs e)
        {
            // A company user may only approve or cancel a request
            codes = new RequestStatusCodes().RequestStatusCodeList
                .Where(c => !isCompanyUser || c.Code == RequestStatusCodes.STATUS_APPROVED || c.Code == RequestStatusCodes.STATUS_CANCELLED)
                .OrderBy(c => c.SortOrder).ToList();
            foreach (RequestStatusCode code in codes)
            {
                comboStatus.Items.Add(code.CodeText);
            }
            if (comboStatus.Items.Count > 0)
            {
                // Preselects the first code, so OK yields a status even if the user picks nothing.
                comboStatus.SelectedIndex = 0;
            }
            checkLogic.Visible = checkFootprint.Visible = Component == 1;
            checkLogic.Checked = isLogic;
            checkFootprint.Checked = isFootprint;
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // The code's number as text; the tests expect "8" when RELEASED is chosen.
            NewStatus = codes[comboStatus.SelectedIndex].Code.ToString();
            // For other components the boxes are hidden and the statics keep what the caller set.
            if (Component == 1)
            {
                isLogic = checkLogic.Checked;
                isFootprint = checkFootprint.Checked;
            }
        }

        private void InitializeComponent()
        {
            comboStatus = new ComboBox();
            checkLogic = new CheckBox();
            checkFootprint = new CheckBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            SuspendLayout();
            comboStatus.Location = new System.Drawing.Point(15, 15);
            comboStatus.Name = "comboStatus";
            comboStatus.Width = 200;
            comboStatus.DropDownStyle = ComboBoxStyle.DropDownList;
            checkLogic.Location = new System.Drawing.Point(15, 45);
            checkLogic.Name = "checkLogic";
            checkLogic.Text = "Logic";
            checkFootprint.Location = new System.Drawing.Point(120, 45);
            checkFootprint.Name = "checkFootprint";
            checkFootprint.Text = "Footprint";
            buttonOK.Location = new System.Drawing.Point(15, 80);
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            buttonCancel.Location = new System.Drawing.Point(120, 80);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            ClientSize = new System.Drawing.Size(235, 120);
            Controls.Add(comboStatus);
            Controls.Add(checkLogic);
            Controls.Add(checkFootprint);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "FormUpdateStatus";
            Text = "Update Status";
            Load += new System.EventHandler(FormUpdateStatus_Load);
            ResumeLayout(false);
        }
    }
}
