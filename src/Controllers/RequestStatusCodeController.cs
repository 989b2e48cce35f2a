/*
 * Loads the request status code table from the server and provides lookups between numeric codes
 * and their upper-cased names. RequestStatusCodeController turns each server row into a
 * RequestStatusCode. RequestStatusCodes stores the resulting list in a static field the first time
 * one is constructed, so every later instance and lookup shares that one table. On that first load
 * it also overwrites the public STATUS_* fields with the server's codes for the names it
 * recognizes; until then those fields hold their built-in defaults.
 */
using System;
using System.Collections.Generic;


namespace TELRERIX.Controllers {

    /// <summary>
    /// One status entry: its numeric code, its upper-cased name and its display order.
    /// </summary>
    class RequestStatusCode
    {
        private int mCode;
        private string mCodeText;
        private int mSortOrder;

        public RequestStatusCode()
        {

        }

        public RequestStatusCode(int code, string title, int order)
        {
            Code = code;
            CodeText = title;
            SortOrder = order;
        }

        public int Code
        {
            get { return mCode; }
            set { mCode = value; }
        }

        public string CodeText
        {
            get { return mCodeText; }
            set { mCodeText = value; }
        }

        public int SortOrder
        {
            get { return mSortOrder; }
            set { mSortOrder = value; }
        }
    }

    class RequestStatusCodeController
    {
        public RequestStatusCodeController()
        {

        }

        /// <summary>
        /// Each row must carry StatusId, Status and displayOrder; a missing key or a non-numeric
        /// number throws, and no list is returned.
        /// </summary>
        public List<RequestStatusCode> LoadRequestCodes()
        {
            List<RequestStatusCode> codes = new List<RequestStatusCode>();
            List<Dictionary<string, string>> rows = TELRERIX.Data.HttpIO.GetRequestStatusCodeList();
            foreach (Dictionary<string, string> row in rows)
            {
                RequestStatusCode code = new RequestStatusCode();
                code.Code = int.Parse(row["StatusId"]);
                // Names are upper-cased here so that GetKeyFromValue and mapStaticLabels can match
                // them against upper-case text.
                code.CodeText = row["Status"].ToUpper();
                code.SortOrder = int.Parse(row["displayOrder"]);
                codes.Add(code);
            }
            return codes;
        }

        /// <summary>
        /// Both lookups construct RequestStatusCodes, which loads the table only on the first call.
        /// </summary>
        public string GetTextFromKey(int key)
        {
            RequestStatusCodes codes = new RequestStatusCodes();
            return codes.GetValueFromKey(key);
        }

        public int GetKeyFromText(string text)
        {
            RequestStatusCodes codes = new RequestStatusCodes();
            return codes.GetKeyFromValue(text);
        }
    }

    /*
     Static instance of status codes. When first accessed, executes
     a query to retrive a list of all the status codes, what they 
     mean and sort order.
     */
    class RequestStatusCodes
    {
        // TELRERIX Library Status Codes
        public static int STATUS_REQUESTED = 1;
        /// <summary>
        /// These defaults apply until the first RequestStatusCodes instance maps the server's codes
        /// onto them; a name the server does not send keeps its default.
        /// </summary>
        public static int STATUS_HOLD_FOR_INFO = 2;
        public static int STATUS_CHECKED_OUT = 3;
        public static int STATUS_QC_READY = 4;
        public static int STATUS_QC_REVIEWING = 5;
        public static int STATUS_QC_OK = 6;
        public static int STATUS_QC_CHANGES_REQUIRED = 7;
        public static int STATUS_RELEASED = 8;
        public static int STATUS_APPROVED = 9;
        public static int STATUS_CANCELLED = 10;
        public static int STATUS_NOT_REQUIRED = 9999;

        /// <summary>
        /// Shared by all instances; null until the first successful load, and never replaced after
        /// that.
        /// </summary>
        private static List<RequestStatusCode> mCodes;

        public RequestStatusCodes()
        {
            // Only the first construction calls the server. If the load throws, the field stays
            // null and the next construction tries again.
            if (mCodes == null)
            {
                RequestStatusCodeController controller = new RequestStatusCodeController();
                mCodes = controller.LoadRequestCodes();
                mapStaticLabels();
            }
        }

        public List<RequestStatusCode> RequestStatusCodeList
        {
            get { return mCodes; }
        }

        /// <summary>
        /// Only the search text is upper-cased, so "Checked out" becomes "CHECKED OUT" and matches
        /// the stored name. Returns the first match in server order, or 0 when no name matches.
        /// </summary>
        public int GetKeyFromValue(String searchValue)
        {
            foreach (RequestStatusCode code in mCodes)
            {
                if (code.CodeText.Equals(searchValue.ToUpper()))
                {
                    return code.Code;
                }
            }
            return 0;
        }

        /// <summary>
        /// Matches the code exactly and returns the upper-cased name, or an empty string when the
        /// code is unknown.
        /// </summary>
        public String GetValueFromKey(int key)
        {
            foreach (RequestStatusCode code in mCodes)
            {
                if (code.Code == key)
                {
                    return code.CodeText;
                }
            }
            return string.Empty;
        }

        /*
         * Assign static values to status codes for use in the application.
         */
        private void mapStaticLabels()
        {
            // Each name in the table is compared with the fixed list; when a name appears twice,
            // the last row with that name sets the field.
            foreach (RequestStatusCode code in mCodes)
            {
                switch(code.CodeText)
                {
                    case "REQUESTED":
                        STATUS_REQUESTED = code.Code;
                        break;
                    case "HOLD FOR INFO":
                        STATUS_HOLD_FOR_INFO = code.Code;
                        break;
                    case "CHECKED OUT":
                        STATUS_CHECKED_OUT = code.Code;
                        break;
                    case "QC - READY":
                        STATUS_QC_READY = code.Code;
                        break;
                    case "QC - REVIEWING":
                        STATUS_QC_REVIEWING = code.Code;
                        break;
                    case "QC - OK":
                        STATUS_QC_OK = code.Code;
                        break;
                    case "QC - CHANGES REQUIRED":
                        STATUS_QC_CHANGES_REQUIRED = code.Code;
                        break;
                    case "RELEASED":
                        STATUS_RELEASED = code.Code;
                        break;
                    case "APPROVED":
                        STATUS_APPROVED = code.Code;
                        break;
                    case "CANCELLED":
                        STATUS_CANCELLED = code.Code;
                        break;
                    case "NOT REQUIRED":
                        STATUS_NOT_REQUIRED = code.Code;
                        break;
                    // A name outside this list only produces a console line; its code can still be
                    // found through the lookups but gets no static field.
                    default:
                        Console.WriteLine("Unknown status code. Trouble ahead.");
                        break;
                }
            }
        }
    }
}
