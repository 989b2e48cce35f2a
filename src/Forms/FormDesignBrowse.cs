/*
 * Shows one design request as a read-only, two-column grid of field names and values. On load it
 * reads the static Key, fetches the record through FormDesignBrowseController and adds one row per
 * field; an empty record leaves the grid empty.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using TELRERIX.Controllers;

namespace TELRERIX.Forms
{
    /// <summary>
    /// Shows the fields of one design request, read only, as name/value rows.
    /// </summary>
    class FormDesignBrowse : Form
    {
        // Set by FormDesignBrowseController before the dialog is shown
        public static int Key;
        private DataGridView grid;
        private Button buttonClose;

        public FormDesignBrowse()
        {
            InitializeComponent();
        }

        private void FormDesignBrowse_Load(object sender, System.EventArgs e)
        {
            // Key is static, so whichever value was set last is the one used here.
            Text = "Design Request " + Key;
            Dictionary<string, string> record = new FormDesignBrowseController().GetDesignRecord(Key);
            foreach (KeyValuePair<string, string> field in record)
            {
                grid.Rows.Add(field.Key, field.Value);
            }
        }

        private void InitializeComponent()
        {
            grid = new DataGridView();
            buttonClose = new Button();
            SuspendLayout();
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.Columns.Add("FieldName", "Field");
            grid.Columns.Add("FieldValue", "Value");
            grid.Name = "grid";
            buttonClose.Dock = DockStyle.Bottom;
            buttonClose.Text = "Close";
            buttonClose.DialogResult = DialogResult.Cancel;
            ClientSize = new System.Drawing.Size(420, 400);
            Controls.Add(grid);
            Controls.Add(buttonClose);
            CancelButton = buttonClose;
            Name = "FormDesignBrowse";
            StartPosition = FormStartPosition.CenterParent;
            Load += new System.EventHandler(FormDesignBrowse_Load);
            ResumeLayout(false);
        }
    }
}
