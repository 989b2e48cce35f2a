/*
 * Runs the main window. Once shown, it checks that the network and the server can be reached and
 * signs the user in, and it closes if either step fails or the user cancels. Login fills the
 * static fields the request forms read, loads the companies and enables the menu and tool panel.
 * The tool panel names a request by kind and number: Open shows it in the grid, Save sends the
 * grid's first row back, and Check Out, Check In and Update Status call the controller method for
 * that kind. Each action ends in Report, which reopens the request and refreshes the status line,
 * while gridKind records what the grid holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;
using TELRERIX.Controllers;
using TELRERIX.Diagnostics;
using TELRERIX.Forms;

namespace TELRERIX
{
    /// <summary>
    /// The main window, behind which Form1Controller sits. It signs the user in, then opens the
    /// request forms and runs the librarian's actions on the request named by kind and number.
    /// </summary>
    public class FormDesktop : Form
    {
        // The request forms read these when they build and submit a request
        public static string CurrentCompany = "";
        /// <summary>
        /// UserCompany is fixed at login. CurrentCompany starts equal to it and then follows
        /// whatever is picked in comboCompany.
        /// </summary>
        public static string UserCompany = "";
        public static string UsersName = "";
        public static string UsersEmail = "";

        private readonly Form1Controller controller = new Form1Controller();
        /// <summary>
        /// StatusText uses this to turn the numeric status keys in a request record into readable
        /// text.
        /// </summary>
        private readonly RequestStatusCodeController statusCodes = new RequestStatusCodeController();
        // The signed in account's row: Id, Name (the librarian name), Username, Email, Company, PrimaryRole
        private Dictionary<string, string> account;
        // What the grid holds: "List" for the design request list, else the kind of the open request
        private string gridKind = "";
        private MenuStrip menuStrip;
        private ToolStripMenuItem menuFile;
        private ToolStripMenuItem menuChangePassword;
        private ToolStripMenuItem menuUserProfiles;
        private ToolStripMenuItem menuExit;
        private ToolStripMenuItem menuRequests;
        private ToolStripMenuItem menuNewPart;
        private ToolStripMenuItem menuNewService;
        private ToolStripMenuItem menuNewDesign;
        private ToolStripMenuItem menuDesignQuote;
        private ToolStripMenuItem menuDesignRequests;
        private FlowLayoutPanel toolPanel;
        private ComboBox comboCompany;
        private ComboBox comboKind;
        private TextBox textNumber;
        private Button buttonOpen;
        private Button buttonSave;
        private Button buttonCheckOut;
        private Button buttonCheckIn;
        private Button buttonUpdateStatus;
        private Label labelRequestStatus;
        private DataGridView grid;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabel;

        public FormDesktop()
        {
            InitializeComponent();
        }

        public static void httpPostFile(string url, string filename)
        {
            TELRERIX.Data.HttpIO.httpPostFile(url, filename);
        }

        private void FormDesktop_Shown(object sender, EventArgs e)
        {
            // Both checks must pass. HasInternet is not called when the network check has already
            // failed, and the window closes before any login dialog opens.
            if (!Network.IsConnected() || !Form1Controller.HasInternet())
            {
                MessageBox.Show("The PartsPortal server cannot be reached.\r\nCheck the network connection and start again.", "TELRERIX");
                Close();
                return;
            }
            if (!LogIn())
            {
                Close();
            }
        }

        // Shows the login dialog; false when the user cancels it
        internal bool LogIn()
        {
            // The login dialog closes with OK only after the server accepted the account, so
            // account is set below. The indexers throw KeyNotFoundException if the row lacks one
            // of these keys.
            FormLogin login = new FormLogin();
            if (login.ShowDialog(this) != DialogResult.OK)
            {
                return false;
            }
            account = login.User;
            UsersName = account["Username"];
            UsersEmail = account["Email"];
            UserCompany = account["Company"];
            CurrentCompany = UserCompany;
            Text = "TELRERIX - " + UsersName;
            // Only the exact, case-sensitive role text "Admin" enables user administration.
            menuUserProfiles.Enabled = account["PrimaryRole"] == "Admin";
            // The menu and tool panel start disabled, so handlers that read account, such as
            // CheckOutOrIn, cannot run before it is set.
            menuStrip.Enabled = toolPanel.Enabled = true;

            // Clearing first keeps a repeated call to LogIn from listing each company twice. A
            // null reply leaves the list empty.
            comboCompany.Items.Clear();
            List<Dictionary<string, string>> companies = controller.RestLoadCompanies();
            if (companies != null)
            {
                foreach (Dictionary<string, string> company in companies)
                {
                    comboCompany.Items.Add(company["Name"]);
                }
            }
            // When the user's company is in the list, this selection raises
            // comboCompany_SelectedIndexChanged, which writes the same name back to
            // CurrentCompany.
            comboCompany.SelectedItem = CurrentCompany;
            RefreshStatusLine();
            return true;
        }

        private void RefreshStatusLine()
        {
            string serverVersion = controller.RestGetCurrentApplicationVersion();
            string thisVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            string text = "Pending requests: " + controller.RestGetRequestCount() + "    Server version: " + serverVersion;
            if (serverVersion != thisVersion)
            {
                text += " (this build is " + thisVersion + "; please update)";
            }
            statusLabel.Text = text;
        }

        private void comboCompany_SelectedIndexChanged(object sender, EventArgs e)
        {
            CurrentCompany = (string)comboCompany.SelectedItem;
        }

        private void menuNewPart_Click(object sender, EventArgs e)
        {
            FormPartRequest form = new FormPartRequest();
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                // RestAddPartRequest reads the data FormPartRequest left in its static
                // SubmittedData. Nothing is sent when the dialog is cancelled.
                Report(controller.RestAddPartRequest(FormPartRequest.SubmittedData), "The part request was submitted.", "The part request was not accepted.");
            }
        }

        private void menuNewService_Click(object sender, EventArgs e)
        {
            new FormServiceRequest().ShowDialog(this);
            // Whether anything is sent depends on SubmittedValues being non-null, not on the
            // dialog result.
            if (FormServiceRequest.SubmittedValues != null)
            {
                string reply = controller.RestAddService(JsonConvert.SerializeObject(FormServiceRequest.SubmittedValues));
                MessageBox.Show("The service request was sent. Server reply: " + reply, "New Service Request");
            }
        }

        private void menuNewDesign_Click(object sender, EventArgs e)
        {
            // Clearing the static first means a non-empty value afterwards can only have come from
            // this dialog.
            DesignRequestForm.SqlCommandText = "";
            new DesignRequestForm().ShowDialog(this);
            if (DesignRequestForm.SqlCommandText != "")
            {
                controller.RestAddRequest(DesignRequestForm.SqlCommandText);
                MessageBox.Show("The design request was sent.", "New Design Request");
            }
        }

        private void menuDesignQuote_Click(object sender, EventArgs e)
        {
            new FormRequestDesign().ShowDialog(this);
        }

        private void menuDesignRequests_Click(object sender, EventArgs e)
        {
            // Marking the grid "List" makes double clicks open a browse window and makes Save
            // refuse.
            ShowRows(controller.RestGetDesignRequestList(), "List");
            labelRequestStatus.Text = "Double click a design request to browse it.";
        }

        private void grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the column header row. The row's Id cell must hold an integer, or
            // int.Parse throws.
            if (gridKind == "List" && e.RowIndex >= 0)
            {
                new FormDesignBrowseController().DisplayForm(int.Parse(grid.Rows[e.RowIndex].Cells["Id"].Value.ToString()), this);
            }
        }

        private void menuChangePassword_Click(object sender, EventArgs e)
        {
            UserAccountController.ChangePasswordDialog(int.Parse(account["Id"]), account["Name"]);
        }

        private void menuUserProfiles_Click(object sender, EventArgs e)
        {
            new FormUserProfileAdmin().ShowDialog(this);
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        // The records of the request named by kind and number; null when there is none
        private List<Dictionary<string, string>> ReadRequest(string kind, int key)
        {
            // Parts and services come back from the server as lists. A design record is wrapped in
            // a one-item list, and an empty record is removed so that it counts as not found. For
            // example, key 99 with no design record leaves the list empty, and the message reads
            // "There is no design request 99."
            List<Dictionary<string, string>> rows;
            if (kind == "Part")
            {
                rows = controller.RestGetRequestID(key.ToString());
            }
            else if (kind == "Design")
            {
                rows = new List<Dictionary<string, string>>() { new FormDesignBrowseController().GetDesignRecord(key) };
                rows.RemoveAll(r => r.Count == 0);
            }
            else
            {
                rows = controller.RestGetRequestService(key.ToString());
            }
            if (rows == null || rows.Count == 0)
            {
                MessageBox.Show("There is no " + kind.ToLower() + " request " + key + ".", "TELRERIX");
                return null;
            }
            return rows;
        }

        private bool SelectedRequest(out string kind, out int key)
        {
            kind = comboKind.Text;
            // Blank or non-numeric text, such as "12a", fails here and leaves key at 0.
            if (!int.TryParse(textNumber.Text, out key))
            {
                MessageBox.Show("Enter the request number.", "TELRERIX");
                return false;
            }
            return true;
        }

        private void ShowRows(List<Dictionary<string, string>> rows, string kind)
        {
            // Columns come from the first row's keys, so a later row with a key the first row
            // lacks makes the column indexer throw. Null or empty rows give an empty table, which
            // clears the grid.
            DataTable table = new DataTable();
            if (rows != null && rows.Count > 0)
            {
                foreach (string column in rows[0].Keys)
                {
                    table.Columns.Add(column);
                }
                foreach (Dictionary<string, string> row in rows)
                {
                    DataRow dataRow = table.NewRow();
                    foreach (KeyValuePair<string, string> field in row)
                    {
                        dataRow[field.Key] = field.Value;
                    }
                    table.Rows.Add(dataRow);
                }
            }
            grid.DataSource = table;
            gridKind = kind;
        }

        private string StatusText(Dictionary<string, string> row, string field)
        {
            int key;
            // A blank or non-numeric status leaves key at 0, so code 0 is looked up. A missing
            // field throws.
            int.TryParse(row[field], out key);
            return statusCodes.GetTextFromKey(key);
        }

        private void buttonOpen_Click(object sender, EventArgs e)
        {
            string kind;
            int key;
            if (!SelectedRequest(out kind, out key))
            {
                return;
            }
            List<Dictionary<string, string>> rows = ReadRequest(kind, key);
            // A failed read empties both the grid and gridKind, so Save refuses and Report reopens
            // nothing.
            ShowRows(rows, rows == null ? "" : kind);
            if (rows == null)
            {
                labelRequestStatus.Text = "";
                return;
            }
            labelRequestStatus.Text = "Status: " + StatusText(rows[0], "Status");
            if (kind == "Part")
            {
                labelRequestStatus.Text += "    Footprint: " + StatusText(rows[0], "FootprintStatus");
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Save works only on a single request opened through Open, never on the design list.
            if (gridKind == "" || gridKind == "List")
            {
                MessageBox.Show("Open a request first.", "TELRERIX");
                return;
            }
            // EndEdit pushes the edited cell into the DataTable, and EndCurrentEdit commits the
            // row's pending edit. Without both, a value still being typed would not reach
            // table.Rows[0].
            grid.EndEdit();
            DataTable table = (DataTable)grid.DataSource;
            BindingContext[table].EndCurrentEdit();
            Dictionary<string, string> row = new Dictionary<string, string>();
            foreach (DataColumn column in table.Columns)
            {
                // Only the first row is sent, with every value as a string; a DBNull cell becomes
                // an empty string.
                row[column.ColumnName] = table.Rows[0][column].ToString();
            }
            string json = JsonConvert.SerializeObject(row);
            if (gridKind == "Part")
            {
                // For parts and designs, an empty reply means success.
                Report(controller.RestUpdateRequest(json) == string.Empty, "The part request was saved.", "The part request was not saved.");
            }
            else if (gridKind == "Design")
            {
                Report(controller.RestUpdateDesignRequest(json) == string.Empty, "The design request was saved.", "The design request was not saved.");
            }
            else
            {
                controller.RestUpdateServiceRequest(json);
                Report(true, "The service request was sent.", "");
            }
        }

        private void buttonCheckOut_Click(object sender, EventArgs e)
        {
            CheckOutOrIn(true);
        }

        private void buttonCheckIn_Click(object sender, EventArgs e)
        {
            CheckOutOrIn(false);
        }

        // A part's logic and footprint flags come from its record
        private void CheckOutOrIn(bool checkOut)
        {
            string kind;
            int key;
            // The kind and number come from the tool panel, not from the grid, so the request need
            // not have been opened first.
            if (!SelectedRequest(out kind, out key))
            {
                return;
            }
            string librarian = account["Name"];
            bool done;
            if (kind == "Part")
            {
                // A part is read fresh from the server because its logic and footprint flags
                // decide what is checked out or in.
                List<Dictionary<string, string>> rows = ReadRequest(kind, key);
                if (rows == null)
                {
                    return;
                }
                bool logic = rows[0]["LogicRequired"] == "YES";
                // Only the exact text "YES" counts. With neither flag set, the check-in component
                // sent is 0.
                bool footprint = rows[0]["FootprintRequired"] == "YES";
                // The check-in component is 1 logic, 2 footprint, 3 both
                done = checkOut ? controller.CheckOutPartRequest(key, librarian, logic, footprint)
                    : controller.CheckInPartRequest(key, (logic ? 1 : 0) + (footprint ? 2 : 0), librarian);
            }
            else if (kind == "Design")
            {
                done = checkOut ? controller.CheckOutDesignRequest(key, librarian) : controller.CheckInDesignRequest(key, librarian);
            }
            else
            {
                done = checkOut ? controller.CheckOutServiceRequest(key, librarian) : controller.CheckInServiceRequest(key, librarian);
            }
            Report(done, checkOut ? "Request " + key + " is checked out to you." : "Request " + key + " is checked in and ready for QC.",
                "Request " + key + " was not checked " + (checkOut ? "out." : "in."));
        }

        private void buttonUpdateStatus_Click(object sender, EventArgs e)
        {
            string kind;
            int key;
            if (!SelectedRequest(out kind, out key))
            {
                return;
            }
            List<Dictionary<string, string>> rows = ReadRequest(kind, key);
            if (rows == null)
            {
                return;
            }
            bool isPart = kind == "Part";
            bool companyUser = account["PrimaryRole"] == "Company";
            // The dialog also learns whether the user's role is Company. For requests other than
            // parts, both flags are false.
            string newStatus = controller.UpdateStatusDialog(isPart, companyUser,
                isPart && rows[0]["LogicRequired"] == "YES", isPart && rows[0]["FootprintRequired"] == "YES");
            if (newStatus == string.Empty)
            {
                return;
            }
            // The dialog's reply must be an integer status code, or int.Parse throws.
            int status = int.Parse(newStatus);
            // done starts true, so a part with neither isLogic nor isFootprint chosen sends
            // nothing and still reports success.
            bool done = true;
            if (isPart)
            {
                if (FormUpdateStatus.isLogic)
                {
                    done = controller.RestUpdatePartRequestStatus(key, status);
                }
                if (FormUpdateStatus.isFootprint)
                {
                    // The call comes before && done so that the footprint update is still sent
                    // when the logic update failed. The result is success only if both calls
                    // succeeded.
                    done = controller.RestUpdatePartRequestFootprintStatus(key, status) && done;
                }
            }
            else if (kind == "Design")
            {
                done = controller.RestUpdateDesignRequestStatus(key, status);
            }
            else
            {
                done = controller.RestUpdateServiceRequestStatus(key, status);
            }
            Report(done, "The status of request " + key + " was updated.", "The status of request " + key + " was not updated.");
        }

        // Says the outcome, then shows the request and the pending count as they now stand
        private void Report(bool done, string doneText, string failedText)
        {
            // + binds tighter than ?:, so only the failure text gets the log hint.
            MessageBox.Show(done ? doneText : failedText + "\r\nCheck system log for more details.", "TELRERIX");
            // Reopening reads the kind and number boxes again, so it shows what they hold now,
            // which can differ from the request that was opened.
            if (gridKind != "" && gridKind != "List" && textNumber.Text.Length > 0)
            {
                buttonOpen_Click(this, EventArgs.Empty);
            }
            RefreshStatusLine();
        }

        /// <summary>
        /// grid is added first because WinForms docks from the last added control inward. The
        /// status strip, then the menu, then the tool panel take their edges, and the grid fills
        /// what is left. The menu and tool panel start disabled until LogIn enables them.
        /// </summary>
        private void InitializeComponent()
        {
            menuStrip = new MenuStrip();
            menuFile = new ToolStripMenuItem("&File");
            menuChangePassword = new ToolStripMenuItem("Change &Password...", null, menuChangePassword_Click);
            menuUserProfiles = new ToolStripMenuItem("&User Profiles...", null, menuUserProfiles_Click);
            menuExit = new ToolStripMenuItem("E&xit", null, menuExit_Click);
            menuRequests = new ToolStripMenuItem("&Requests");
            menuNewPart = new ToolStripMenuItem("New &Part Request...", null, menuNewPart_Click);
            menuNewService = new ToolStripMenuItem("New &Service Request...", null, menuNewService_Click);
            menuNewDesign = new ToolStripMenuItem("New &Design Request...", null, menuNewDesign_Click);
            menuDesignQuote = new ToolStripMenuItem("Design &Quote...", null, menuDesignQuote_Click);
            menuDesignRequests = new ToolStripMenuItem("Design &Requests", null, menuDesignRequests_Click);
            toolPanel = new FlowLayoutPanel();
            comboCompany = new ComboBox();
            comboKind = new ComboBox();
            textNumber = new TextBox();
            buttonOpen = new Button();
            buttonSave = new Button();
            buttonCheckOut = new Button();
            buttonCheckIn = new Button();
            buttonUpdateStatus = new Button();
            labelRequestStatus = new Label();
            grid = new DataGridView();
            statusStrip = new StatusStrip();
            statusLabel = new ToolStripStatusLabel();
            SuspendLayout();
            // 
            // menuStrip
            // 
            menuFile.DropDownItems.AddRange(new ToolStripItem[] { menuChangePassword, menuUserProfiles, new ToolStripSeparator(), menuExit });
            menuRequests.DropDownItems.AddRange(new ToolStripItem[] { menuNewPart, menuNewService, menuNewDesign, new ToolStripSeparator(), menuDesignQuote, menuDesignRequests });
            menuStrip.Items.AddRange(new ToolStripItem[] { menuFile, menuRequests });
            menuStrip.Name = "menuStrip";
            menuStrip.Enabled = false;
            // 
            // toolPanel: the company, then the request kind and number and what to do with it
            // 
            comboCompany.Name = "comboCompany";
            comboCompany.DropDownStyle = ComboBoxStyle.DropDownList;
            comboCompany.Width = 160;
            comboCompany.SelectedIndexChanged += new EventHandler(comboCompany_SelectedIndexChanged);
            comboKind.Name = "comboKind";
            comboKind.DropDownStyle = ComboBoxStyle.DropDownList;
            comboKind.Items.AddRange(new object[] { "Part", "Design", "Service" });
            comboKind.SelectedIndex = 0;
            comboKind.Width = 80;
            textNumber.Name = "textNumber";
            textNumber.Width = 70;
            buttonOpen.Name = "buttonOpen";
            buttonOpen.Text = "Open";
            buttonOpen.Click += new EventHandler(buttonOpen_Click);
            buttonSave.Name = "buttonSave";
            buttonSave.Text = "Save";
            buttonSave.Click += new EventHandler(buttonSave_Click);
            buttonCheckOut.Name = "buttonCheckOut";
            buttonCheckOut.Text = "Check Out";
            buttonCheckOut.Click += new EventHandler(buttonCheckOut_Click);
            buttonCheckIn.Name = "buttonCheckIn";
            buttonCheckIn.Text = "Check In";
            buttonCheckIn.Click += new EventHandler(buttonCheckIn_Click);
            buttonUpdateStatus.Name = "buttonUpdateStatus";
            buttonUpdateStatus.Text = "Update Status";
            buttonUpdateStatus.AutoSize = true;
            buttonUpdateStatus.Click += new EventHandler(buttonUpdateStatus_Click);
            labelRequestStatus.Name = "labelRequestStatus";
            labelRequestStatus.AutoSize = true;
            labelRequestStatus.Margin = new Padding(3, 8, 3, 3);
            toolPanel.Controls.AddRange(new Control[] { comboCompany, comboKind, textNumber, buttonOpen, buttonSave, buttonCheckOut, buttonCheckIn, buttonUpdateStatus, labelRequestStatus });
            toolPanel.Dock = DockStyle.Top;
            toolPanel.AutoSize = true;
            toolPanel.Name = "toolPanel";
            toolPanel.Enabled = false;
            // 
            // grid
            // 
            grid.Dock = DockStyle.Fill;
            grid.Name = "grid";
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.CellDoubleClick += new DataGridViewCellEventHandler(grid_CellDoubleClick);
            // 
            // statusStrip
            // 
            statusStrip.Items.Add(statusLabel);
            statusStrip.Name = "statusStrip";
            statusLabel.Text = "Connecting...";
            // 
            // FormDesktop
            // 
            ClientSize = new System.Drawing.Size(900, 560);
            Controls.Add(grid);
            Controls.Add(toolPanel);
            Controls.Add(menuStrip);
            Controls.Add(statusStrip);
            MainMenuStrip = menuStrip;
            Name = "FormDesktop";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "TELRERIX";
            Shown += new EventHandler(FormDesktop_Shown);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
