/*
 * Calls a REST web service over HttpWebRequest. The public methods build an endpoint address from
 * RestEndPointNames.GetEndPointUri plus path segments, then pass it to one of the private
 * transport helpers for GET, POST or PUT. Every helper except HttpPutReturnList first probes the
 * server with HasInternet. Each helper attaches the same network credentials and the SessionID and
 * Token cookies held in HttpConnection. Failures are logged and turned into a sentinel return
 * (null, an empty list, an error string or a numeric code), so callers must check results instead
 * of catching exceptions. The GET helpers also read SessionID and Token from Set-Cookie headers
 * into HttpConnection while those are still "-1" and "", so later requests send that session back.
 */
using TELRERIX.Diagnostics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace TELRERIX.Data
{
    /// <summary>
    /// A static class with no fields of its own. The only state shared between calls is
    /// HttpConnection.SessionID and HttpConnection.Token, which every request reads and the GET
    /// helpers write.
    /// </summary>
    internal class HttpIO
    {
        #region Updated Methods

        /// <summary>
        /// The key becomes the last path segment, so key 42 gives ".../42". The result is the raw
        /// response body: empty when the server answers with no body, "No Internet" when the probe
        /// fails, or an exception message on any other failure.
        /// </summary>
        public static string UpdateUserAccountDetails(int key, string payload)
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UserUpdateDetails);
            endPoint += "/" + key.ToString();
            return httpPut(endPoint, payload);
        }

        /// <summary>
        /// Same shape as UpdateUserAccountDetails. The payload goes as the JSON body, and the
        /// return value carries the same three meanings.
        /// </summary>
        public static string UpdateUserPassword(int key, string payload)
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UserUpdatePassword);
            endPoint += "/" + key.ToString();
            return httpPut(endPoint, payload);
        }

        /// <summary>
        /// The name is escaped so spaces or slashes stay inside one segment, so "Ann Lee" becomes
        /// "Ann%20Lee". A null name becomes an empty segment and leaves a trailing "/". Returns
        /// null when the request or parsing fails.
        /// </summary>
        public static List<Dictionary<string, string>> GetUserByName(string name)
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UserGetName);
            endPoint += "/" + Uri.EscapeDataString(name ?? string.Empty);
            return httpGet(endPoint);
        }

        /// <summary>
        /// Returns a one-row list whose "result" entry holds the raw reply, or "Success" for an
        /// empty reply. An empty list means the call failed.
        /// </summary>
        public static List<Dictionary<string, string>> AddNewUser(string userProfile)
        {
            return httpPost(RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_AddUser), userProfile);
        }


        /// <summary>
        /// Builds labelled segments, so key 7, component 3 and user "jo" give
        /// ".../key/7/component/3/user/jo". The user is escaped like a name. The PUT carries an
        /// empty body, so ContentLength is 0.
        /// </summary>
        public static string CheckInPart(int key, int component, string user)
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_CheckInPart);
            endPoint += "/key/" + key.ToString() + "/component/" + component.ToString() + "/user/" + Uri.EscapeDataString(user ?? string.Empty);
            return httpPut(endPoint, "");
        }

        /// <summary>
        /// Returns the parsed status rows, or null when the request or parsing fails.
        /// </summary>
        public static List<Dictionary<string, string>> GetDesignRequestStatus(int key)
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_GetDesignRequestStatus) + "/" + key.ToString();
            return httpGet(endPoint);
        }

        public static List<Dictionary<string, string>> GetPartRequestStatus(int key)
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_GetPartRequestStatus) + "/" + key.ToString();
            return httpGet(endPoint);
        }

        public static List<Dictionary<string, string>> GetServiceRequestStatus(int key)
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_GetServiceRequestStatus) + "/" + key.ToString();
            return httpGet(endPoint);
        }

        /// <summary>
        /// Takes no key, so the endpoint address is used as it is.
        /// </summary>
        public static List<Dictionary<string, string>> GetRequestStatusCodeList()
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_GetStatusCodeList);
            return httpGet(endPoint);
        }

        /// <summary>
        /// The key is appended as the final segment. The reply comes back as the raw string from
        /// httpPut.
        /// </summary>
        public static string UpdateDesignCheckout(int key, string payload)
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UpdateDesignRequestCheckout);
            endPoint += "/" + key.ToString();
            return httpPut(endPoint, payload);
        }

        public static string UpdatePartCheckout(int key, string payload)
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UpdatePartCheckout);
            endPoint += "/" + key.ToString();
            return httpPut(endPoint, payload);
        }

        public static string UpdateServiceCheckout(int key, string payload)
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UpdateServiceRequestCheckout);
            endPoint += "/" + key.ToString();
            return httpPut(endPoint, payload);
        }

        /// <summary>
        /// The status travels as its decimal text in the body, so status 4 sends "4". Every nonzero
        /// code from httpPutSingleValue, including -1 for no connection, collapses to one message.
        /// An empty string therefore means success.
        /// </summary>
        public static string UpdateDesignRequestStatus(int key, int status)
        {
            string results = string.Empty;
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UpdateDesignRequestStatus);
            endPoint += "/" + key.ToString();
            int i = httpPutSingleValue(endPoint, status.ToString());
            // Codes 1, 2, 3 and -1 are not told apart here; the log holds the detail.
            if (i != 0)
            {
                results = "Unable to update the status. Check error log for details.";
            }
            return results;
        }

        /// <summary>
        /// Same flow as UpdateDesignRequestStatus against the schematic status endpoint.
        /// </summary>
        public static string UpdatePartRequestSchematicStatus(int key, int status)
        {
            string results = string.Empty;
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UpdatePartRequestStatus);
            endPoint += "/" + key.ToString();
            int i = httpPutSingleValue(endPoint, status.ToString());
            if (i != 0)
            {
                results = "Unable to update the status. Check error log for details.";
            }
            return results;
        }

        /// <summary>
        /// Same flow as UpdateDesignRequestStatus against the footprint status endpoint.
        /// </summary>
        public static string UpdatePartRequestFootprintStatus(int key, int status)
        {
            string results = string.Empty;
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UpdatePartRequestFootprintStatus);
            endPoint += "/" + key.ToString();
            int i = httpPutSingleValue(endPoint, status.ToString());
            if (i != 0)
            {
                results = "Unable to update the status. Check error log for details.";
            }
            return results;
        }

        /// <summary>
        /// Same flow as UpdateDesignRequestStatus against the service request status endpoint.
        /// </summary>
        public static string UpdateServiceRequestStatus(int key, int status)
        {
            string results = string.Empty;
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UpdateServiceRequestStatus);
            endPoint += "/" + key.ToString();
            int i = httpPutSingleValue(endPoint, status.ToString());
            if (i != 0)
            {
                results = "Unable to update the status. Check error log for details.";
            }
            return results;
        }


        /// <summary>
        /// Returns nothing. A missing file or a failed upload reaches only the log.
        /// </summary>
        public static void AddImageFile(string filename)
        {
            httpPostFile(RestEndPointNames.GetEndPointUri(RestEndPointServices.AddFileImage), filename);
        }


        /// <summary>
        /// Returns httpPost's wrapped reply: one "result" row, or an empty list on failure.
        /// </summary>
        public static List<Dictionary<string, string>> AddDesignRequest(string request)
        {
            return httpPost(RestEndPointNames.GetEndPointUri(RestEndPointServices.RequestDesignAdd), request);
        }

        /// <summary>
        /// Unwraps httpPost's single "result" row, so the value is the raw reply text or "Success".
        /// An empty string signals failure, because httpPost returns an empty list then.
        /// </summary>
        public static string AddPartRequest(string part)
        {
            string result = string.Empty;
            List<Dictionary<string, string>> results = httpPost(RestEndPointNames.GetEndPointUri(RestEndPointServices.AddPartRequest), part);
            if ((results != null) && (results.Count > 0))
                result = results[0]["result"];
            return result;
        }

        #endregion
        #region authorize

        public static List<Dictionary<string, string>> GetCompanies()
        {
            Logger.Log.Debug("Get company list.");
            // Returns null on failure, like every httpGet caller.
            return httpGet(RestEndPointNames.GetEndPointUri(RestEndPointServices.Companies));
        }

        #endregion authorize

        #region requests

        public static List<Dictionary<string, string>> GetRequest()
        {
            Logger.Log.Debug("Get all requests.");
            // Fetches every request without a filter.
            return httpGet(RestEndPointNames.GetEndPointUri(RestEndPointServices.Requests));
        }

        public static List<Dictionary<string, string>> GetRequest(string requestID)
        {
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.RequestsID);
            // The ID is appended without escaping, so it must already be a valid path segment.
            endPoint += "/" + requestID;
            Logger.Log.Debug("Get request #" + requestID.ToString());
            return httpGet(endPoint);
        }

        public static List<Dictionary<string, string>> GetDesignRequestList()
        {
            Logger.Log.Debug("Get a list of design requests");
            return httpGet(RestEndPointNames.GetEndPointUri(RestEndPointServices.RequestDesignList));
        }

        public static Dictionary<string, string> GetDesignRequest(int key)
        {
            // Returns the first row, or a new empty dictionary when nothing came back. The result
            // is never null, but callers must still expect missing keys.
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.RequestDesignId) + "/" + key.ToString();
            var results = httpGet(endPoint);
            if ((results != null) && (results.Count > 0))
            {
                return results[0];
            }
            return new Dictionary<string, string>();
        }

        public static List<Dictionary<string, string>> GetStatusCodes()
        {
            Logger.Log.Debug("Get status codes.");
            return httpGet(RestEndPointNames.GetEndPointUri(RestEndPointServices.StatusCodes));
        }

        /// <summary>
        /// The server reports the count as a string under the key "count(1)", which is parsed with
        /// int.Parse. Returns 0 when httpGet yields null.
        /// </summary>
        public static int GetRequestsCount()
        {
            Logger.Log.Debug("Get pending requests count.");
            var result = httpGet(RestEndPointNames.GetEndPointUri(RestEndPointServices.RequestCount));
            if (result != null)
            {
                // A non-numeric value makes int.Parse throw here, outside any handler in this
                // class.
                return int.Parse(result[0]["count(1)"]);
            }
            return 0;
        }


        [Obsolete("This endpoint has been replaced by GetCurrentApplicationVersion().")]
        public static string GetLatestVersionID()
        {
            Logger.Log.Debug("Get Application version.");
            var result = httpGet(RestEndPointNames.GetEndPointUri(RestEndPointServices.LibrarianVersion));
            if (result != null)
            {
                // Reads the "Value" column of the first row. Returns an empty string when httpGet
                // yields null.
                return result[0]["Value"];
            }
            return string.Empty;
        }


        public static string GetCurrentApplicationVersion()
        {
            Logger.Log.Debug("Get current application version.");
            // Same lookup as GetLatestVersionID against the AppVersion endpoint: first row,
            // "Value" key, empty string on null.
            var result = httpGet(RestEndPointNames.GetEndPointUri(RestEndPointServices.AppVersion));
            if (result != null)
            {
                return result[0]["Value"];
            }
            return string.Empty;
        }

        /// <summary>
        ///     Login to web service.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static List<Dictionary<string, string>> Login(string user, string password)
        {
            Logger.Log.Debug("Process login.");
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.Login);
            // The credentials go in the request body, never in the address, where logs keep them
            var credentials = new Dictionary<string, string> { { "Name", user ?? string.Empty }, { "Password", password ?? string.Empty } };
            // Json.NET writes the dictionary as a flat object of the form
            // {"Name":"...","Password":"..."}. Returns null when the server is unreachable or the
            // reply cannot be parsed.
            return httpPostJsonWithReturn(endPoint, JsonConvert.SerializeObject(credentials));
        }

        /// <summary>
        ///     Add a new request.
        /// </summary>
        /// <param name="request"></param>
        public static void AddRequest(string request)
        {
            Logger.Log.Debug("Add a new parts request.");
            // Open a request

            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.RequestsAdd);
            // The PUT's reply string is discarded, so success and failure look the same to the
            // caller.
            httpPutJson(endPoint, request);
        }

        public static string AddService(string service)
        {
            Logger.Log.Debug("Get a new service request.");
            // Open a request
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.ServiceAdd);
            // Passes back httpPutJson's string: the raw reply, "No Internet" or an exception
            // message.
            return httpPutJson(endPoint, service);
        }


        public static List<Dictionary<string, string>> AddRequestWithResult(string request)
        {
            Logger.Log.Debug("Add a new parts request, returning a result.");

            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.RequestsAdd);

            // Uses the same endpoint as AddRequest but posts instead of putting, and returns the
            // parsed rows or null.
            return httpPostJsonWithReturn(endPoint, request);
        }


        public static void AddUser(string user)
        {
            Logger.Log.Debug("Add a new user.");
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.UserAdd);
            // As with AddRequest, the reply string is dropped.
            httpPutJson(endPoint, user);
        }

        public static string RequestUpdate(string request)
        {
            Logger.Log.Debug("Update a parts request.");
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.RequestsUpdate);
            return httpPut(endPoint, request);
        }

        public static void RequestServiceUpdate(string request)
        {
            Logger.Log.Debug("Update a service request.");
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.ServiceRequestUpdate);
            // httpPostJson returns nothing, so any error reaches only the log.
            httpPostJson(endPoint, request);
        }

        public static List<Dictionary<string, string>> RequestService(string id)
        {
            Logger.Log.Debug("Get a service request.Add a new parts request.");
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.ServiceGetRequest);
            // The ID is appended unescaped, as in GetRequest(string).
            return httpGet(endPoint + "/" + id);
        }

        public static Dictionary<string, string> AuthorizeUser(string authBundle)
        {
            Logger.Log.Debug("Attempting to authorize a user.");
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UserAuthentication);
            // HttpPutReturnList gives back only the first row, or null on any failure. It does no
            // connection probe, so an unreachable server shows up as a logged exception and a null
            // result.
            return HttpPutReturnList(endPoint, authBundle);
        }

        public static string UpdateDesignRequest(string request)
        {
            Logger.Log.Debug("Update a design request.");
            string endPoint = RestEndPointNames.GetEndPointUri(RestEndPointServices.RequestDesignUpdate);
            return httpPut(endPoint, request);
        }

        #endregion requests

        /// <summary>
        /// Probed by the parameterless HasInternet before most requests; opening it without an
        /// exception counts as connected.
        /// </summary>
        private const string CheckUrl = "http://www.partsportal.example/partsportal/ping.php";
        /// <summary>
        /// The domain the session cookies are registered under. CookieContainer sends a cookie only
        /// to requests whose host matches it, so endpoints on another host get no SessionID or
        /// Token.
        /// </summary>
        private const string CookieUri = "https://www.partsportal.example";

        /// <summary>
        ///     Check on server response
        /// </summary>
        /// <returns></returns>
        public static bool HasInternet()
        {
            // Costs one extra round trip to the check address before each helper's real request.
            return HasInternet(CheckUrl);
        }

        /// <summary>
        ///     Check usage server response.
        /// </summary>
        /// <returns></returns>
        public static bool HasInternet(string url)
        {
            // The stream is opened and disposed at once without being read. Any exception, such as
            // a name lookup failure, a timeout or an error status from WebClient, counts as
            // offline and yields false.
            Logger.Log.Debug("Checking Internet connection.");
            try
            {
                using (var client = new WebClient())
                {
                    using (client.OpenRead(url))
                    {
                        Logger.Log.Debug("Internet is connected.");
                        return true;
                    }
                }
            }
            catch
            {
                Logger.Log.Fatal("No Internet Connected.");
                return false;
            }
        }

        /// <summary>
        ///     Perform an HTTP 'Get' to a URL that returns a string.
        /// </summary>
        /// <param name="serviceURL"></param>
        /// <returns></returns>
        private static List<Dictionary<string, string>> httpGet(string serviceURL)
        {
            Logger.Log.InfoFormat("httpGet: {0}", serviceURL == null ? null : Regex.Replace(serviceURL, "/pass/[^/]*", "/pass/***"));
            // If we don't have a network connection nothing is going to work
            if (!HasInternet())
            {
                // Null here means the same thing to callers as a failed request.
                return null;
            }

            try
            {
                // A malformed URL throws here and is caught by the outer handlers.
                var request = (HttpWebRequest)WebRequest.Create(serviceURL);
                request.Method = "GET";
                request.ContentType = "application/json";
                request.UseDefaultCredentials = false;
                request.PreAuthenticate = true;
                request.Credentials = new NetworkCredential("<api-user>", "<api-password>");
                // A new container on each request means cookies persist between requests only
                // through the HttpConnection fields.
                request.CookieContainer = new CookieContainer();

                // Both cookies are sent on every request, including the first, when they hold the
                // starting values "-1" and "".
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("SessionID", HttpConnection.SessionID));
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("Token", HttpConnection.Token));

                try
                {
                    var response = (HttpWebResponse)request.GetResponse();
                    // Get(i) on a header collection returns all values of a repeated header joined
                    // by commas. Several Set-Cookie headers may therefore arrive as one string,
                    // and both patterns search all of it.
                    for (var i = 0; i < response.Headers.Count; i++)
                    {
                        // get key
                        string sKey = response.Headers.GetKey(i);
                        // get value
                        string sValue = response.Headers.Get(i);
                        // process your key and values here
                        if (sKey == "Set-Cookie")
                        {
                            // The lazy group stops at the first ';', so "SessionID=abc123; path=/"
                            // captures "abc123". A value with no following ';' is not matched.
                            Match match = Regex.Match(sValue, "SessionID=(.+?);");
                            if (match.Captures.Count > 0)
                            {
                                // The session ID is captured only while it is still "-1", so the
                                // first value received stays in use and later Set-Cookie values
                                // are ignored.
                                if (HttpConnection.SessionID == "-1")
                                {
                                    HttpConnection.SessionID = match.Groups[1].Value;
                                }
                            }
                            match = Regex.Match(sValue, "Token=(.+?);");
                            if (match.Captures.Count > 0)
                            {
                                // The token, likewise, is taken only while it is still empty.
                                if (HttpConnection.Token == "")
                                {
                                    HttpConnection.Token = match.Groups[1].Value;
                                }
                            }
                        }
                    }

                    // Disposing the reader closes the response stream.
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        //Receive the results
                        string results = reader.ReadToEnd();

                        // A body of "null" gives null. A body that is not an array of flat objects
                        // throws, and the inner catch turns that into null.
                        return
                            JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(results);
                    }
                }
                catch (Exception ex)
                {
                    // GetResponse throws WebException for non-success statuses. That is caught
                    // here, so any HTTP error status also ends as null.
                    Logger.Log.Error(ex.Message);
                    return null;
                }
            }
            catch (WebException wex)
            {
                // Reached only by failures during request setup, because the inner handler takes
                // everything from GetResponse onward.
                Logger.Log.Error(wex.Message);
                return null;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.Message);
                return null;
            }
        }

        /// <summary>
        ///     Perform an HTTP 'Post' to a URL that will return a string.
        /// </summary>
        /// <param name="serviceEndpoint"></param>
        /// <param name="payload"></param>
        /// <returns></returns>
        private static List<Dictionary<string, string>> httpPost(string serviceEndpoint, string payload)
        {
            // Unlike httpGet, this never returns null; failure is an empty list.
            Logger.Log.InfoFormat("httpPost: {0}", serviceEndpoint);

            // Stays empty on every failure path and gets exactly one row on success.
            var result = new List<Dictionary<string, string>>();
            if (!HasInternet())
            {
                return result;
            }

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(serviceEndpoint);
                request.Method = "POST"; //we are sending a POST request to the server
                request.ContentType = "application/json";
                request.UseDefaultCredentials = false;
                request.PreAuthenticate = true;
                request.Credentials = new NetworkCredential("<api-user>", "<api-password>");
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("SessionID", HttpConnection.SessionID));
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("Token", HttpConnection.Token));

                //Used on a string.  
                request.AllowWriteStreamBuffering = false;
                // With write buffering off, ContentLength must equal the bytes written exactly. It
                // is counted in UTF-8 to match StreamWriter's default encoding, so "é" is one
                // character but 2 bytes. A null payload throws here and ends as an empty list.
                request.ContentLength = Encoding.UTF8.GetByteCount(payload);
                try
                {
                    using (var writer = new StreamWriter(request.GetRequestStream()))
                    {
                        // Disposing the writer flushes and closes the request stream, which has to
                        // happen before GetResponse.
                        writer.Write(payload);
                    }

                    // Retreive the response and get it set up to read.
                    WebResponse response = request.GetResponse();
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        //Receive the results
                        var results = reader.ReadToEnd();
                        // An empty reply becomes "Success", so callers such as AddPartRequest can
                        // tell it apart from the empty string they use for failure.
                        if (results.Length == 0)
                            results = "Success";

                        var serverResult = new Dictionary<string, string> { { "result", results } };

                        result.Add(serverResult);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    // Covers write failures, error statuses and read failures alike; the list
                    // stays empty.
                    Logger.Log.Error(ex.Message);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// The value goes as the raw body with content type application/text rather than as JSON.
        /// </summary>
        private static int httpPutSingleValue(string serviceEndpoint, string value)
        {
            /*
             *  0 = Success
             * -1 = No Internet connection failure
             *  1 = Unable to prepare the request.
             *  2 = Unable to write to the web service.
             *  3 = Error while updating the underlying record.
             */
            Logger.Log.InfoFormat("httpPutSingleValue: {0}\n{1}", serviceEndpoint, value);

            // The offline case returns -1 without building a request.
            if (!HasInternet())
            {
                return -1;
            }

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(serviceEndpoint);
                request.Method = "PUT";
                request.ContentType = "application/text";
                request.UseDefaultCredentials = false;
                request.PreAuthenticate = true;
                request.Credentials = new NetworkCredential("<api-user>", "<api-password>");
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("SessionID", HttpConnection.SessionID));
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("Token", HttpConnection.Token));

                request.AllowWriteStreamBuffering = false;
                // Counted in UTF-8 for the same reason as in httpPost. A null value throws here
                // and yields code 1.
                request.ContentLength = Encoding.UTF8.GetByteCount(value);
                try
                {
                    using (var writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(value);
                    }

                    // Retreive the response and get it set up to read.
                    WebResponse response = request.GetResponse();
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        //Receive the results
                        var results = reader.ReadToEnd();
                        // The server signals success with an empty body only. Any text at all is
                        // logged as the failure message and returns 3.
                        if (results.Length != 0)
                        {
                            Logger.Log.Error("Error while updating a record. Message is: " + results);
                            return 3;
                        }
                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex.Message);
                    // Code 2 covers more than writing: error statuses from GetResponse and read
                    // failures also land here, since they share this inner block.
                    return 2;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.Message);
                // Code 1 covers setup failures before the request stream is opened.
                return 1;
            }
        }

        /// <summary>
        /// Returns nothing; the outcome is visible only in the log.
        /// </summary>
        public static void httpPostFile(string serviceEndpoint, string filename)
        {
            Logger.Log.InfoFormat("HttpPostFile: {0}\n{1}", serviceEndpoint, filename);

            if (!HasInternet())
            {
                return;
            }

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(serviceEndpoint);
                // The whole file is read into memory. A missing or unreadable file throws here,
                // the outer handler logs it, and nothing is sent.
                byte[] body = File.ReadAllBytes(filename);

                request.Method = "POST"; //we are sending a POST request to the server
                request.ContentType = "application/plain";
                request.UseDefaultCredentials = false;
                request.PreAuthenticate = true;
                request.Credentials = new NetworkCredential("<api-user>", "<api-password>");
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("SessionID", HttpConnection.SessionID));
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("Token", HttpConnection.Token));

                request.AllowWriteStreamBuffering = false;
                // ContentLength is the exact byte count, which unbuffered writes need.
                request.ContentLength = body.Length;
                request.KeepAlive = true;
                try
                {
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }

                    // Retreive the response and get it set up to read.
                    // Closed, or the connection stays taken and later requests to the host wait for it
                    using (WebResponse response = request.GetResponse())
                    {
                        // Logs what the response object's ToString yields, not the response body.
                        Logger.Log.Info("File upload results: " + response.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex.Message);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Returns the raw reply, "No Internet" or an exception message. Callers cannot tell error
        /// text from a reply that happens to contain text.
        /// </summary>
        private static string httpPutJson(string serviceEndpoint, string payload)
        {
            string result = string.Empty;
            Logger.Log.InfoFormat("httpPutJson: {0}", serviceEndpoint);

            // The offline case returns the fixed text "No Internet" instead of an empty string.
            if (!HasInternet())
            {
                return "No Internet";
            }

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(serviceEndpoint);
                request.Method = "PUT";
                request.ContentType = "application/json";
                request.UseDefaultCredentials = false;
                request.PreAuthenticate = true;
                request.Credentials = new NetworkCredential("<api-user>", "<api-password>");
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("SessionID", HttpConnection.SessionID));
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("Token", HttpConnection.Token));

                //Used on a string.  
                request.AllowWriteStreamBuffering = false;
                request.ContentLength = Encoding.UTF8.GetByteCount(payload);
                try
                {
                    using (var writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(payload);
                    }

                    // Retreive the response and get it set up to read.
                    WebResponse response = request.GetResponse();
                    using (Stream stream = response.GetResponseStream())
                    {
                        var encode = Encoding.GetEncoding("utf-8");
                        using (var readstream = new StreamReader(stream, encode))
                        {
                            // Reads in 256-character chunks and appends each one until Read
                            // returns 0. This yields the same text as ReadToEnd would.
                            var read = new char[256];
                            int count = readstream.Read(read, 0, 256);
                            while (count > 0)
                            {
                                var resultString = new string(read, 0, count);
                                result += resultString;
                                count = readstream.Read(read, 0, 256);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex.Message);
                    // Error statuses from GetResponse also arrive here, and their message becomes
                    // the return value.
                    return ex.Message;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.Message);
                // Setup failures, such as a bad URL or a null payload, come back as their
                // exception message.
                return ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Its log lines carry the label "httpPostJsonWithReturn", so search the log under that
        /// name. Unlike that method, this one also logs the full payload.
        /// </summary>
        private static void httpPostJson(string serviceEndpoint, string payload)
        {
            Logger.Log.InfoFormat("httpPostJsonWithReturn: {0}\n{1}", serviceEndpoint, payload);

            if (!HasInternet())
            {
                return;
            }

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(serviceEndpoint);
                request.Method = "POST"; //we are sending a POST request to the server
                request.ContentType = "application/json";
                request.UseDefaultCredentials = false;
                request.PreAuthenticate = true;
                request.Credentials = new NetworkCredential("<api-user>", "<api-password>");
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("SessionID", HttpConnection.SessionID));
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("Token", HttpConnection.Token));

                //Used on a string.  
                request.AllowWriteStreamBuffering = false;
                request.ContentLength = Encoding.UTF8.GetByteCount(payload);

                try
                {
                    using (var writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(payload);
                    }
                    // Retreive the response and get it set up to read.
                    WebResponse response = request.GetResponse();
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        //Receive the results
                        var resultsString = reader.ReadToEnd();
                        // The parsed value is discarded. Parsing only means a malformed reply gets
                        // logged as an error.
                        JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(resultsString);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex.Message);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Logs only the endpoint, not the payload, which keeps Login's credentials out of the Info
        /// log.
        /// </summary>
        private static List<Dictionary<string, string>> httpPostJsonWithReturn(string serviceEndpoint, string payload)
        {
            Logger.Log.InfoFormat("httpPostJsonWithReturn: {0}", serviceEndpoint);

            if (!HasInternet())
            {
                Logger.Log.Debug("No connection to the TELRERIX web API.");
                // Returns null both here and on any later failure, so callers cannot tell a lost
                // connection from a server error.
                return null;
            }

            try
            {
                Logger.Log.Debug("Creating connection to web API.");
                var request = (HttpWebRequest)WebRequest.Create(serviceEndpoint);
                request.Method = "POST"; //we are sending a POST request to the server
                request.ContentType = "application/json";
                request.UseDefaultCredentials = false;
                request.PreAuthenticate = true;
                request.Credentials = new NetworkCredential("<api-user>", "<api-password>");
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("SessionID", HttpConnection.SessionID));
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("Token", HttpConnection.Token));

                request.AllowWriteStreamBuffering = false;
                // The byte count must match the UTF-8 bytes that StreamWriter writes, as in
                // httpPost.
                request.ContentLength = Encoding.UTF8.GetByteCount(payload);

                Logger.Log.Debug("Preparing payload. Size = " + request.ContentLength.ToString());
                try
                {
                    using (var writer = new StreamWriter(request.GetRequestStream()))
                    {
                        Logger.Log.Debug("Sending request.");
                        writer.Write(payload);
                    }

                    // Retreive the response and get it set up to read.
                    Logger.Log.Debug("Retreiving a response.");
                    WebResponse response = request.GetResponse();
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        //Receive the results
                        Logger.Log.Debug("Retreiving remainder of the response.");
                        var resultsString = reader.ReadToEnd();
                        // The full reply is written at Debug level, including whatever a login
                        // reply contains.
                        Logger.Log.Debug("Response: " + resultsString);

                        // A body that is not an array of flat objects throws and ends as null.
                        var results =
                            JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(resultsString);

                        return results;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex.Message);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Behaves like httpPutJson, down to its log label. Replies, "No Internet" and exception
        /// messages all come back in the same string.
        /// </summary>
        private static string httpPut(string serviceEndpoint, string payload)
        {
            string result = string.Empty;
            Logger.Log.InfoFormat("httpPutJson: {0}", serviceEndpoint);

            if (!HasInternet())
            {
                // The same fixed offline text as httpPutJson, so callers compare against "No
                // Internet".
                return "No Internet";
            }

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(serviceEndpoint);
                request.Method = "PUT";
                request.ContentType = "application/json";
                request.UseDefaultCredentials = false;
                request.PreAuthenticate = true;
                request.Credentials = new NetworkCredential("<api-user>", "<api-password>");
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("SessionID", HttpConnection.SessionID));
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("Token", HttpConnection.Token));

                //Used on a string.  
                request.AllowWriteStreamBuffering = false;
                request.ContentLength = Encoding.UTF8.GetByteCount(payload);
                try
                {
                    using (var writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(payload);
                    }

                    // Retreive the response and get it set up to read.
                    WebResponse response = request.GetResponse();
                    using (Stream stream = response.GetResponseStream())
                    {
                        var encode = Encoding.GetEncoding("utf-8");
                        using (var readstream = new StreamReader(stream, encode))
                        {
                            // Chunked reading as in httpPutJson; the result is the whole body.
                            var read = new char[256];
                            int count = readstream.Read(read, 0, 256);
                            while (count > 0)
                            {
                                var resultString = new string(read, 0, count);
                                result += resultString;
                                count = readstream.Read(read, 0, 256);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex.Message);
                    // GetResponse error statuses end up here, returning their message.
                    return ex.Message;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.Message);
                return ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Same flow and cookie capture as httpGet, with the guards merged into single conditions.
        /// The URL is logged without masking.
        /// </summary>
        private static List<Dictionary<string, string>> httpMyGet(string serviceURL)
        {
            Logger.Log.InfoFormat("httpGet: {0}", serviceURL);
            // If we don't have a network connection nothing is going to work
            if (!HasInternet())
            {
                return null;
            }
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(serviceURL);
                request.Method = "GET";
                request.ContentType = "application/json";
                request.UseDefaultCredentials = false;
                request.PreAuthenticate = true;
                request.Credentials = new NetworkCredential("<api-user>", "<api-password>");
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("SessionID", HttpConnection.SessionID));
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("Token", HttpConnection.Token));

                try
                {
                    var response = (HttpWebResponse)request.GetResponse();
                    for (var i = 0; i < response.Headers.Count; i++)
                    {
                        string sKey = response.Headers.GetKey(i);
                        string sValue = response.Headers.Get(i);
                        if (sKey == "Set-Cookie")
                        {
                            Match match = Regex.Match(sValue, "SessionID=(.+?);");
                            // The session ID is taken only while it is still "-1", as in httpGet.
                            if (match.Captures.Count > 0 && HttpConnection.SessionID == "-1")
                            {
                                HttpConnection.SessionID = match.Groups[1].Value;
                            }
                            match = Regex.Match(sValue, "Token=(.+?);");
                            // The token is taken only while it is still empty, as in httpGet.
                            if (match.Captures.Count > 0 && HttpConnection.Token == "")
                            {
                                HttpConnection.Token = match.Groups[1].Value;
                            }
                        }
                    }

                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        //Receive the results
                        string resultsString = reader.ReadToEnd();

                        return
                            JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(resultsString);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex.Message);
                    // Any error status, read failure or parse failure yields null.
                    return null;
                }
            }
            catch (WebException wex)
            {
                Logger.Log.Error(wex.Message);
                return null;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Skips the HasInternet probe that the other helpers do, so an unreachable host fails at
        /// GetRequestStream and is logged.
        /// </summary>
        private static Dictionary<string, string> HttpPutReturnList(string serviceURL, string payload)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(serviceURL);
                request.Method = "PUT";
                request.ContentType = "application/json";
                request.UseDefaultCredentials = false;
                request.PreAuthenticate = true;
                request.Credentials = new NetworkCredential("<api-user>", "<api-password>");
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("SessionID", HttpConnection.SessionID));
                request.CookieContainer.Add(new Uri(CookieUri), new Cookie("Token", HttpConnection.Token));

                //Used on a string.  
                request.AllowWriteStreamBuffering = false;
                // A null payload throws here and yields null.
                request.ContentLength = Encoding.UTF8.GetByteCount(payload);
                try
                {
                    using (var writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(payload);
                    }

                    // Retreive the response and get it set up to read.
                    WebResponse response = request.GetResponse();
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        //Receive the results
                        string resultsString = reader.ReadToEnd();

                        var list = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(resultsString);
                        // Only the first row is returned. An empty array makes list[0] throw, and
                        // a "null" body makes it throw too; both are caught and yield null.
                        return list[0];
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex.Message);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.Message);
            }
            // Every failure path reaches this null.
            return null;
        }
    }
}
