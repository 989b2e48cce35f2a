/*
 * Builds a service request form at run time from an XML template and, on submit, gathers the
 * entered values into a shared dictionary for the caller. The constructor loads the template for
 * the current company, falling back to a default one. ReadXML turns each Section's TextBox,
 * ComboBox, CheckBox and Button elements into controls stacked down a scrolling panel, and records
 * the controls that carry an sql key in a map. Image fields get drag, drop and paste handlers that
 * fill a preview picture box, and an upload button sends datasheets by FTP. OnSubmitButtonClick
 * uploads the previews, adds fields the user does not type, writes each value as a string into
 * SubmittedValues and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using TELRERIX.Data;

namespace TELRERIX
{
    /// <summary>
    /// A form whose input controls all come from the template, so each company's file decides which
    /// fields the request holds.
    /// </summary>
    public class FormServiceRequest : Form
    {
        /// <summary>
        /// Static, so it is shared by every instance; it is set only when neither template loads,
        /// and the Load handler then closes the form.
        /// </summary>
        public static bool IsClosing = false;
        /// <summary>
        /// Stays null until Submit is pressed, so after the form closes a caller can tell a
        /// submitted request from a cancelled one.
        /// </summary>
        public static Dictionary<string,string> SubmittedValues;
        /// <summary>
        /// Maps each template sql key to the control that holds its value; OnSubmitButtonClick
        /// turns this map into SubmittedValues.
        /// </summary>
        Dictionary<string,Control> controls;
        /// <summary>
        /// Points to the Submit button that ReadXML adds last; it stays null when no template could
        /// be loaded.
        /// </summary>
        public Button submitbutton;
        private IContainer components;
        /// <summary>
        /// Hosts every generated control; the image previews are found again by name through
        /// panel1.Controls.
        /// </summary>
        private Panel panel1;
        
        /// <summary>
        /// Both static fields are reset here so that a result or failure left by an earlier
        /// instance does not leak into this one.
        /// </summary>
        public FormServiceRequest()
        {
            InitializeComponent();
            SubmittedValues = null;
            controls = new Dictionary<string, Control>();
            IsClosing = false;
            // Must run after InitializeComponent, because ReadXML adds its controls to panel1,
            // which is created there.
            ReadXML(RestEndPointNames.GetServiceRequestFileName(FormDesktop.CurrentCompany + "_Service.xml"));
        }

        /// <summary>
        /// Layout is a single column: each element adds its controls at the current y and moves y
        /// down, so the order of elements in the template is the order on screen.
        /// </summary>
        public void ReadXML(string filename)
        {
            // y is the running vertical position. Every control is placed at (border, y) and then
            // pushes y down.
            int y = 10;
            int border = 10;
            int y_spacing = 30;
            int checkbox_left_margin = 10;
            // A named field puts its label at y and its control 15 pixels lower; with y = 40 the
            // label sits at 40, the text box at 55, and the next field starts at 85.
            int lbl_offset = 15;

            XmlDocument doc=new XmlDocument();
            // With no resolver, the loader does not fetch external DTDs or entities that the
            // template refers to.
            doc.XmlResolver=null;
            try
            {
                doc.Load(filename);
            }
            catch (Exception ex)
            {
                TELRERIX.Diagnostics.Logger.Log.Error(ex.Message);
                try
                {
                    // The fallback template is tried only when the company template fails to load;
                    // its own error is logged as well.
                    doc.Load(RestEndPointNames.GetServiceRequestFileName("Default_Service.xml"));
                }
                catch (Exception ex1)
                {
                    TELRERIX.Diagnostics.Logger.Log.Error(ex1.Message);
                    MessageBox.Show("Unable to load service request form template.", "Oh Snap", MessageBoxButtons.OK);
                    // Returning here builds no controls at all; the Load handler sees the flag and
                    // closes the form before it is shown.
                    IsClosing = true;
                    return;
                }
            }
            XmlNodeList sections=doc.GetElementsByTagName("Section");
            XmlNodeList title = doc.GetElementsByTagName("Part_Request_Form");
            // The template must contain a Part_Request_Form element, because title[0] is read
            // without a check; only its optional name attribute is tested.
            if (title[0].Attributes["name"] != null)
            {
                this.Text = title[0].Attributes["name"].Value;
            }

            // Ordinary inputs are 150 pixels wide; image text boxes use 175 to match their
            // previews.
            int control_width = 150;
            foreach (XmlNode section in sections)
            {
                
                // A section without a name attribute gets no heading, and its fields start at the
                // current y.
                if (section.Attributes.Count>0&&section.Attributes["name"] != null)
                {
                    Label lbl2 = new Label();
                    lbl2.Location = new Point(border, y);
                    y = y + y_spacing;
                    lbl2.Text = section.Attributes["name"].Value;
                    lbl2.AutoSize = true;
                    lbl2.Font = new Font(lbl2.Font.Name, lbl2.Font.Size+1, FontStyle.Bold);
                    this.panel1.Controls.Add(lbl2);
                }
                foreach (XmlNode node in section.ChildNodes)
                {
                    // ---------- Textbox -------------- //
                    if (node.Name == "TextBox")
                    {
                        if (node.Attributes["name"] != null)
                        {
                            Label lbl1 = new Label();
                            lbl1.Location = new Point(border, y);
                            y = y + lbl_offset;
                            lbl1.Text = node.Attributes["name"].Value;
                            lbl1.AutoSize = true;
                            this.panel1.Controls.Add(lbl1);
                        }
                        // Only the exact value "true" gives a multi-line box; any other value, or
                        // none, gives a single-line TextBox.
                        if (node.Attributes["multiline"] != null && node.Attributes["multiline"].Value == "true")
                        {
                            RichTextBox rtb = new RichTextBox();
                            rtb.Location = new Point(border, y);
                            // The RichTextBox's default height is used as its spacing, in place of
                            // the fixed 30 pixels.
                            y = y + rtb.Height;
                            rtb.Width = control_width;
                            this.panel1.Controls.Add(rtb);
                            if (node.Attributes["sql"] != null)
                            {
                                // The sql value becomes the key in SubmittedValues. Dictionary.Add
                                // throws on a repeated key, so each sql value must be unique in
                                // the template. The keys that OnSubmitButtonClick sets itself
                                // replace an input of the same name: ReqDate, ContactName,
                                // ContactEmail, Company, ReqOrigin, ImageURL and ImageURL2.
                                controls.Add(node.Attributes["sql"].Value, rtb);
                            }
                        }
                        else
                        {
                            TextBox tb = new TextBox();
                            tb.Location =new Point(border, y);
                            // An image field is a text box for the path plus a 175 by 175 preview
                            // placed below it.
                            if (node.Attributes["type"] != null && node.Attributes["type"].Value == "image")
                            {
                                if(node.Attributes["fieldname"] != null)
                                {
                                    // The preview's name is this Name plus "_pb", which is how the
                                    // drop, paste and submit code find it; submit uploads only
                                    // previews whose fieldname is ImageURL or ImageURL2.
                                    tb.Name = node.Attributes["fieldname"].Value;
                                }
                                
                                tb.KeyDown += new KeyEventHandler(tb_KeyDown);
                                tb.ContextMenu = new ContextMenu();
                                tb.ContextMenu.MenuItems.Add(new MenuItem("Paste")); 
                                tb.ContextMenu.MenuItems[0].Click +=new EventHandler(PasteClick);
                                tb.AllowDrop = true;
                                tb.DragDrop += new DragEventHandler(tb_DragDrop);
                                tb.DragEnter += new DragEventHandler(tb_DragEnter);
                                tb.Width = 175;
                                this.panel1.Controls.Add(tb);
                                y = y + y_spacing;
                                PictureBox pb = new PictureBox();
                                pb.Location = new Point(border, y);
                                pb.Size = new Size(175, 175);
                                pb.SizeMode = PictureBoxSizeMode.StretchImage;
                                pb.Name = tb.Name + "_pb";
                                this.panel1.Controls.Add(pb);
                                // An image field takes 30 pixels for the text box, then 175 for
                                // the preview and 30 more, so 235 in all.
                                y = y + 175 + y_spacing;
                            }
                            else
                            {
                                tb.Width = control_width;
                                this.panel1.Controls.Add(tb);
                                y = y + y_spacing;
                            }
                            if (node.Attributes["sql"] != null)
                            {
                                controls.Add(node.Attributes["sql"].Value, tb);
                            }
                        }

                    }
                    // ---------- ComboBox -------------- //
                    else if (node.Name == "ComboBox")
                    {
                        if (node.Attributes["name"] != null)
                        {
                            Label lbl2 = new Label();
                            lbl2.Location = new Point(border, y);
                            y = y + lbl_offset;
                            lbl2.Text = node.Attributes["name"].Value;
                            lbl2.AutoSize = true;
                            this.panel1.Controls.Add(lbl2);
                        }
                        ComboBox cb = new ComboBox();
                        cb.Location = new Point(border, y);
                        y = y + y_spacing;
                        foreach (XmlNode option in node.ChildNodes)
                        {
                            cb.Items.Add(option.InnerText);
                        }
                        cb.Width = control_width;
                        // The first option is preselected, so a ComboBox element needs at least
                        // one child; with none, setting index 0 throws
                        // ArgumentOutOfRangeException.
                        cb.SelectedIndex = 0;
                        this.panel1.Controls.Add(cb);
                        if (node.Attributes["sql"] != null)
                        {
                            controls.Add(node.Attributes["sql"].Value, cb);
                        }
                    }
                    // ---------- CheckBox -------------- //
                    else if (node.Name == "CheckBox")
                    {
                        if (node.Attributes["name"] != null)
                        {
                            Label lbl1 = new Label();
                            lbl1.Location = new Point(border, y);
                            y = y + lbl_offset;
                            lbl1.Text = node.Attributes["name"].Value;
                            lbl1.AutoSize = true;
                            this.panel1.Controls.Add(lbl1);
                        }
                        // The checkboxes are indented 10 pixels under their label, and the margin
                        // is restored afterwards so later fields line up again.
                        int old_x = border;
                        border += checkbox_left_margin;
                        foreach (XmlNode option in node.ChildNodes)
                        {
                            CheckBox cb = new CheckBox();
                            cb.Text = option.InnerText;
                            cb.Location = new Point(border, y);
                            y = y + y_spacing;
                            this.panel1.Controls.Add(cb);
                            // Each checkbox option carries its own sql key, so every option
                            // becomes a separate YES/NO value.
                            if (option.Attributes["sql"] != null)
                            {
                                controls.Add(option.Attributes["sql"].Value, cb);
                            }
                        }
                        border = old_x;
                    }
                    // ---------- Button -------------- //
                    else if (node.Name == "Button")
                    {
                        if (node.Attributes["name"] != null)
                        {
                            Label lbl2 = new Label();
                            lbl2.Location = new Point(border, y);
                            y = y + lbl_offset;
                            lbl2.Text = node.Attributes["name"].Value;
                            lbl2.AutoSize = true;
                            this.panel1.Controls.Add(lbl2);
                        }
                        Button b = new Button();
                        b.Location = new Point(border, y);
                        y = y + y_spacing;
                        // Only type UploadDatasheet gets a caption and a handler; any other Button
                        // element shows as a blank button that does nothing.
                        if (node.Attributes["type"] != null && node.Attributes["type"].Value == "UploadDatasheet")
                        {
                            b.Text = "Upload";
                            b.Click += new EventHandler(OnAddDatasheetButtonClick);
                        }
                        this.panel1.Controls.Add(b);
                    }
                }
            }
            {
                // The Submit button always goes last, at the y left after every section.
                Button b = new Button();
                b.Location = new Point(border, y);
                b.Text = "Submit";
                b.Click += new EventHandler(OnSubmitButtonClick);
                submitbutton = b;
                b.Margin =new Padding(b.Margin.Left, b.Margin.Top, b.Margin.Right,b.Margin.Bottom+5);
                this.panel1.Controls.Add(b);
                
                this.Refresh();
            }
        }

        /// <summary>
        /// Unless a file list or a bitmap is being dragged, the effect stays None and the text box
        /// refuses the drop.
        /// </summary>
        void tb_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
            if (e.Data.GetDataPresent(DataFormats.Bitmap))
                e.Effect = DragDropEffects.Copy;
        }

        void tb_DragDrop(object sender, DragEventArgs e)
        {
            // These handlers are attached only to image text boxes, so the sender is always a
            // TextBox.
            TextBox tb = (TextBox)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                PictureBox pb1 = (PictureBox)panel1.Controls[tb.Name+"_pb"];
                // Only the first dropped file is shown, and its path goes into the text box. A
                // dropped bitmap updates the preview but leaves the text unchanged. The preview
                // is a copy, so the file is not held open.
                try
                {
                    using (Image dropped = System.Drawing.Image.FromFile(files[0])) pb1.Image = new Bitmap(dropped);
                }
                catch (OutOfMemoryException)
                {
                    MessageBox.Show("The dropped file is not an image.");
                    return;
                }
                tb.Text = files[0];
            }
            else if (e.Data.GetDataPresent(DataFormats.Bitmap))
            {
                PictureBox pb1 = (PictureBox)panel1.Controls[tb.Name + "_pb"];
                // The dragged bitmap object is shown directly, without making a copy.
                pb1.Image =(Bitmap)e.Data.GetData(DataFormats.Bitmap);
            }

        }
        /// <summary>
        /// Each image text box has its own context menu, so SourceControl gives back the text box
        /// that opened the menu and, through its name, its preview.
        /// </summary>
        private void PasteClick(Object sender, EventArgs e)
        {
            // Determine which menu item was clicked.
            MenuItem senderObject = sender as MenuItem;
            if (senderObject == null)
            {
                return;
            }
            // Get the System.Windows.Forms.ContextMenu associated with this menu item.
            TextBox tb = (TextBox)senderObject.GetContextMenu().SourceControl;
            // Pasting when the clipboard holds no image does nothing; text is not pasted into the
            // box from this menu.
            if (Clipboard.ContainsImage())
            {
                PictureBox pb1 = (PictureBox)panel1.Controls[tb.Name + "_pb"];
                pb1.Image=Clipboard.GetImage();
            }
        }
        /// <summary>
        /// Ctrl+V still pastes text in the normal way, because the event is not marked handled; a
        /// clipboard image also goes into the preview.
        /// </summary>
        void tb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.V && e.Modifiers == Keys.Control)
            {
                TextBox tb = (TextBox)sender;
                if (Clipboard.ContainsImage())
                {
                    PictureBox pb1 = (PictureBox)panel1.Controls[tb.Name + "_pb"];
                    pb1.Image=Clipboard.GetImage();
                }
            }
            // This passes the key event on to the form's own OnKeyDown, which raises the form's
            // KeyDown event.
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Uploads the chosen file to the datasheet folder and appends its link to the field
        /// registered under "ptD". Several uploads build a list separated by ';'.
        /// </summary>
        private void OnAddDatasheetButtonClick(object sender, EventArgs e)
        {
            // The template must register a single-line text box under sql key "ptD"; otherwise the
            // lookup or the cast throws before the dialog opens.
            TextBox tb = (TextBox)this.controls["ptD"];
            OpenFileDialog fd = new OpenFileDialog();
            if (fd.ShowDialog() == DialogResult.OK)
            {
                // The WebClient's credentials are reused for the size probe, so both FTP calls
                // sign in the same way.
                using (WebClient client = new WebClient())
                {
                    client.Credentials = new NetworkCredential("<FTP_USER>", "<FTP_PASSWORD>");
                    try
                    {
                        // A GetFileSize reply means a file with this name already exists, so the
                        // upload goes under a fresh GUID name with the original extension
                        // ("spec.pdf" becomes "<guid>.pdf") and leaves the existing file
                        // untouched. Both branches append the link to the field with ';'.
                        FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://vendor.example/Datasheets/" + fd.SafeFileName);
                        request.Credentials = client.Credentials;
                        request.Method = WebRequestMethods.Ftp.GetFileSize;
                        try
                        {
                            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                            response.Close();
                            String newFileName = String.Format("{0}{1}", Guid.NewGuid(), Path.GetExtension(fd.FileName));
                            client.UploadFile("ftp://vendor.example/Datasheets/" + newFileName,WebRequestMethods.Ftp.UploadFile, fd.FileName);
                            // For example, with the field holding "a" the result is "a;" followed
                            // by the new link; with the field empty it is just the link.
                            tb.Text = (tb.Text == "" ? "" : tb.Text + ";") + "vendor.example/TELRERIX/Datasheets/" + newFileName;
                        }
                        catch (WebException ex)
                        {
                            // The FTP status is read from the error's response to tell "no such
                            // file" apart from other failures.
                            FtpWebResponse response = (FtpWebResponse)ex.Response;

                            // Status 550 means the name is free, so the file keeps its original
                            // name. Any other status code leaves the field unchanged and says the
                            // file was not uploaded.
                            if (response.StatusCode ==
                                FtpStatusCode.ActionNotTakenFileUnavailable)
                            {
                                client.UploadFile("ftp://vendor.example/Datasheets/" + fd.SafeFileName,WebRequestMethods.Ftp.UploadFile, fd.FileName);
                                if (tb.Text == "")
                                {
                                    tb.Text = "vendor.example/TELRERIX/Datasheets/" + fd.SafeFileName;
                                }
                                else
                                {
                                    tb.Text = tb.Text + ";" + "vendor.example/TELRERIX/Datasheets/" + fd.SafeFileName;
                                }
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
                ((System.Windows.Forms.Button)sender).Text = "Upload Another";
                ((System.Windows.Forms.Button)sender).AutoSize = true;
            }
        }
        
        /// <summary>
        /// Saves the preview as a JPEG in a temporary file, posts it under a new GUID name and
        /// returns the public URL built from that same name; with no image it logs an error and
        /// returns an empty string.
        /// </summary>
        internal static String uploadimage(PictureBox pb)
        {
            if (pb.Image == null) { TELRERIX.Diagnostics.Logger.Log.Error("Service request does not have the image."); return string.Empty; }
            String image_path = Path.GetTempFileName();
            pb.Image.Save(image_path,System.Drawing.Imaging.ImageFormat.Jpeg);
            string filename = Guid.NewGuid() + ".jpg";
            // This is a process-wide ServicePointManager setting, so it also affects later HTTP
            // requests made by the application.
            System.Net.ServicePointManager.Expect100Continue = false;
            TELRERIX.Diagnostics.Logger.Log.Info(String.Format("Uploading Image {0}", filename));
            String url = "https://www.vendor.example/portal/PHP/Images/upload/" + filename;
            FormDesktop.httpPostFile(url,  image_path);
            // The temporary file is removed once the post returns; if httpPostFile throws, this
            // line is not reached.
            File.Delete(image_path);
            TELRERIX.Diagnostics.Logger.Log.Info(String.Format("URL: {0}", "https://www.vendor.example/library/Images/" + filename));
            return "https://www.vendor.example/library/Images/" + filename;
        }

        /// <summary>
        /// Adds fields the user does not type by wrapping them in throwaway TextBoxes, so the one
        /// loop below can read every entry the same way.
        /// </summary>
        private void OnSubmitButtonClick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            // Uses a 24-hour clock with no leading zero on the hour, so 9:05 in the morning is
            // written as "9:05:00" after the date.
            String date = now.ToString("yyyy-MM-dd H:mm:ss");
            TextBox tb = new TextBox();
            tb.Text = date;
            controls["ReqDate"] = tb;
            tb = new TextBox();
            tb.Text = FormDesktop.UsersName;
            controls["ContactName"] = tb;
            tb = new TextBox();
            tb.Text = FormDesktop.UsersEmail;
            controls["ContactEmail"] = tb;
            tb = new TextBox();
            tb.Text = FormDesktop.CurrentCompany;
            controls["Company"] = tb;
            tb = new TextBox();
            tb.Text = "CADL-" + FormDesktop.CurrentCompany;
            controls["ReqOrigin"] = tb;
            // A preview is uploaded only when the template defined an image field with that
            // fieldname; the preview is then cleared and its URL is stored under the same key.
            if (panel1.Controls.ContainsKey("ImageURL_pb"))
            {
                TextBox t = new TextBox();
                PictureBox pb = (PictureBox)panel1.Controls["ImageURL_pb"];
                t.Text = uploadimage(pb);
                pb.Image=null;
                controls["ImageURL"] = t;
            }
            if (panel1.Controls.ContainsKey("ImageURL2_pb"))
            {
                TextBox t = new TextBox();
                PictureBox pb = (PictureBox)panel1.Controls["ImageURL2_pb"];
                t.Text = uploadimage(pb);
                pb.Image = null;
                controls["ImageURL2"] = t;
            }
            SubmittedValues = new Dictionary<string, string>();
            // Types are matched exactly, so a checkbox gives "YES" or "NO" and the other types
            // give their text.
            foreach (KeyValuePair<string, Control> entry in controls)
            {
                if (entry.Value.GetType() == typeof(TextBox))
                {
                    SubmittedValues[entry.Key] = ((TextBox)entry.Value).Text;
                }
                else if (entry.Value.GetType() == typeof(CheckBox))
                {
                    SubmittedValues[entry.Key] = (((CheckBox)entry.Value).Checked ? "YES" : "NO");
                }
                else if (entry.Value.GetType() == typeof(ComboBox))
                {
                    SubmittedValues[entry.Key] = ((ComboBox)entry.Value).Text;
                }
                else if (entry.Value.GetType() == typeof(RichTextBox))
                {
                    SubmittedValues[entry.Key] = ((RichTextBox)entry.Value).Text;
                }

            }
            // Each of these eight keys is given an empty value when missing, so the caller can
            // read them without checking first.
            if (SubmittedValues.ContainsKey("Status") == false)
            {
                SubmittedValues["Status"] = "";
            }
            if (SubmittedValues.ContainsKey("Priority") == false)
            {
                SubmittedValues["Priority"] = "";
            }
            if (SubmittedValues.ContainsKey("ReqDate") == false)
            {
                SubmittedValues["ReqDate"] = "";
            }
            if (SubmittedValues.ContainsKey("ImageURL") == false)
            {
                SubmittedValues["ImageURL"] = "";
            }
            if (SubmittedValues.ContainsKey("SubDate") == false)
            {
                SubmittedValues["SubDate"] = "";
            }
            if (SubmittedValues.ContainsKey("ContactName") == false)
            {
                SubmittedValues["ContactName"] = "";
            }
            if (SubmittedValues.ContainsKey("ContactEmail") == false)
            {
                SubmittedValues["ContactEmail"] = "";
            }
            if (SubmittedValues.ContainsKey("ImageURL2") == false)
            {
                SubmittedValues["ImageURL2"] = "";
            }
            // Closing returns control to the caller, who reads the static SubmittedValues.
            Close();
        }

        /// <summary>
        /// When ReadXML failed in the constructor, the form closes here as soon as it loads, so an
        /// empty form is never left open.
        /// </summary>
        private void ServiceRequestForm_Load(object sender, EventArgs e)
        {
            if (IsClosing == true)
            {
                this.Close();
            }

        }

        /// <summary>
        /// Disposes the designer component container when there is one, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the docked, auto-scrolling panel that ReadXML fills, loads the form icon from
        /// resources and attaches the Load handler.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormServiceRequest));
            this.panel1 = new Panel();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(482, 761);
            this.panel1.TabIndex = 0;
            // 
            // FormServiceRequest
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(482, 761);
            this.Controls.Add(this.panel1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "ServiceRequestForm";
            this.Text = "Service Request Form";
            this.Load += new EventHandler(this.ServiceRequestForm_Load);
            this.ResumeLayout(false);
        }
    }
}
