/*
 * Submits a design request, uploading any attachment first, and returns the server's result text.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace TELRERIX.Controllers
{
    class FormRequestDesignController
    {
        private string mContactName;
        private string mContactCompanyName;
        private string mContactEmail;
        private string mContactTelephone;

        public string RestAddDesignRequestQuote(Dictionary<string, string> payload)
        {
            string result = string.Empty;
            string imagefile = payload["Attachment"];
            // The payload must contain an Attachment key; an empty path skips the upload.
            if (imagefile != string.Empty)
            {
                TELRERIX.Data.HttpIO.AddImageFile(imagefile);
            }
            List<Dictionary<string, string>> rows = TELRERIX.Data.HttpIO.AddDesignRequest(JsonConvert.SerializeObject(payload));
            if (rows.Count > 0)
            {
                // Takes the result field of the first returned row; the result stays empty when no
                // rows come back.
                result = rows[0]["result"];
            }
            return result;
        }

    }
}
