using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using TELRERIX.Diagnostics;
using TELRERIX.Controllers;

namespace TELRERIX
{
    public class FormPartRequest : Form
    {
        // Hard to find but this has to be static
        public static Dictionary<string, string> SubmittedData;
        /// <summary>
        /// Keyed by the layout's "sql" attribute, so two inputs with the same sql value make Add
        /// throw and stop the layout part-way through. Inputs without an sql attribute are shown
        /// but never submitted.
        /// </summary>
        private readonly Dictionary<string, Control> controls;
        public bool closing;

        private System.ComponentModel.IContainer components;
        private Panel panel1;

        public FormPartRequest()
        {
            InitializeComponent();

            // Need to clear history or you may get the previous user's info
            SubmittedData = null;
            controls = new Dictionary<string, Control>();
            closing = false;

            //filename is the XML Form Layout file.
            //The XML file must live on the server as companyname_Part.xml or Default_Part.xml
            ReadXML("https://www.partsportal.example/cadlibrarian/" + FormDesktop.CurrentCompany + "_Part.xml");
        }

        /// <summary>
        /// Controls are stacked down the panel from (10,10). A label advances y by 15, most inputs
        /// by 30, and a multiline box by its own height. For example, title at 10, section label at
        /// 40, input label at 70, its TextBox at 85, and the next item at 115.
        /// </summary>
        public void ReadXML( string filename )
        {
            //need counters for x and y to give the next label its place
            int y = 10;
            int x = 10;
            int ystep = 30;
            int xstep = 10;
            int smallystep = 15;

            //Connect to the server
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced inside the layout are not fetched
            // while loading.
            doc.XmlResolver = null;

            // if can't open the requested XML file, then read the default
            try
            {
                doc.Load(filename);
            }
            catch
            {
                // Any failure loading the company layout falls back to the default layout. If that
                // also fails, the panel stays empty and closing is set. The form then closes from
                // the Load handler once it is shown.
                try
                {
                    doc.Load("https://www.partsportal.example/cadlibrarian/Default_Part.xml");
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex.Message);
                    closing = true;
                    return;
                }
            }

            //grab the node called 'section'
            XmlNodeList nodeSection = doc.GetElementsByTagName("Section");
            XmlNodeList Part_Request_Form= doc.GetElementsByTagName("Part_Request_Form");

            //get the 'Part_Request_Form' element
            if( Part_Request_Form[0].Attributes["name"] != null)
            {
                Label newlbl = new Label();
                newlbl.Location = new System.Drawing.Point( x, y );
                y += ystep;
                newlbl.Text = Part_Request_Form[0].Attributes["name"].Value;
                newlbl.AutoSize = true;
                // The form title is 4 points larger than the default font, and section labels are
                // 2 points larger.
                newlbl.Font = new System.Drawing.Font(newlbl.Font.Name, newlbl.Font.Size + 4, FontStyle.Bold);
                this.panel1.Controls.Add(newlbl);
            }
            // All inputs share this width. Checkboxes keep their default size.
            int control_width = 150;

