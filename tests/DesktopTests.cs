/*
 * xUnit tests that drive the whole program as a user would: logging in, choosing menu items,
 * filling request forms and clicking their buttons, then checking the messages shown and what the
 * server stored. Helpers open the desktop, build login answers, click menu items by their text,
 * and reach form fields through each form's private controls dictionary. Further helpers simulate
 * file drops by calling the private drag-drop handler and find the newest part request by probing.
 * Each test gives Ui.Run a body plus form-name tuples whose code fills in the dialogs that the
 * body opens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using TELRERIX.Controllers;
using TELRERIX.Data;
using Xunit;

namespace TELRERIX.Tests
{
    /// <summary>
    /// The jobs as a user does them from the desktop, against the stand-in server.
    /// </summary>
    public class DesktopTests
    {
        /// <summary>
        /// Reads requests back directly, without the forms, to check what a test stored.
        /// </summary>
        readonly Form1Controller controller = new Form1Controller();

        // The desktop as the program shows it: its login dialog is answered by the steps
        static FormDesktop Desktop()
        {
            FormDesktop desktop = new FormDesktop();
            desktop.Show();
            // Returns once the title is no longer "TELRERIX" or the desktop is hidden; the
            // account-request test expects it hidden after the login dialog is cancelled.
            Ui.PumpUntil(() => desktop.Text != "TELRERIX" || !desktop.Visible);
            return desktop;
        }

        static (string, Action<Form>) LogIn(string name, string password)
        {
            // Tests pass one of these for each login prompt they expect; the login test passes a
            // wrong pair and then the right one.
            return ("FormLogin", f =>
            {
                Ui.Find<TextBox>(f, "textName").Text = name;
                Ui.Find<TextBox>(f, "textPassword").Text = password;
                Ui.Click(f, "buttonLogIn");
            });
        }

        static void Menu(FormDesktop desktop, string text)
        {
            foreach (ToolStripMenuItem top in desktop.MainMenuStrip.Items)
            {
                foreach (ToolStripItem item in top.DropDownItems)
                {
                    // Ampersand mnemonics are removed before comparing, so "&Design Quote..."
                    // matches "Design Quote...". Only the first drop-down level is searched, and
                    // the first match is clicked.
                    if (item.Text.Replace("&", "") == text) { item.PerformClick(); return; }
                }
            }
            // Text that matches no item throws, with the text as the message.
            throw new ArgumentException(text);
        }

        static Control Layout(Form form, string sql)
        {
            // Keys are the column names the form's layout uses, such as "ptPN" or "Description"; a
            // missing key throws KeyNotFoundException.
            return Ui.Field<Dictionary<string, Control>>(form, "controls")[sql];
        }

        // Drops the file on the field, as a drag from a file manager does
        static void Drop(Form form, Control field, string file)
        {
            // The private handler receives the field as sender and a FileDrop payload holding one
            // path with Copy effects, the same shape a real drop delivers.
            form.GetType().GetMethod("tb_DragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { field,
                new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
        }

        static string NotAnImage()
        {
            // A text file in the temp folder, used to check that drops of non-images are refused.
            string file = Path.Combine(Path.GetTempPath(), Ui.Unique("notes") + ".txt");
            File.WriteAllText(file, "not an image");
            return file;
        }

        // The newest part request's number, found by probing, since adding one does not return it
        int LastPart()
        {
            // Doubling phase: high runs 1, 2, 4, ... until a number has no request; low is the
            // last one found, or 0 if request 1 is absent.
            int low = 0, high = 1;
            while (controller.RestGetRequestID(high.ToString()) != null) { low = high; high *= 2; }
            // Binary phase keeps low found and high missing. With requests 1 to 5, doubling ends
            // at low 4 and high 8; mid 6 is missing and mid 5 is found, giving 5. The result is
            // right only while request numbers run from 1 without gaps.
            while (high - low > 1)
            {
                int mid = (low + high) / 2;
                if (controller.RestGetRequestID(mid.ToString()) != null) low = mid; else high = mid;
            }
            return low;
        }

        static int NumberIn(string message)
        {
            // The number is the last space-separated word, so "... Request number: 42" gives 42;
            // anything else in that place throws FormatException.
            return int.Parse(message.Split(' ').Last());
        }

        [Fact]
        public void TheProgramStartsToTheDesktopWithThePendingCountAndVersion()
        {
            string status = null;
            Ui.Run(() =>
            {
                // Main is private, so reflection finds and runs it. The FormDesktop handler reads
                // the first status-strip item and closes the desktop.
                typeof(Launch).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            },
            LogIn("librarian", "librarian-pass"),
            ("FormDesktop", f => { status = Ui.Find<StatusStrip>(f, "statusStrip").Items[0].Text; f.Close(); }));
            // Four spaces separate the pending count from the server version.
            Assert.Matches(@"^Pending requests: \d+    Server version: 1\.0\.0$", status);
            Assert.Equal("Lee Librarian", FormDesktop.UsersName);
        }

        [Fact]
        public void LoginAcceptsTheRightPasswordAndRefusesAWrongOne()
        {
            Ui.Run(() =>
            {
                // The wrong password produces the refusal message, and the second login fills the
                // name, email and company statics.
                Desktop();
                Assert.Contains("The name or password was refused.", Ui.Messages);
                Assert.Equal("Lee Librarian", FormDesktop.UsersName);
                Assert.Equal("librarian@partsportal.example", FormDesktop.UsersEmail);
                Assert.Equal("Acme Electronics", FormDesktop.CurrentCompany);
            },
            LogIn("librarian", "wrong"),
            LogIn("librarian", "librarian-pass"));
        }

        [Fact]
        public void AnAccountIsRequestedFromTheLoginDialogButNotUnderATakenName()
        {
            string name = Ui.Unique("new");
            Ui.Run(() =>
            {
                FormDesktop desktop = Desktop();
                // The desktop is hidden because the login dialog was cancelled after the account
                // request.
                Assert.False(desktop.Visible);
            },
            ("FormLogin", f => Ui.Click(f, "buttonRequestAccount")),
            ("FormRequestAccount", f => { Ui.Find<TextBox>(f, "textName").Text = "admin"; Ui.Click(f, "buttonSubmit"); }),
            ("FormRequestAccount", f =>
            {
                Ui.Find<TextBox>(f, "textName").Text = name;
                Ui.Find<TextBox>(f, "textUsername").Text = "New Person";
                Ui.Find<TextBox>(f, "textPassword").Text = "pw";
                Ui.Click(f, "buttonSubmit");
            }),
            ("FormLogin", f => Ui.Click(f, "buttonCancel")));
            // The first submit under "admin" is refused; the second, under a new name, creates the
            // account.
            Assert.Contains("The login name admin is taken. Choose another.", Ui.Messages);
            Dictionary<string, string> user = new FormRequestAccountController().GetUserByName(name).Single();
            Assert.Equal("New Person", user["Username"]);
            // A newly requested account starts locked, as "1".
            Assert.Equal("1", user["Locked"]);
        }

        [Fact]
        public void APartRequestFollowsTheChosenCompanyAndNeedsAManufacturer()
        {
            string partNumber = Ui.Unique("PN");
            string datasheet = Path.Combine(Path.GetTempPath(), Ui.Unique("sheet") + ".pdf");
            File.WriteAllText(datasheet, "part datasheet");
            // Taken before the run, so the assertion below can show that exactly one part request
            // was added.
            int before = LastPart();
            Ui.Run(() =>
            {
                FormDesktop desktop = Desktop();
                Ui.Find<ComboBox>(desktop, "comboCompany").SelectedItem = "Globex Industries";
                Menu(desktop, "New Part Request...");
            },
            LogIn("librarian", "librarian-pass"),
            ("PartRequestForm", f =>
            {
                ((CheckBox)Layout(f, "LogicRequired")).Checked = true;
                Layout(f, "ptPN").Text = partNumber;
                Ui.ClickText(f, "Submit");
            }),
            ("PartRequestForm", f => { Layout(f, "ptM").Text = "Acme"; Ui.ClickText(f, "Upload"); Ui.ClickText(f, "Submit"); }),
            Ui.ChooseFile(datasheet));
            // The first Submit has no manufacturer for a logic part and is refused. The second
            // sets ptM, uploads the datasheet and succeeds.
            Assert.Contains("Manufacturer for logic part not specified.", Ui.Messages);
            Assert.Contains("The part request was submitted.", Ui.Messages);
            int key = LastPart();
            Assert.Equal(before + 1, key);
            Dictionary<string, string> part = controller.RestGetRequestID(key.ToString()).Single();
            Assert.Equal(partNumber, part["ptPN"]);
            // The company picked in comboCompany is stored, not the user's own. Priority defaults
            // to Normal, and FootprintStatus stays "0" because footprint was not required.
            Assert.Equal("Globex Industries", part["Company"]);
            Assert.Equal("Normal", part["Priority"]);
            Assert.Equal("YES", part["LogicRequired"]);
            Assert.Equal("0", part["FootprintStatus"]);
            Assert.Equal("part datasheet", new WebClient().DownloadString("https://" + part["ptD"]));
        }

        [Fact]
        public void AServiceRequestSendsItsImage()
        {
            string description = Ui.Unique("service");
            string datasheet = Path.Combine(Path.GetTempPath(), Ui.Unique("sheet") + ".pdf");
            File.WriteAllText(datasheet, "service datasheet");
            Ui.Run(() => Menu(Desktop(), "New Service Request..."),
            LogIn("buyer", "buyer-pass"),
            ("ServiceRequestForm", f =>
            {
                // The second upload of the same name goes under a new name, beside the first
                Ui.ClickText(f, "Upload");
                Ui.ClickText(f, "Upload Another");
                Layout(f, "Description").Text = description;
                Drop(f, Ui.Find<TextBox>(f, "ImageURL"), NotAnImage());
                // An image that cannot be saved stops the first Submit; the second, with a good image, is sent
                PictureBox preview = Ui.Find<PictureBox>(f, "ImageURL_pb");
                Bitmap unsaved = new Bitmap(8, 8);
                preview.Image = unsaved;
                // Disposing the bitmap while the preview still holds it is what makes its save
                // fail with ArgumentException.
                unsaved.Dispose();
                Assert.Throws<ArgumentException>(() => Ui.ClickText(f, "Submit"));
                preview.Image = new Bitmap(8, 8);
                Ui.ClickText(f, "Submit");
            }),
            Ui.ChooseFile(datasheet), Ui.ChooseFile(datasheet));
            // The refused .txt drop gives the first message, and the last message ends with the
            // new service number.
            Assert.Equal("The dropped file is not an image.", Ui.Messages.First());
            Dictionary<string, string> service = controller.RestGetRequestService(NumberIn(Ui.Messages.Last()).ToString()).Single();
            Assert.Equal(description, service["Description"]);
            Assert.Equal("1", service["Status"]);
            // ReqOrigin is "CADL-" followed by the logged-in user's company.
            Assert.Equal("CADL-Globex Industries", service["ReqOrigin"]);
            Assert.Equal("", service["ImageURL2"]);
            // ptD lists both uploads separated by ";": the first under its own file name, the
            // second under a 36-character GUID name with the same .pdf extension.
            Assert.Matches("^vendor.example/TELRERIX/Datasheets/" + Path.GetFileName(datasheet) + ";vendor.example/TELRERIX/Datasheets/[0-9a-f-]{36}.pdf$", service["ptD"]);
            Assert.Equal("service datasheet", new WebClient().DownloadString("https://www.partsportal.example/cadlibrarian/Datasheets/" + Path.GetFileName(datasheet)));
            byte[] image = new WebClient().DownloadData(service["ImageURL"]);
            // FF D8 is the JPEG start-of-image marker, so the sent image is stored as JPEG.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, image.Take(2));
        }

        [Fact]
        public void ADesignRequestLandsInTheListAndIsBrowsed()
        {
            string project = Ui.Unique("project");
            List<string> browsed = new List<string>();
            // A company's layout may add a screenshot field
            string layout = Path.Combine(Path.GetTempPath(), Ui.Unique("layout") + ".xml");
            // The layout XML adds a Screenshot text box of type image to the form.
            File.WriteAllText(layout, "<Part_Request_Form name=\"Screenshot\"><Section><TextBox name=\"Screenshot\" type=\"image\" /></Section></Part_Request_Form>");
            string screenshot = Path.Combine(Path.GetTempPath(), Ui.Unique("screen") + ".png");
            new Bitmap(8, 8).Save(screenshot, System.Drawing.Imaging.ImageFormat.Png);
            Ui.Run(() =>
            {
                FormDesktop desktop = Desktop();
                Menu(desktop, "New Design Request...");
                Menu(desktop, "Design Requests");
                DataGridView grid = Ui.Find<DataGridView>(desktop, "grid");
                DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["ProjectName"].Value == project);
                Assert.Equal("Globex Industries", row.Cells["Company"].Value);
                Assert.Equal("YES", row.Cells["LayoutRequired"].Value);
                // The downloaded screenshot starts with the JPEG marker, although a PNG was
                // dropped.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, new WebClient().DownloadData((string)row.Cells["Screenshot"].Value).Take(2));
                // A row double-click is simulated by calling the private handler with column 0 and
                // the row's index. The FormDesignBrowse handler then records each row as its first
                // cell, "=", and its second cell.
                typeof(FormDesktop).GetMethod("grid_CellDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(desktop, new object[] { grid, new DataGridViewCellEventArgs(0, row.Index) });
            },
            LogIn("buyer", "buyer-pass"),
            ("DesignRequestForm", f =>
            {
                Layout(f, "ProjectName").Text = project;
                ((CheckBox)Layout(f, "LayoutRequired")).Checked = true;
                ((DesignRequestForm)f).ReadXML(layout);
                // The Screenshot field loaded from the XML is the only text box in panel1 that
                // accepts drops.
                TextBox field = Ui.Field<Panel>(f, "panel1").Controls.OfType<TextBox>().Single(t => t.AllowDrop);
                // The .txt drop is refused with a message, and the PNG drop that follows is
                // accepted.
                Drop(f, field, NotAnImage());
                Drop(f, field, screenshot);
                Ui.ClickText(f, "Submit");
            }),
            ("FormDesignBrowse", f =>
            {
                foreach (DataGridViewRow r in Ui.Find<DataGridView>(f, "grid").Rows) browsed.Add(r.Cells[0].Value + "=" + r.Cells[1].Value);
                f.Close();
            }));
            Assert.Contains("ProjectName=" + project, browsed);
            Assert.Contains("The dropped file is not an image.", Ui.Messages);
        }

        [Fact]
        public void ADesignQuoteUploadsItsAttachmentAndGivesItsNumber()
        {
            string description = Ui.Unique("quote");
            string attachment = Path.GetTempFileName();
            File.WriteAllText(attachment, "drawing");
            Ui.Run(() => Menu(Desktop(), "Design Quote..."),
            LogIn("buyer", "buyer-pass"),
            ("FormRequestDesign", f =>
            {
                Ui.Find<TextBox>(f, "textDescription").Text = description;
                Ui.Find<TextBox>(f, "textAttachment").Text = attachment;
                Ui.Click(f, "buttonSubmit");
            }));
            // Exactly one message is expected: the success message, ending in the quote number.
            Dictionary<string, string> quote = new FormDesignBrowseController().GetDesignRecord(NumberIn(Ui.Messages.Single()));
            Assert.Equal(description, quote["Description"]);
            Assert.Equal("Casey Buyer", quote["ContactName"]);
            Assert.Equal("Globex Industries", quote["ContactCompanyName"]);
            // The attachment is stored as the local path that was typed.
            Assert.Equal(attachment, quote["Attachment"]);
        }
    
        [Fact]
        public void ALibrarianOpensEditsSavesChecksOutInAndSetsTheStatusOfARequest()
        {
            int key = CheckOutTests.NewService();
            string part = CheckOutTests.NewPart(true, true).ToString();
            List<string> labels = new List<string>();
            Ui.Run(() =>
            {
                FormDesktop desktop = Desktop();
                Label status = Ui.Find<Label>(desktop, "labelRequestStatus");
                Ui.Find<ComboBox>(desktop, "comboKind").SelectedItem = "Service";
                Ui.Find<TextBox>(desktop, "textNumber").Text = key.ToString();
                // Open, check out, a repeated check out, check in, then update status, recording
                // the status label after each click.
                foreach (string button in new[] { "buttonOpen", "buttonCheckOut", "buttonCheckOut", "buttonCheckIn", "buttonUpdateStatus" })
                {
                    Ui.Click(desktop, button);
                    labels.Add(status.Text);
                }

                Ui.Find<ComboBox>(desktop, "comboKind").SelectedItem = "Part";
                Ui.Find<TextBox>(desktop, "textNumber").Text = part;
                Ui.Click(desktop, "buttonOpen");
                DataGridView grid = Ui.Find<DataGridView>(desktop, "grid");
                grid.Rows[0].Cells["Comments"].Value = "edited";
                Ui.Click(desktop, "buttonSave");
                Ui.Click(desktop, "buttonCheckOut");
                labels.Add(status.Text);
                // The status label must lie entirely inside the tool panel.
                Assert.True(Ui.Find<FlowLayoutPanel>(desktop, "toolPanel").ClientRectangle.Contains(status.Bounds));
            },
            LogIn("librarian", "librarian-pass"),
            ("FormUpdateStatus", f => { Ui.Find<ComboBox>(f, "comboStatus").SelectedItem = "RELEASED"; Ui.Click(f, "buttonOK"); }),
            ("FormRequestCheckOutDesigner", f => { Ui.Find<CheckBox>(f, "checkLogic").Checked = false; Ui.Click(f, "buttonOK"); }));
            // The repeated check-out is refused and leaves "CHECKED OUT". The last label shows
            // logic still requested and only the footprint out, because the check-out handler
            // unticks logic.
            Assert.Equal(new[] { "Status: REQUESTED", "Status: CHECKED OUT", "Status: CHECKED OUT", "Status: QC - READY",
                "Status: RELEASED", "Status: REQUESTED    Footprint: CHECKED OUT" }, labels);
            Assert.Contains("Cannot Check out a design that has already been checked out.", Ui.Messages);
            Assert.Contains("The part request was saved.", Ui.Messages);
            Assert.Equal("edited", controller.RestGetRequestID(part).Single()["Comments"]);
            // Only the first three characters of the stored librarian are compared.
            Assert.Equal("lib", controller.RestGetServiceStatus(key)[0]["Librarian"].Substring(0, 3));
        }

        [Fact]
        public void AnAdministratorUnlocksAUserWhoCanThenLogIn()
        {
            string name = Ui.Unique("locked");
            ServerTests.NewUser(name, "pw");
            Ui.Run(() => Menu(Desktop(), "User Profiles..."),
            LogIn("admin", "admin-pass"),
            ("FormUserProfileAdmin", f =>
            {
                DataGridView grid = Ui.Find<DataGridView>(f, "grid");
                DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["UserAccountName"].Value == name);
                // Two cells of one row change, yet one user is reported saved, because the admin
                // form collects edited rows in a set.
                row.Cells["IsAccountLocked"].Value = false;
                row.Cells["PrimaryRole"].Value = "Company";
                Ui.Click(f, "buttonSave");
                f.Close();
            }));
            Assert.Contains("1 user(s) saved.", Ui.Messages);
            // The new account can log in once it is unlocked, and its display name is filled.
            Ui.Run(() => Desktop(), LogIn(name, "pw"));
            Assert.Equal("Test " + name, FormDesktop.UsersName);
        }

        [Fact]
        public void AUserChangesTheirPasswordAndLogsInWithIt()
        {
            string name = Ui.Unique("pwd");
            ServerTests.NewUser(name, "old");
            FormUserProfileAdminController admin = new FormUserProfileAdminController();
            Profile.UserAccount account = admin.GetUserList().Single(u => u.UserAccountName == name);
            // Unlocked directly through the controller so the user can log in.
            account.IsAccountLocked = false;
            Assert.True(admin.UpdateUserDetails(account));
            Ui.Run(() => Menu(Desktop(), "Change Password..."),
            LogIn(name, "old"),
            ("FormUserPasswordChange", f =>
            {
                Assert.Equal("Account: " + name, Ui.Field<Label>(f, "labelAccount").Text);
                Ui.Find<TextBox>(f, "textPassword").Text = "new";
                Ui.Find<TextBox>(f, "textConfirm").Text = "typo";
                // Mismatched entries are refused and the dialog stays open. The second handler
                // fixes only the confirm box, since textPassword still holds "new".
                Ui.Click(f, "buttonOK");
            }),
            ("FormUserPasswordChange", f =>
            {
                Ui.Find<TextBox>(f, "textConfirm").Text = "new";
                Ui.Click(f, "buttonOK");
            }));
            Assert.Equal(new[] { "Enter the same new password twice.", "The password was changed." }, Ui.Messages);
            // The old password is refused and the new one is then accepted, so the single refusal
            // is the only message expected.
            Ui.Run(() => Desktop(), LogIn(name, "old"), LogIn(name, "new"));
            Assert.Equal(new[] { "The name or password was refused." }, Ui.Messages);
            Assert.Equal("Test " + name, FormDesktop.UsersName);
        }
    }
}
