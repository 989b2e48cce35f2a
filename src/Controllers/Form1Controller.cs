/*
 * Connects the main form to the HTTP data layer for three kinds of request: designs, parts and
 * service requests. Each check-out and check-in method first fetches the request's status rows. It
 * compares the first row's status text with numeric codes that RequestStatusCodes looks up by
 * name. When the move is not allowed, it shows and logs a message and returns false; otherwise it
 * writes the new status and librarian back through the matching RestUpdate*Checkout method. Most
 * other methods pass straight through to HttpIO, and the status updates count an empty server
 * reply as success. The dialog helpers hand their inputs to forms through static fields that are
 * set before ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TELRERIX;
using TELRERIX.Forms;
using Newtonsoft.Json;

namespace TELRERIX.Controllers
{
    class Form1Controller
    {
        // ----------------------
        // ADD: support
        public bool AddUser(string userProfile)
        {
            // create account
            var accountInfo = TELRERIX.Data.HttpIO.AddNewUser(userProfile);
            // Returns true when the data layer sends back at least one row for the new account; an
            // empty list gives false.
            if (accountInfo.Count > 0)
            {
                return true;
            }
            return false;
        }

        // ----------------------
        // Check out / in Design Requests
        public bool CheckOutDesignRequest(int key, string librarian)
        {
            // Every rejection path returns this false; only the server update below can turn it
            // true.
            bool result = false;

            // The status comes back as a list of rows; only the first row is read, and after
            // editing it is sent back whole.
            var request = RestGetDesignStatus(key);
            if (request == null)
            {
                MessageBox.Show("Unable to retreive design status.");
                TELRERIX.Diagnostics.Logger.Log.Error("Unable to obtain the status of design. Key: " + key);
                return result;
            }

            // The first RequestStatusCodes constructed loads the code table from the server; later
            // instances reuse that cached table.
            RequestStatusCodes statusCodes = new RequestStatusCodes();

            // Status holds the numeric code as text, so each name is turned into its code and then
            // into a string for the compare. If the server lists CANCELLED as 10, a status of "10"
            // is refused here. A name missing from the table maps to 0 and is compared as "0".
            string status = request[0]["Status"];
            if (status == statusCodes.GetKeyFromValue("Cancelled").ToString())
            {
                string m = "Cannot check out a design that has been cancelled.";
                MessageBox.Show(m);
                TELRERIX.Diagnostics.Logger.Log.Warn(m);
                return result;
            }

            // Only the cancelled and checked-out codes are refused; every other status reaches the
            // update below.
            if (status == statusCodes.GetKeyFromValue("Checked out").ToString())
            {
                string m = "Cannot Check out a design that has already been checked out.";
                MessageBox.Show(m);
                TELRERIX.Diagnostics.Logger.Log.Warn(m);
                return result;
            }

            // Request is new or released, can be checked out
            request[0]["Status"] = statusCodes.GetKeyFromValue("Checked out").ToString();
            // The whole first row, with Status and Librarian replaced, is serialized as the update
            // payload.
            request[0]["Librarian"] = librarian;

            // False when the server replies with any text at all.
            result = RestUpdateDesignCheckout(key, JsonConvert.SerializeObject(request[0]));
            return result;
        }

        /// <summary>
        /// Follows the same steps as check-out, but accepts only a design that is currently checked
        /// out and moves it to the QC - Ready code under the given librarian.
        /// </summary>
        public bool CheckInDesignRequest(int key, string librarian)
        {
            bool result = false;

            var request = RestGetDesignStatus(key);
            if (request == null)
            {
                MessageBox.Show("Unable to retreive design status.");
                TELRERIX.Diagnostics.Logger.Log.Error("Unable to obtain the status of design. Key: " + key);
                return result;
            }

            RequestStatusCodes statusCodes = new RequestStatusCodes();

            string status = request[0]["Status"];
            if (status == statusCodes.GetKeyFromValue("Cancelled").ToString())
            {
                string m = "Cannot check out a design that has been cancelled.";
                MessageBox.Show(m);
                TELRERIX.Diagnostics.Logger.Log.Warn(m);
                return result;
            }

            // Cancelled is tested first so that it gets its own message; any other status that is
            // not the checked-out code is then refused.
            if (status != statusCodes.GetKeyFromValue("Checked out").ToString())
            {
                string m = "Cannot check in a design that has not been checked out.";
                MessageBox.Show(m);
                TELRERIX.Diagnostics.Logger.Log.Warn(m);
                return result;
            }

            // Check-in hands the design to QC by setting the QC - Ready code.
            request[0]["Status"] = statusCodes.GetKeyFromValue("QC - Ready").ToString();
            request[0]["Librarian"] = librarian;

            result = RestUpdateDesignCheckout(key, JsonConvert.SerializeObject(request[0]));
            return result;
        }

        // ----------------------
        // Check out / in Part Requests
        public bool CheckOutPartRequest(int key, string librarian, bool isSchematic, bool isFootprint)
        {

            // Database field names
            string schStatusField = "Status";
            // The part row keeps separate status fields for the logic and footprint components,
            // and each is checked only when its flag is set.
            string fpStatusField = "FootprintStatus";

            // default result is false. If everything works we'll 
            // switch it.
            bool result = false;
            bool commitChanges = false;
            // Working copies of the caller's flags; the designer dialog below can narrow them when
            // both are set.
            bool makeLogic = isSchematic;
            bool makeFootprint = isFootprint;

            // Retrive this requests current status
            var request = RestGetPartStatus(key);
            // A null reply from the data layer stops the check-out before any status is read.
            if (request == null)
            {
                MessageBox.Show("Unable to retreive part status.");
                TELRERIX.Diagnostics.Logger.Log.Error("Unable to obtain the status of part " + key);
                return result;
            }

            // start working on our changes
            RequestStatusCodes statusCodes = new RequestStatusCodes();

            // Both selected components are validated before the dialog appears. A cancelled or
            // checked-out status in either one stops the whole check-out, even if the librarian
            // would later have chosen only the other component.
            if (makeLogic)
            {
                // Validate the status and make sure it is OK 
                // to be checked out
                string status = request[0][schStatusField];
                if (status == statusCodes.GetKeyFromValue("Cancelled").ToString())
                {
                    string m = "Cannot check out a part that has been cancelled.";
                    MessageBox.Show(m);
                    TELRERIX.Diagnostics.Logger.Log.Warn(m);
                    return result;
                }

                if (status == statusCodes.GetKeyFromValue("Checked out").ToString())
                {
                    string m = "Cannot Check out a part that has already been checked out.";
                    MessageBox.Show(m);
                    TELRERIX.Diagnostics.Logger.Log.Warn(m);
                    return result;
                }
            }

            // Same checks as for the logic component, applied to the footprint status field.
            if (makeFootprint)
            {
                // Validate the status and make sure it is OK 
                // to be checked out
                string status = request[0][fpStatusField];
                if (status == statusCodes.GetKeyFromValue("Cancelled").ToString())
                {
                    string m = "Cannot check out a part that has been cancelled.";
                    MessageBox.Show(m);
                    TELRERIX.Diagnostics.Logger.Log.Warn(m);
                    return result;
                }

                if (status == statusCodes.GetKeyFromValue("Checked out").ToString())
                {
                    string m = "Cannot Check out a part that has already been checked out.";
                    MessageBox.Show(m);
                    TELRERIX.Diagnostics.Logger.Log.Warn(m);
                    return result;
                }
            }

            // If this logique component or the footprint component 
            // is marked to be checked out, ask what the librarian 
            // wants to check out.
            TELRERIX.Diagnostics.Logger.Log.Info("Checking out part by a librarian");
            DialogResult dr;
            // The dialog appears only when both components were requested; with just one flag set,
            // that component is used directly.
            if (makeLogic == true)
            {
                if (makeFootprint == true)
                {
                    FormRequestCheckOutDesigner selectDesigner = new FormRequestCheckOutDesigner();
                    selectDesigner.StartPosition = FormStartPosition.CenterParent;
                    dr = selectDesigner.ShowDialog();

                    // if the User clicks cancel, we just return false
                    if (dr != DialogResult.OK)
                    {
                        return result;
                    }
                    // The dialog reports the librarian's choice through static fields on its
                    // class, which are read only after an OK result.
                    makeFootprint = FormRequestCheckOutDesigner.isFootPrint;
                    makeLogic = FormRequestCheckOutDesigner.isLogic;
                }
            }

            // Make the necessary changes all at once
            List<Dictionary<string, string>> changes = new List<Dictionary<string, string>>();
            // A single change set is built so that both components, when both are chosen, go to
            // the server in one update.
            changes.Add(new Dictionary<string, string>());
            // Example: isSchematic true and isFootprint false skips the dialog and lands in the
            // Logic branch, which sends only Component, Status and Librarian. When both flags end
            // up false, from the caller or after the dialog clears both, the final branch returns
            // false and nothing is sent.
            if (makeFootprint == true && makeLogic == true)
            {
                // "All" sets the status and librarian fields of both components together.
                changes[0]["Component"] = "All";
                changes[0][schStatusField] = statusCodes.GetKeyFromValue("Checked out").ToString();
                changes[0]["Librarian"] = librarian;
                changes[0][fpStatusField] = statusCodes.GetKeyFromValue("Checked out").ToString();
                changes[0]["FootprintLibrarian"] = librarian;
            }
            else if (makeFootprint == true)
            {
                // Only the footprint fields change; the logic Status and Librarian are left out of
                // the payload.
                changes[0]["Component"] = "Footprint";
                changes[0][fpStatusField] = statusCodes.GetKeyFromValue("Checked out").ToString();
                changes[0]["FootprintLibrarian"] = librarian;
            }
            else if (makeLogic == true)
            {
                // Status here is the same field that schStatusField names.
                changes[0]["Component"] = "Logic";
                changes[0]["Status"] = statusCodes.GetKeyFromValue("Checked out").ToString();
                changes[0]["Librarian"] = librarian;
            }
            else
            {
                // safety check.
                return result;
            }

            // Only the change set is sent, not the whole row as in the design and service
            // check-outs.
            result = RestUpdatePartCheckout(key, JsonConvert.SerializeObject(changes[0]));
            return result;
        }

        /// <summary>
        /// Unlike the other check-ins, no status is read or validated here; the key, component
        /// number and user go straight to the data layer.
        /// </summary>
        public bool CheckInPartRequest(int key, int component, string user)
        {
            // An empty reply is success; any text is an error.
            string reply = TELRERIX.Data.HttpIO.CheckInPart(key, component, user);
            return reply.Length == 0;
        }

        // ----------------------
        // Check out / in Service Requests
        public bool CheckOutServiceRequest(int key, string librarian)
        {
            // Same rules as the design check-out, applied to a service request row fetched through
            // RestGetServiceStatus.
            bool result = false;

            var request = RestGetServiceStatus(key);
            if (request == null)
            {
                MessageBox.Show("Unable to retreive design status.");
                TELRERIX.Diagnostics.Logger.Log.Error("Unable to obtain the status of design. Key: " + key);
                return result;
            }

            RequestStatusCodes statusCodes = new RequestStatusCodes();

            string status = request[0]["Status"];
            if (status == statusCodes.GetKeyFromValue("Cancelled").ToString())
            {
                string m = "Cannot check out a design that has been cancelled.";
                MessageBox.Show(m);
                TELRERIX.Diagnostics.Logger.Log.Warn(m);
                return result;
            }

            if (status == statusCodes.GetKeyFromValue("Checked out").ToString())
            {
                string m = "Cannot Check out a design that has already been checked out.";
                MessageBox.Show(m);
                TELRERIX.Diagnostics.Logger.Log.Warn(m);
                return result;
            }

            // Request is new or released, so it can be checked out
            request[0]["Status"] = statusCodes.GetKeyFromValue("Checked out").ToString();
            request[0]["Librarian"] = librarian;

            // The full first row, with the new status and librarian, is sent back to the server.
            result = RestUpdateServiceCheckout(key, JsonConvert.SerializeObject(request[0]));
            return result;
        }

        /// <summary>
        /// Same rules as the design check-in: only a checked-out service request is accepted, and
        /// it moves to the QC - Ready code.
        /// </summary>
        public bool CheckInServiceRequest(int key, string librarian)
        {
            bool result = false;

            var request = RestGetServiceStatus(key);
            if (request == null)
            {
                MessageBox.Show("Unable to retreive service request status.");
                TELRERIX.Diagnostics.Logger.Log.Error("Unable to obtain the status of service request. Key: " + key);
                return result;
            }

            RequestStatusCodes statusCodes = new RequestStatusCodes();

            string status = request[0]["Status"];
            if (status == statusCodes.GetKeyFromValue("Cancelled").ToString())
            {
                string m = "Cannot check out a service request that has been cancelled.";
                MessageBox.Show(m);
                TELRERIX.Diagnostics.Logger.Log.Warn(m);
                return result;
            }

            if (status != statusCodes.GetKeyFromValue("Checked out").ToString())
            {
                string m = "Cannot check in a service request that has not been checked out.";
                MessageBox.Show(m);
                TELRERIX.Diagnostics.Logger.Log.Warn(m);
                return result;
            }

            request[0]["Status"] = statusCodes.GetKeyFromValue("QC - Ready").ToString();
            request[0]["Librarian"] = librarian;

            result = RestUpdateServiceCheckout(key, JsonConvert.SerializeObject(request[0]));
            return result;
        }

        // ---------------
        // Get Information
        public List<Dictionary<string, string>> RestGetDesignStatus(int key)
        {
            // Each of these returns the rows for one request as field-name-to-text maps; the
            // check-out methods above read only the first row.
            return TELRERIX.Data.HttpIO.GetDesignRequestStatus(key);
        }

        public List<Dictionary<string, string>> RestGetPartStatus(int key)
        {
            return TELRERIX.Data.HttpIO.GetPartRequestStatus(key);
        }

        public List<Dictionary<string, string>> RestGetServiceStatus(int key)
        {
            return TELRERIX.Data.HttpIO.GetServiceRequestStatus(key);
        }

        // ----------------
        // Update Information
        // Update a request with the new status code
        public bool RestUpdateDesignRequestStatus(int key, int status)
        {
            string reply = TELRERIX.Data.HttpIO.UpdateDesignRequestStatus(key, status);
            // An empty reply is success; any text is an error.
            if (reply.Length > 0)
            {
                return false;
            }
            return true;
        }

        public bool RestUpdateDesignCheckout(int key, string payload)
        {
            // Used by both the design check-out and the design check-in.
            string reply = TELRERIX.Data.HttpIO.UpdateDesignCheckout(key, payload);
            // Any non-empty reply is an error: it is shown and the method returns false.
            if (reply.Length > 0)
            {
                // If the reply is not valid JSON, parsing throws and the exception is logged
                // instead of the message box being shown; false is returned either way.
                try
                {
                    var obj = JsonConvert.DeserializeObject(reply);
                    System.Windows.Forms.MessageBox.Show("Unexpected error while checking out request.\r\nCheck system log for more details.");
                    // The parsed reply is written to the console, not to the log.
                    Console.WriteLine(obj.ToString());
                }
                catch (Exception ex)
                {
                    TELRERIX.Diagnostics.Logger.Log.Error(ex.Message);
                    TELRERIX.Diagnostics.Logger.Log.Error(ex.StackTrace);
                }
                return false;
            }
            return true;
        }

        public bool RestUpdatePartCheckout(int key, string payload)
        {
            // Same reply handling as RestUpdateDesignCheckout, applied to the part change set.
            string reply = TELRERIX.Data.HttpIO.UpdatePartCheckout(key, payload);
            if (reply.Length > 0)
            {
                try
                {
                    var obj = JsonConvert.DeserializeObject(reply);
                    System.Windows.Forms.MessageBox.Show("Unexpected error while checking out request.\r\nCheck system log for more details.");
                    Console.WriteLine(obj.ToString());
                }
                catch (Exception ex)
                {
                    TELRERIX.Diagnostics.Logger.Log.Error(ex.Message);
                    TELRERIX.Diagnostics.Logger.Log.Error(ex.StackTrace);
                }
                return false;
            }
            return true;
        }

        public bool RestUpdateServiceCheckout(int key, string payload)
        {
            // Used for both check-out and check-in of service requests, which is why the message
            // mentions both.
            string reply = TELRERIX.Data.HttpIO.UpdateServiceCheckout(key, payload);
            if (reply.Length > 0)
            {
                try
                {
                    var obj = JsonConvert.DeserializeObject(reply);
                    System.Windows.Forms.MessageBox.Show("Unexpected error while checking in/out request.\r\nCheck system log for more details.");
                    Console.WriteLine(obj.ToString());
                }
                catch (Exception ex)
                {
                    TELRERIX.Diagnostics.Logger.Log.Error(ex.Message);
                    TELRERIX.Diagnostics.Logger.Log.Error(ex.StackTrace);
                }
                return false;
            }
            return true;
        }

        public bool RestUpdatePartRequestStatus(int key, int status)
        {
            // Updates only the schematic status field; the footprint status has its own method
            // below.
            string reply = TELRERIX.Data.HttpIO.UpdatePartRequestSchematicStatus(key, status);
            // Any reply text counts as a failure.
            if (reply.Length > 0) { return false; }
            return true;
        }

        public bool RestUpdatePartRequestFootprintStatus(int key, int status)
        {
            string reply = TELRERIX.Data.HttpIO.UpdatePartRequestFootprintStatus(key, status);
            if (reply.Length > 0) { return false; }
            return true;
        }

        public bool RestUpdateServiceRequestStatus(int key, int status)
        {
            string reply = TELRERIX.Data.HttpIO.UpdateServiceRequestStatus(key, status);
            if (reply.Length > 0) { return false; }
            return true;
        }

        // --------------------
        // Add Information
        public bool RestAddPartRequest(Dictionary<string, string> part)
        {
            // The reply holds the new request's number; none means the request was not added.
            return TELRERIX.Data.HttpIO.AddPartRequest(JsonConvert.SerializeObject(part)).Length > 0;
        }

        /// <summary>
        /// The data layer's reply is discarded, so callers get no sign of success.
        /// </summary>
        public void RestAddUser(String user)
        {
            TELRERIX.Data.HttpIO.AddUser(user);
        }

        public void RestAddRequest(String request)
        {
            TELRERIX.Data.HttpIO.AddRequest(request);
        }
        /// <summary>
        /// Same as RestAddRequest, but returns the server's rows.
        /// </summary>
        public List<Dictionary<string, string>> RestAddRequestWithResult(String request)
        {
            return TELRERIX.Data.HttpIO.AddRequestWithResult(request);
        }

        public string RestAddService(String service)
        {
            // Returns the raw reply string with no interpretation.
            return TELRERIX.Data.HttpIO.AddService(service);
        }

        // ------------------
        // Get Information
        public List<Dictionary<string, string>> RestLoadCompanies()
        {
            return TELRERIX.Data.HttpIO.GetCompanies();
        }


        /*
         * Get the current version of the application
         * from the server.
         */
        public String RestGetCurrentApplicationVersion()
        {
            return TELRERIX.Data.HttpIO.GetCurrentApplicationVersion();
        }

        public int RestGetRequestCount()
        {
            return TELRERIX.Data.HttpIO.GetRequestsCount();
        }

        public List<Dictionary<string, string>> RestGetDesignRequestList()
        {
            return TELRERIX.Data.HttpIO.GetDesignRequestList();
        }

        public List<Dictionary<string, string>> RestGetRequestID(String id)
        {
            return TELRERIX.Data.HttpIO.GetRequest(id);
        }

        public List<Dictionary<string, string>> RestGetRequestService(String id)
        {
            return TELRERIX.Data.HttpIO.RequestService(id);
        }

        public List<Dictionary<string, string>> RestLoadStatusCodes()
        {
            return TELRERIX.Data.HttpIO.GetStatusCodes();
        }

        public Dictionary<string, string> AuthorizeUser(String authBundle)
        {
            return TELRERIX.Data.HttpIO.AuthorizeUser(authBundle);
        }

        // ------------------
        //  Update Information
        public String RestUpdateRequest(String request)
        {
            // The raw reply is returned, and callers decide what it means.
            return TELRERIX.Data.HttpIO.RequestUpdate(request);
        }

        public String RestUpdateDesignRequest(String request)
        {
            return TELRERIX.Data.HttpIO.UpdateDesignRequest(request);
        }

        public void RestUpdateServiceRequest(String request)
        {
            // Any reply from the data layer is discarded.
            TELRERIX.Data.HttpIO.RequestServiceUpdate(request);
        }

        /// <summary>
        /// These are static, unlike the rest of the class, so they can be called without a
        /// controller; the overload takes a URL to test against.
        /// </summary>
        public static bool HasInternet()
        {
            return TELRERIX.Data.HttpIO.HasInternet();
        }

        public static bool HasInternet(String url)
        {
            return TELRERIX.Data.HttpIO.HasInternet(url);
        }

        // ------------------
        // Dialog New Status
        public string UpdateStatusDialog(bool componentPart, bool companyUser, bool schematic, bool footprint)
        {
            // The form reads its inputs from static fields, so those fields must be set before
            // ShowDialog; the instance is only used to show the dialog.
            FormUpdateStatus filter = new FormUpdateStatus();
            filter.StartPosition = FormStartPosition.CenterParent;

            // Passes 1 for a component part and 0 otherwise.
            FormUpdateStatus.Component = componentPart ? 1 : 0;
            FormUpdateStatus.isCompanyUser = companyUser;
            FormUpdateStatus.isLogic = schematic;
            FormUpdateStatus.isFootprint = footprint;

            // Cleared first so that a value left by an earlier dialog is never returned.
            FormUpdateStatus.NewStatus = "";
            var result = filter.ShowDialog();
            if (result != DialogResult.OK)
            {
                // Cancel or close gives an empty string, which callers can treat as "no new
                // status".
                return string.Empty;
            }
            return FormUpdateStatus.NewStatus;
        }


        /*
         * Converts a part object into a tab separated
         * fpx line.
         */
        private string ConvertPartToFpxString(ref Part p)
        {
            // Joins ten fields with tabs in a fixed order, ending with id and no trailing tab; for
            // example, a part with Type "R" and id 42 gives a line starting "R\t" and ending
            // "\t42". p is passed by ref but only read.
            String fpx = "";
            //grab part values
            fpx += p.Type + "\t";
            fpx += p.Data + "\t";
            fpx += p.FPName + "\t";
            fpx += p.PhysicalDescription + "\t";
            fpx += p.CaseCode + "\t";
            fpx += p.Manufacturer + "\t";
            fpx += p.PartNumber + "\t";
            fpx += p.LogicalDescription + "\t";
            fpx += p.Datasheet + "\t";
            fpx += p.id;
            return fpx;
        }
    }
}