            //loop through each section and get the name
            foreach (XmlNode xml_section in nodeSection)
            {
                //for the current section node, get the name and print it.
                //Wrapping it in an if statement may seem odd but its
                //handling some malformed xml data to ensure we have the data
                //before using it.
                if (xml_section.Attributes.Count > 0 && xml_section.Attributes["name"] != null)
                {
                    //build and add the new label to the form
                    Label newlbl = new Label();
                    newlbl.Location = new Point( x, y );
                    y += ystep;
                    newlbl.Text = xml_section.Attributes["name"].Value;
                    newlbl.AutoSize = true;
                    newlbl.Font = new System.Drawing.Font(newlbl.Font.Name, newlbl.Font.Size + 2, FontStyle.Bold);
                    this.panel1.Controls.Add(newlbl);
                }

                //each section has child inputs
                foreach (XmlNode child_ctl in xml_section.ChildNodes)
                {
                    //Text box
                    if (child_ctl.Name == "TextBox")
                    {
                        // add format 
                        if (child_ctl.Attributes["name"] != null)
                        {
                            Label lbl = new Label();
                            lbl.Location = new Point(x, y);
                            y += smallystep;
                            lbl.Text = child_ctl.Attributes["name"].Value;
                            lbl.AutoSize = true;
                            this.panel1.Controls.Add(lbl);
                        }

                        //multiline
                        if (child_ctl.Attributes["multiline"] != null && child_ctl.Attributes["multiline"].Value == "true")
                        {
                            var rtb = new RichTextBox();
                            rtb.Location = new Point( x, y );
 
                            // A RichTextBox advances y by its default height instead of ystep.
                            y += rtb.Height;
                            rtb.Width = control_width;
                            this.panel1.Controls.Add(rtb);
                            if (child_ctl.Attributes["sql"] != null)
                            {
                                controls.Add(child_ctl.Attributes["sql"].Value, rtb);
                            }
                        }
                        else // single line control
                        {
                            var tb = new TextBox();
                            tb.Location = new Point( x, y );
                            y += ystep;
                            tb.Width = control_width;
                            this.panel1.Controls.Add(tb);
                            if (child_ctl.Attributes["sql"] != null)
                            {
                                controls.Add(child_ctl.Attributes["sql"].Value, tb);
                            }
                        }
                    }//end TextBox
                    else if( child_ctl.Name == "ComboBox" )
                    {
                        // add format 
                        if (child_ctl.Attributes["name"] != null)
                        {
                            Label lbl = new Label();
                            lbl.Location = new System.Drawing.Point( x, y );
                            y += smallystep;
                            lbl.Text = child_ctl.Attributes["name"].Value;
                            lbl.AutoSize = true;
                            this.panel1.Controls.Add(lbl);
                        }

                        var cb = new ComboBox();
                        cb.Location = new System.Drawing.Point( x, y );
                        y += ystep;
                        //iterate through all the options
                        foreach (XmlNode child_item in child_ctl.ChildNodes)
                        {
                            cb.Items.Add(child_item.InnerText);
                        }
                        cb.Width = control_width;

                        //check if it has a default value specified
                        var defIndex = 0;
                        // The item found is the one whose text is the default attribute's value,
                        // ignoring case. If nothing matches, FindStringExact gives -1 and no item
                        // is selected.
                        if (child_ctl.Attributes["default"] != null)
                        {
                            // -1 if not found
                            defIndex = cb.FindStringExact(child_ctl.Attributes["default"].Value);
                            if (defIndex >= 0)
                            {
                                cb.SelectedIndex = defIndex;
                            }
                        }
                        else
                        {
                            // Without a default attribute the first item is selected. A ComboBox
                            // with no child items makes this throw.
                            cb.SelectedIndex = 0;
                        }
                        this.panel1.Controls.Add(cb);
                        if (child_ctl.Attributes["sql"] != null)
                        {
                            controls.Add(child_ctl.Attributes["sql"].Value, cb);
                        }
                    }//end ComboBox
                    else if( child_ctl.Name == "CheckBox" )
                    {
                        if (child_ctl.Attributes["name"] != null)
                        {
                            // Create Label
                            Label lbl = new Label();
                            lbl.Location = new System.Drawing.Point(x, y);
                            y += smallystep;
                            lbl.Text = child_ctl.Attributes["name"].Value;
                            lbl.AutoSize = true;
                            this.panel1.Controls.Add(lbl);
                        }

                        // Save X and Indent
                        int old_x = x;
                        x += xstep;
                        foreach (XmlNode child_item in child_ctl.ChildNodes)
                        {
                            // Make a checkbox for each child element
                            var checkbox = new CheckBox();
                            checkbox.Text = child_item.InnerText;
                            checkbox.Location = new System.Drawing.Point(x, y);
                            y += ystep;
                            this.panel1.Controls.Add(checkbox);

                            // Add control and SQL connection
                            if (child_item.Attributes["sql"] != null)
                            {
                                // For checkboxes the sql key sits on each child item, not on the
                                // CheckBox element.
                                controls.Add(child_item.Attributes["sql"].Value , checkbox);
                            }
                        }

                        // Restore X
                        x = old_x;
                    }//end CheckBox
                    //button
                    else if (child_ctl.Name == "Button")
                    {
                        if (child_ctl.Attributes["name"] != null)
                        {
                            Label lbl = new Label();
                            lbl.Location = new System.Drawing.Point(x, y);
                            y += smallystep;
                            lbl.Text = child_ctl.Attributes["name"].Value;
                            lbl.AutoSize = true;
                            this.panel1.Controls.Add(lbl);
                        }

                        //create button
                        var b = new Button();
                        b.Location = new System.Drawing.Point(x, y);
                        y += ystep;
                        // Only type "UploadDatasheet" gets text and a click handler. Other types
                        // add a plain button.
                        if (child_ctl.Attributes["type"] != null)
                        {
                            // do something special
                            if (child_ctl.Attributes["type"].Value == "UploadDatasheet")
                            {
                                b.Text = "Upload";
                                b.Click += new System.EventHandler(OnAddDatasheetButtonClick);
                            }
                        }
                        this.panel1.Controls.Add(b);
                    }//end button
                }//end looping child elements
            }//end looping section

