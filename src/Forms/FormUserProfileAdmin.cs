/*
 * Grid of every user account, bound to a BindingList so that cell edits write straight into the
 * UserAccount objects. Each edited row's object is collected in a set. Save pushes that set
 * through FormUserProfileAdminController.UpdateUserDetails one user at a time, reports the
 * outcome, then empties the set. Change Password opens the password dialog for the selected row.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TELRERIX.Controllers;
using TELRERIX.Profile;

namespace TELRERIX.Forms
{
    /// <summary>
    /// Lists every user for an administrator to edit, lock or unlock; Save sends the changed ones.
    /// </summary>
    class FormUserProfileAdmin : Form
    {
        private readonly FormUserProfileAdminController controller = new FormUserProfileAdminController();
        /// <summary>
        /// A set, so a user edited in several cells is sent once; two cells changed on one row
        /// still give "1 user(s) saved."
        /// </summary>
        private readonly HashSet<UserAccount> changed = new HashSet<UserAccount>();
        private DataGridView grid;
        private FlowLayoutPanel buttons;
        private Button buttonSave;
        private Button buttonChangePassword;
        private Button buttonClose;

        public FormUserProfileAdmin()
        {
            InitializeComponent();
            grid.DataSource = new BindingList<UserAccount>(controller.GetUserList());
            grid.Columns["UserID"].ReadOnly = true;
        }

        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Skips negative row indexes such as header cells, which have no bound item.
            if (e.RowIndex >= 0)
            {
                changed.Add((UserAccount)grid.Rows[e.RowIndex].DataBoundItem);
            }
        }

        private void buttonSave_Click(object sender, System.EventArgs e)
        {
            // Commits the cell still being edited, so its change reaches the set before the loop
            // runs.
            grid.EndEdit();
            int failed = 0;
            foreach (UserAccount user in changed)
            {
                if (!controller.UpdateUserDetails(user))
                {
                    failed++;
                }
            }
            MessageBox.Show(failed == 0 ? changed.Count + " user(s) saved." : failed + " user(s) could not be saved.\r\nCheck system log for more details.", "User Profiles");
            // The set is cleared whether or not an update failed, so a failed user is sent again
            // only after another edit.
            changed.Clear();
        }

        private void buttonChangePassword_Click(object sender, System.EventArgs e)
        {
            if (grid.CurrentRow == null)
            {
                return;
            }
            UserAccount user = (UserAccount)grid.CurrentRow.DataBoundItem;
            UserAccountController.ChangePasswordDialog(user.UserID, user.UserAccountName);
        }

        private void InitializeComponent()
        {
            grid = new DataGridView();
            buttons = new FlowLayoutPanel();
            buttonSave = new Button();
            buttonChangePassword = new Button();
            buttonClose = new Button();
            SuspendLayout();
            grid.Dock = DockStyle.Fill;
            grid.Name = "grid";
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.CellValueChanged += new DataGridViewCellEventHandler(grid_CellValueChanged);
            buttonSave.Name = "buttonSave";
            buttonSave.Text = "Save";
            buttonSave.Click += new System.EventHandler(buttonSave_Click);
            buttonChangePassword.Name = "buttonChangePassword";
            buttonChangePassword.Text = "Change Password";
            buttonChangePassword.AutoSize = true;
            buttonChangePassword.Click += new System.EventHandler(buttonChangePassword_Click);
            buttonClose.Name = "buttonClose";
            buttonClose.Text = "Close";
            buttonClose.DialogResult = DialogResult.Cancel;
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 35;
            buttons.Controls.Add(buttonSave);
            buttons.Controls.Add(buttonChangePassword);
            buttons.Controls.Add(buttonClose);
            ClientSize = new System.Drawing.Size(800, 400);
            Controls.Add(grid);
            Controls.Add(buttons);
            CancelButton = buttonClose;
            Name = "FormUserProfileAdmin";
            StartPosition = FormStartPosition.CenterParent;
            Text = "User Profiles";
            ResumeLayout(false);
        }
    }
}
