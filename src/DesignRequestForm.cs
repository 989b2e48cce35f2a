/*
 * Builds a request form at runtime from an XML layout chosen by company name, falling back to a
 * default layout when that load throws. ReadXML walks each Section element and its TextBox,
 * ComboBox, CheckBox and Button children, stacking labels and inputs in one column on a scrolling
 * panel. Each input that carries an sql attribute is registered in the controls dictionary under
 * that attribute's value. An image text box can be swapped for a PictureBox by drag-drop, the
 * Paste menu item or Ctrl+V; the picture is registered under "Screenshot" and the shared Submit
 * button moves below it. Submit adds date and user fields to the same dictionary, turns it into an
 * INSERT statement in the static SqlCommandText, and closes the form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;

namespace TELRERIX
{
    public class DesignRequestForm : Form
    {
        /// <summary>
        /// Stays empty until Submit is clicked. It is static so callers can read the finished
        /// statement after the form has closed.
        /// </summary>
        public static string SqlCommandText = "";

        /// <summary>
        /// After ReadXML this is one ystep below the Submit button's top, which is the bottom of
        /// the generated layout.
        /// </summary>
        public static int boty;
        /// <summary>
        /// Static and overwritten by every ReadXML call, so it refers to the most recently built
        /// Submit button; the image handlers move it.
        /// </summary>
        public static Button submitbutton;
        /// <summary>
        /// The constructor sets this to false. When it is true, the Load handler closes the form as
        /// soon as it opens.
        /// </summary>
        public bool closing;
        private System.ComponentModel.IContainer components;
        private Panel panel1;
        /// <summary>
        /// Keys become column names in the INSERT. ReadXML uses Add, which throws on a repeated sql
        /// value, while the image and submit handlers use the indexer, which overwrites.
        /// </summary>
        Dictionary<string, Control> controls = new Dictionary<string, Control>();

        public DesignRequestForm()
        {
            // Must run before ReadXML, because ReadXML adds every generated control to panel1.
            InitializeComponent();

            closing = false;
            ReadXML("https://www.parts-library.example/cadlibrarian/" + FormDesktop.CurrentCompany + "_Design.xml");
        }

        public void ReadXML(string filename)
        {
            // x/y is the layout cursor. Each name label advances y by smallystep and each input by
            // ystep. For example, a named TextBox starting at y=40 puts its label at 40 and its
            // box at 55, and the next item starts at 85.
            var y = 10;
            boty = 10;
            var x = 10;

            var ystep = 30;
            var xstep = 10;
            var smallystep = 15;

            var doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the layout is
            // parsed.
            doc.XmlResolver = null;
           try
            {
                doc.Load(filename);
            }
            catch
            {
                // Any failure of the first load falls through to here; if this load also throws,
                // the exception leaves the constructor.
                doc.Load("https://www.parts-library.example/cadlibrarian/Default_Design.xml");
            }

            var sections = doc.GetElementsByTagName("Section");
            var title = doc.GetElementsByTagName("Part_Request_Form");

            // Only the first Part_Request_Form element is read. Its name becomes a bold title 4
            // points larger than the default font.
            if (title[0].Attributes["name"] != null)
            {
                var lbl = new Label();
                lbl.Location = new System.Drawing.Point(x, y);
                y += ystep;
                lbl.Text = title[0].Attributes["name"].Value;
                lbl.AutoSize = true;
                lbl.Font = new System.Drawing.Font(lbl.Font.Name, lbl.Font.Size + 4, System.Drawing.FontStyle.Bold);
                panel1.Controls.Add(lbl);
            }


            // Sections are handled in document order, and all their controls share one column and
            // the same y cursor.
            foreach (XmlNode section in sections)
            {
                if (section.Attributes.Count > 0 && section.Attributes["name"] != null)
                {
                    var lbl = new Label();
                    lbl.Location = new System.Drawing.Point(x, y);
                    y += ystep;
                    lbl.Text = section.Attributes["name"].Value;
                    lbl.AutoSize = true;
                    lbl.Font = new System.Drawing.Font(lbl.Font.Name, lbl.Font.Size + 2, System.Drawing.FontStyle.Bold);
                    panel1.Controls.Add(lbl);
                }

                // Element names are compared case-sensitively. Any other child, such as a comment
                // or an unknown tag, creates nothing.
                foreach (XmlNode node in section.ChildNodes)
                {
                    if (node.Name == "TextBox")
                    {
                        if (node.Attributes["name"] != null)
                        {
                            var nameLabel = new Label();
                            nameLabel.Location = new System.Drawing.Point(x, y);
                            y += smallystep;
                            nameLabel.Text = node.Attributes["name"].Value;
                            nameLabel.AutoSize = true;
                            panel1.Controls.Add(nameLabel);
                        }

                        var textBox = new TextBox();
                        textBox.Location = new System.Drawing.Point(x, y);
                        y += ystep;
                        if (node.Attributes["type"] != null)
                        {
                            // Only type="image" gets the three routes that replace this box with a
                            // picture.
                            if (node.Attributes["type"].Value == "image")
                            {
                                textBox.KeyDown += new KeyEventHandler(tb_KeyDown);



                                textBox.ContextMenu = new ContextMenu();
                                textBox.ContextMenu.MenuItems.Add(new MenuItem("Paste"));
                                textBox.ContextMenu.MenuItems[0].Click += new EventHandler(PasteClick);

                                textBox.AllowDrop = true;
                                textBox.DragDrop += new DragEventHandler(tb_DragDrop);
                                textBox.DragEnter += new DragEventHandler(tb_DragEnter);

                            }


                        }


                        panel1.Controls.Add(textBox);
                        // A text box without an sql attribute is shown but never reaches the
                        // INSERT.
                        if (node.Attributes["sql"] != null)
                            controls.Add(node.Attributes["sql"].Value, textBox);
                    }

                    if (node.Name == "ComboBox")
                    {
                        if (node.Attributes["name"] != null)
                        {
                            var nameLabel = new Label();
                            nameLabel.Location = new System.Drawing.Point(x, y);
                            y += smallystep;
                            nameLabel.Text = node.Attributes["name"].Value;
                            nameLabel.AutoSize = true;
                            panel1.Controls.Add(nameLabel);
                        }

                        var cb = new ComboBox();
                        cb.Location = new System.Drawing.Point(x, y);
                        y += ystep;

                        // Without a default attribute the first item is selected. With one,
                        // selIndex stays -1 until an item's text matches, so the first match wins.
                        // For example, default "Red" with items Blue, Red, Red selects index 1. If
                        // nothing matches, index 0 is used, so the ComboBox needs at least one
                        // child item.
                        var selIndex = 0;
                        string defVal = "";
                        if (node.Attributes["default"] != null)
                        {
                            selIndex = -1;
                            defVal = node.Attributes["default"].Value;
                        }

                        var i = 0;
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            if (selIndex == -1 && child.InnerText == defVal)
                                selIndex = i;
                            cb.Items.Add(child.InnerText);
                            i++;
                        }

                        cb.SelectedIndex = selIndex < 0 ? 0 : selIndex;

                        panel1.Controls.Add(cb);
                        if (node.Attributes["sql"] != null)
                            controls.Add(node.Attributes["sql"].Value, cb);

                    }

                    if (node.Name == "CheckBox")
                    {

                        if (node.Attributes["name"] != null)
                        {
                            var nameLabel = new Label();
                            nameLabel.Location = new System.Drawing.Point(x, y);
                            y += smallystep;
                            nameLabel.Text = node.Attributes["name"].Value;
                            nameLabel.AutoSize = true;
                            panel1.Controls.Add(nameLabel);
                        }

                        // Checkbox options are indented by xstep under their label, and x is
                        // restored afterwards. Each option takes its own sql key from the child
                        // element and is submitted as YES or NO.
                        int old_x = x;
                        x += xstep;

                        foreach (XmlNode child in node.ChildNodes)
                        {

                            var cb = new CheckBox();
                            cb.Text = child.InnerText;
                            cb.Location = new System.Drawing.Point(x, y);
                            y += ystep;

                            panel1.Controls.Add(cb);
                            if (child.Attributes["sql"] != null)
                                controls.Add(child.Attributes["sql"].Value, cb);

                        }

                        x = old_x;


                    }

                    if (node.Name == "Button")
                    {
                        if (node.Attributes["name"] != null)
                        {
                            var nameLabel = new Label();
                            nameLabel.Location = new System.Drawing.Point(x, y);
                            y += smallystep;
                            nameLabel.Text = node.Attributes["name"].Value;
                            nameLabel.AutoSize = true;
                            panel1.Controls.Add(nameLabel);
                        }

                        var button = new Button();
                        button.Location = new System.Drawing.Point(x, y);
                        y += ystep;
                        if (node.Attributes["type"] != null)
                        {
                            // Only the UploadDatasheet type gets a caption and a click handler;
                            // any other Button element yields a blank button that does nothing.
                            if (node.Attributes["type"].Value == "UploadDatasheet")
                            {
                                button.Text = "Upload";
                                button.Click += new EventHandler(OnAddDatasheetButtonClick);
                            }

                        }

                        panel1.Controls.Add(button);
                    }
                }

            }

            {
                // The Submit button always goes last, at the cursor left after every section.
                var button = new Button();
                button.Location = new System.Drawing.Point(x, y);
                button.Text = "Submit";
                button.Click += new EventHandler(OnSubmitButtonClick);

                button.Margin = new Padding(button.Margin.Left, button.Margin.Top, button.Margin.Right, button.Margin.Bottom + 5);

                panel1.Controls.Add(button);
                submitbutton = button;
                boty = y + ystep;
            }

            Refresh();

        }


        /// <summary>
        /// Copy is offered for file drops or bitmaps; for any other data the effect stays None, so
        /// the drop is refused.
        /// </summary>
        void tb_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;

            if (e.Data.GetDataPresent(DataFormats.Bitmap))
                e.Effect = DragDropEffects.Copy;
        }


        /// <summary>
        /// The dropped image replaces the text box at the same position. Any entry under the text
        /// box's own sql key stays in controls, and the picture is added under "Screenshot".
        /// </summary>
        void tb_DragDrop(object sender, DragEventArgs e)
        {
            var textBox = (TextBox)sender;
            PictureBox pictureBox = new PictureBox();
            pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first dropped file is used.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                // A copy, so the file is not held open
                try
                {
                    using (System.Drawing.Image dropped = System.Drawing.Image.FromFile(files[0])) pictureBox.Image = new System.Drawing.Bitmap(dropped);
                }
                catch (OutOfMemoryException)
                {
                    // Image.FromFile throws OutOfMemoryException for files it cannot read as
                    // images, so this catch is what separates non-image files.
                    MessageBox.Show("The dropped file is not an image.");
                    return;
                }
            }
            else if (e.Data.GetDataPresent(DataFormats.Bitmap))
            {

                pictureBox.Image = (System.Drawing.Bitmap)e.Data.GetData(DataFormats.Bitmap);

            }


            pictureBox.Location = new System.Drawing.Point(textBox.Location.X, textBox.Location.Y);
            panel1.Controls.Remove(textBox);
            panel1.Controls.Add(pictureBox);
            controls["Screenshot"] = pictureBox;


            // Only the Submit button is moved, to 20 pixels below the picture; other controls keep
            // their places.
            submitbutton.Location = new System.Drawing.Point(submitbutton.Location.X, pictureBox.Location.Y + pictureBox.Size.Height + 20);

        }


        /// <summary>
        /// The text box is found through the context menu's SourceControl. If the clipboard holds
        /// no image, nothing happens.
        /// </summary>
        void PasteClick(object sender, EventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi != null)
            {
                var textBox = (TextBox)mi.GetContextMenu().SourceControl;

                if (Clipboard.ContainsImage())
                {
                    var pictureBox = new PictureBox();
                    pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
                    pictureBox.Image = Clipboard.GetImage();
                    pictureBox.Location = new System.Drawing.Point(textBox.Location.X, textBox.Location.Y);
                    panel1.Controls.Remove(textBox);
                    panel1.Controls.Add(pictureBox);
                    controls["Screenshot"] = pictureBox;

                    submitbutton.Location = new System.Drawing.Point(submitbutton.Location.X, pictureBox.Location.Y + pictureBox.Size.Height + 20);
                }
            }
        }

        void tb_KeyDown(object sender, KeyEventArgs e)
        {



            // Matches Ctrl+V exactly; with Shift or Alt also held, the modifiers differ and the
            // branch is skipped.
            if (e.KeyCode == Keys.V && e.Modifiers == Keys.Control)
            {
                var textBox = (TextBox)sender;

                if (Clipboard.ContainsImage())
                {
                    var pictureBox = new PictureBox();
                    pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
                    pictureBox.Image = Clipboard.GetImage();
                    pictureBox.Location = new System.Drawing.Point(textBox.Location.X, textBox.Location.Y);
                    panel1.Controls.Remove(textBox);
                    panel1.Controls.Add(pictureBox);
                    controls["Screenshot"] = pictureBox;

                    submitbutton.Location = new System.Drawing.Point(submitbutton.Location.X, pictureBox.Location.Y + pictureBox.Size.Height + 20);
                }

            }

            // Raises the form's own KeyDown event with the same arguments, whose handler is empty.
            base.OnKeyDown(e);
        }

        void OnAddDatasheetButtonClick(object sender, EventArgs e)
        {
            // Requires a TextBox registered under "ptD". A missing key throws
            // KeyNotFoundException, and any other control type makes the cast throw.
            TextBox textBox = (TextBox)controls["ptD"];

            OpenFileDialog fd = new OpenFileDialog();
            if (fd.ShowDialog() == DialogResult.OK)
                using (WebClient client = new WebClient())
                {

                    client.Credentials = new NetworkCredential("ftp-user", "<ftp-password>");
                    try
                    {
                        FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create("ftp://parts-library.example/Datasheets/" + fd.SafeFileName);

                        request.Credentials = client.Credentials;
                        // A size query checks whether a file with the chosen name already exists
                        // on the server.
                        request.Method = WebRequestMethods.Ftp.GetFileSize;

                        try
                        {

                            // The query succeeded, so the name is taken. The file is uploaded
                            // under a new GUID name that keeps the original extension, and that
                            // name is shown to the user.
                            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                            response.Close();
                            var newFileName = string.Format("{0}{1}", Guid.NewGuid(), Path.GetExtension(fd.FileName));

                            MessageBox.Show(newFileName);

                            client.UploadFile("ftp://parts-library.example/Datasheets/" + newFileName, WebRequestMethods.Ftp.UploadFile, fd.FileName);
                            textBox.Text = "parts-library.example/TELRERIX/Datasheets/" + newFileName;


                        }
                        catch (WebException ex)
                        {
                            FtpWebResponse response = (FtpWebResponse)ex.Response;
                            // The server reports that the file is unavailable, meaning the name is
                            // free, so the original file name is used. If ex.Response is null,
                            // reading StatusCode throws and the outer catch shows the failure
                            // message.
                            if (response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                            {
                                client.UploadFile("ftp://parts-library.example/Datasheets/" + fd.SafeFileName, WebRequestMethods.Ftp.UploadFile, fd.FileName);
                                textBox.Text = "parts-library.example/TELRERIX/Datasheets/" + fd.SafeFileName;
                            }
                            else
                            {
                                MessageBox.Show("Could not upload file.");
                            }
                        }

                    }
                    catch
                    {
                        MessageBox.Show("Could not upload file.");
                    }

                }
        }


        /// <summary>
        /// Five extra values go in through the indexer as detached text boxes, so clicking Submit
        /// again replaces them instead of adding duplicates.
        /// </summary>
        void OnSubmitButtonClick(object sender, EventArgs e)
        {
            DateTime dateValue = DateTime.Now;
            // H gives the hour without a leading zero, in 24-hour form.
            string dateString = dateValue.ToString("yyyy-MM-dd H:mm:ss");

            var tb = new TextBox();
            tb.Text = dateString;
            controls["ReqDate"] = tb;

            tb = new TextBox();
            tb.Text = FormDesktop.UsersName;
            controls["ContactName"] = tb;

            tb = new TextBox();
            tb.Text = FormDesktop.UsersEmail;
            controls["ContactEmail"] = tb;

            tb = new TextBox();
            tb.Text = FormDesktop.UserCompany;
            controls["Company"] = tb;

            tb = new TextBox();
            tb.Text = "CADL-" + FormDesktop.UserCompany;
            controls["ReqOrigin"] = tb;

            var SqlCmd = "INSERT INTO podrequests (";
            var SqlValues = ") VALUES (";

            // A separator is written after every pair except the one where i equals count, so N
            // entries produce N-1 commas in each list.
            var i = 1;
            int count = controls.Count;

            // Column names and values are built in the same pass, so they stay paired whatever
            // order the dictionary enumerates in.
            foreach (KeyValuePair<string, Control> pair in controls)
            {
                SqlCmd = SqlCmd + pair.Key;
                if (pair.Value.GetType() == typeof(TextBox))
                    SqlValues = SqlValues + "'" + (((TextBox)pair.Value).Text ?? "").Replace("'", "''") + "'";

                if (pair.Value.GetType() == typeof(CheckBox))
                    SqlValues = SqlValues + "'" + (((CheckBox)pair.Value).Checked ? "YES" : "NO") + "'";

                if (pair.Value.GetType() == typeof(ComboBox))
                    SqlValues = SqlValues + "'" + (((ComboBox)pair.Value).Text ?? "").Replace("'", "''") + "'";

                // A dropped or pasted screenshot is sent as an image file; its address is the value
                if (pair.Value.GetType() == typeof(PictureBox))
                    SqlValues = SqlValues + "'" + FormServiceRequest.uploadimage((PictureBox)pair.Value).Replace("'", "''") + "'";

                if (i != count)
                {
                    SqlCmd = SqlCmd + ",";
                    SqlValues = SqlValues + ",";
                }

                i++;

            }

            SqlCmd = SqlCmd + SqlValues + ")";

            SqlCommandText = SqlCmd;

            // Closing here lets the caller pick up SqlCommandText once the form is gone.
            Close();
        }

        private void DesignRequestForm_KeyDown(object sender, KeyEventArgs e)
        {

        }

        void DesignRequestForm_Load(object sender, EventArgs e)
        {
            // Lets code that set closing before the form was shown dismiss it at once.
            if (closing)
                Close();
        }

        protected override void Dispose(bool disposing)
        {
            // components is only disposed when disposing is true and it is not null.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The panel fills the form and scrolls automatically, so layouts taller than the client
        /// area remain reachable.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignRequestForm));
            panel1 = new Panel();
            SuspendLayout();
            panel1.AutoScroll = true;
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(446, 535);
            panel1.TabIndex = 0;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(446, 535);
            Controls.Add(panel1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "DesignRequestForm";
            Text = "Design Request Form";
            Load += new EventHandler(DesignRequestForm_Load);
            KeyDown += new KeyEventHandler(DesignRequestForm_KeyDown);
            ResumeLayout(false);
        }

    }
}