            //button takes y automatically
            {
                // Submit is placed at the final y, below the last section.
                var submit = new Button();
                submit.Location = new System.Drawing.Point( x, y );
                submit.Text = "Submit";
                submit.Click += new System.EventHandler(this.OnSubmitButtonClick);
                submit.Margin = new System.Windows.Forms.Padding(submit.Margin.Left, submit.Margin.Top, submit.Margin.Right, submit.Margin.Bottom + 5);
                this.panel1.Controls.Add(submit);
                this.Refresh();
            }
        }//end readXml

        private void OnAddDatasheetButtonClick(object sender, EventArgs e)
        {
            // Ask the user to select a file to upload
            // The target location is the server's datasheet upload script
            Logger.Log.Info("Attempting to upload a datasheet.");
            // The layout must map "ptD" to a single-line TextBox. Otherwise this lookup or cast
            // throws before any check or dialog runs.
            TextBox datasheetTextBox = (TextBox)this.controls["ptD"];

            // Do some preliminary tests
            if (!TELRERIX.Controllers.Form1Controller.HasInternet())
            {
                return;
            }
            Logger.Log.Info("User has internet.");

            // This block only logs connectivity and proxy details. Its outcome never stops the
            // upload.
            try
            {
                // Different approach to ensure that we can connect
                if (!TELRERIX.Controllers.Form1Controller.HasInternet("https://www.partsportal.example"))
                {
                    Logger.Log.Info("Cannot ping www.partsportal.example");
                }
                System.Net.IWebProxy proxyObject = System.Net.WebRequest.GetSystemWebProxy();
                string url = "https://www.partsportal.example";
                Uri proxyURI = proxyObject.GetProxy(new System.Uri(url));
                // GetProxy returns the destination itself when no proxy applies. Matching hosts
                // therefore means a direct connection.
                if (new System.Uri(url).Host != proxyURI.Host)
                {
                    Logger.Log.Warn(string.Format("Proxy Host: {0} Uri: {1}", proxyURI.Host, proxyURI.AbsoluteUri));
                }
                else
                {
                    Logger.Log.Info("No Proxy Found");
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Could not test internet. ");
                Logger.Log.Error(ex.Message);
            }

            // Get a file to upload
            OpenFileDialog fd = new OpenFileDialog();
            if (fd.ShowDialog() == DialogResult.OK)
            {
                // Dialog selected
                System.Net.ServicePointManager.Expect100Continue = false;
                Logger.Log.Info(string.Format("Uploading datasheet {0}", fd.FileName));

                //link to post script
                string uploadedFileLocation = "https://www.partsportal.example/portal/PHP/Datasheets/upload/" + fd.SafeFileName;
                TELRERIX.FormDesktop.httpPostFile(uploadedFileLocation, fd.FileName);
                // The stored link has no scheme and points to the Datasheets folder rather than
                // the upload script.
                datasheetTextBox.Text = "www.partsportal.example/cadlibrarian/Datasheets/" + fd.SafeFileName;
                Logger.Log.Info(string.Format("URL: {0}", datasheetTextBox.Text));
            }
        }//end Add datasheet

        //process submit button event
        void OnSubmitButtonClick(object sender, EventArgs e)
        {
            //get form info
            SubmittedData = new Dictionary<string, string>();

            // Get current date
            var dt = DateTime.Now;
            // H is the 24-hour clock without padding, so five past nine in the morning gives
            // "9:05:00".
            string FormatDateTime = dt.ToString("yyyy-MM-dd H:mm:ss");

            // Add to the dictionary
            if (!this.controls.ContainsKey("ReqDate"))
            {
                var tb = new TextBox();
                tb.Text = FormatDateTime;
                this.controls.Add( "ReqDate", tb );
            }

            // Add to the dictionary
            if (!this.controls.ContainsKey("ContactName"))
            {
                var tb = new TextBox();
                tb.Text = FormDesktop.UsersName;
                this.controls.Add("ContactName", tb);
            }

            // Add to the dictionary
            if (!this.controls.ContainsKey("ContactEmail"))
            {
                var tb = new TextBox();
                tb.Text = FormDesktop.UsersEmail;
                this.controls.Add("ContactEmail", tb);
            }

            // Add to the dictionary
            if (!this.controls.ContainsKey("Company"))
            {
                var tb = new TextBox();
                tb.Text = FormDesktop.CurrentCompany;
                this.controls.Add("Company", tb);
            }

            // Add to the dictionary
            if (!this.controls.ContainsKey("ReqOrigin"))
            {
                var tb = new TextBox();
                tb.Text = "CADL-" + FormDesktop.CurrentCompany;
                this.controls.Add("ReqOrigin", tb);
            }

            //iterate through all controls and set the data object key and value
            foreach (var kvp in this.controls)
            {
                // Text Box
                if (kvp.Value.GetType() == typeof(TextBox))
                {
                    SubmittedData[kvp.Key] = ((TextBox)kvp.Value).Text;
                }
                // Check Box
                else if (kvp.Value.GetType() == typeof(CheckBox))
                {
                    // Checkboxes submit "YES" or "NO". Validation compares against "YES" exactly.
                    SubmittedData[kvp.Key] = ((CheckBox)kvp.Value).Checked ? "YES" : "NO";
                }
                // Combo Box
                else if (kvp.Value.GetType() == typeof(ComboBox))
                {
                    SubmittedData[kvp.Key] = ((ComboBox)kvp.Value).Text;
                }
                // Rich Text Box
                else if (kvp.Value.GetType() == typeof(RichTextBox))
                {
                    SubmittedData[kvp.Key] = ((RichTextBox)kvp.Value).Text;
                }
            }//end for each control

            //handle specific behavior like defaults
            //need to make sure we have the following arguments.
            if (!SubmittedData.ContainsKey("Priority"))
            {
                SubmittedData["Priority"] = "Normal";
            }

            if (!SubmittedData.ContainsKey("Status"))
            {
                SubmittedData["Status"] = "1";
            }

            if (!SubmittedData.ContainsKey("ReqDate"))
            {
                SubmittedData["ReqDate"] = "";
            }

            if (!SubmittedData.ContainsKey("ptFN"))
            {
                SubmittedData["ptFN"] = "";
            }

            if (!SubmittedData.ContainsKey("ptCC"))
            {
                SubmittedData["ptCC"] = "";
            }

            if (!SubmittedData.ContainsKey("ptM"))
            {
                SubmittedData["ptM"] = "";
            }

            if (!SubmittedData.ContainsKey("ptPN"))
            {
                SubmittedData["ptPN"] = "";
            }

            if (!SubmittedData.ContainsKey("ptLD"))
            {
                SubmittedData["ptLD"] = "";
            }

            if (!SubmittedData.ContainsKey("ptD"))
            {
                SubmittedData["ptD"] = "";
            }

            if (!SubmittedData.ContainsKey("LogicRequired"))
            {
                SubmittedData["LogicRequired"] = "0";
            }

            if (!SubmittedData.ContainsKey("FootprintRequired"))
            {
                SubmittedData["FootprintRequired"] = "0";
            }

            if (!SubmittedData.ContainsKey("ReqOrigin"))
            {
                SubmittedData["ReqOrigin"] = "";
            }

            if (!SubmittedData.ContainsKey("ContactName"))
            {
                SubmittedData["ContactName"] = "";
            }

            if (!SubmittedData.ContainsKey("ContactEmail"))
            {
                SubmittedData["ContactEmail"] = "";
            }

            if (!SubmittedData.ContainsKey("LogicName"))
            {
                SubmittedData["LogicName"] = "";
            }

            if (!SubmittedData.ContainsKey("Comments"))
            {
                SubmittedData["Comments"] = "";
            }

            if (!SubmittedData.ContainsKey("Requestor"))
            {
                SubmittedData["Requestor"] = "";
            }

            if (!SubmittedData.ContainsKey("ProjectName"))
            {
                SubmittedData["ProjectName"] = "";
            }

            if (!SubmittedData.ContainsKey("InternalPN"))
            {
                SubmittedData["InternalPN"] = "";
            }

            if (!SubmittedData.ContainsKey("FootprintStatus"))
            {
                SubmittedData["FootprintStatus"] = "0";
            }

            //validate the data
            string valid = ValidatePartRequestData();

            if (valid.Length == 0)
            {
                // PHP page now handles all the insert logic
                // Just close the form out
                DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                // The form stays open after a failed check. SubmittedData is rebuilt from scratch
                // on each click.
                MessageBox.Show( valid, "Submission Incomplete", MessageBoxButtons.OK, MessageBoxIcon.Question );
            }
        }

        private void PartRequestForm_Load( object sender, EventArgs e )
        {
		    // Closing from Load rather than from the constructor lets the form shut down after its
		    // window exists.
		    if( closing ) this.Close();
        }

        // Ensure that either a 'logic component' or a 'footprint request' is sent
        private string ValidatePartRequestData()
        {
            string err = string.Empty;
            const string genericPartRequestFormError = "The data form is incomplete. Please report this error to PartsPortal Support";

            // Check for null fields
            if (!SubmittedData.ContainsKey("LogicRequired"))
            {
                Logger.Log.Error("Parts Request form is missing 'LogicRequired' field");
                return genericPartRequestFormError;
            }
            if (!SubmittedData.ContainsKey("FootprintRequired"))
            {
                Logger.Log.Error("Parts Request form is missing 'FootprintRequired' field");
                return genericPartRequestFormError;
            }

            // Make sure at least of the checkboxes were selected.
            if (SubmittedData["LogicRequired"] != "YES" && SubmittedData["FootprintRequired"] != "YES" )
            {
                err = "Part request must contain at least one logic or footprint component.";
                Logger.Log.Error(err);
                return err;
            }

            // Check that the manufacturer is valid
            if (SubmittedData.ContainsKey("ptM"))
            {
                if (SubmittedData["ptM"].Length == 0)
                {
                    err = "Manufacturer for logic part not specified.";
                    Logger.Log.Error(err);
                    return err;
                }
            }
            else
            {
                Logger.Log.Error("Part request form is missing the Manufacturer field");
                return genericPartRequestFormError;
            }

            // Check that the part number is valid
            if (SubmittedData.ContainsKey("ptPN"))
            {
                if (SubmittedData["ptPN"].Length == 0)
                {
                    err = "Part number for logic part was not specified.";
                    Logger.Log.Error(err);
                    return err;
                }
            }
            else
            {
                Logger.Log.Error("Part request form is missing the 'ptPN' field");
                return genericPartRequestFormError;
            }

            // Status becomes "1" only when a logic part is requested, overwriting the default.
            // FootprintStatus mirrors the footprint checkbox the same way.
            if (SubmittedData["LogicRequired"] == "YES")
            {
                SubmittedData["Status"] = "1";
            }
            else
            {
                SubmittedData["Status"] = "0";
            }

            // If the user opted to include request for footprint as well, then set the legacy parameter
            if (SubmittedData["FootprintRequired"] == "YES")
            {
                SubmittedData["FootprintStatus"] = "1";
            }
            else
            {
                SubmittedData["FootprintStatus"] = "0";
            }

            // All should be good
            return err;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPartRequest));
            panel1 = new System.Windows.Forms.Panel();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.AutoScroll = true;
            panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(482, 733);
            panel1.TabIndex = 0;
            // 
            // FormPartRequest
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(482, 733);
            Controls.Add(panel1);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            Name = "PartRequestForm";
            Text = "Part Request Form";
            Load += new System.EventHandler(PartRequestForm_Load);
            ResumeLayout(false);

        }

        #endregion
    }
}
