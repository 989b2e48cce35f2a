/*
 * Builds absolute REST URLs for the parts portal service from a protocol, host and base path kept
 * in static fields. The constructor overwrites those statics, so creating any instance changes the
 * result of every later static call and the properties of every other instance. Construct it
 * before any URLs are requested. GetEndPointBaseUri joins the three parts. GetEndPointUri adds a
 * relative path chosen for each RestEndPointServices value, and GetServiceRequestFileName adds a
 * file name under a separate fixed template path.
 */
using System;
using System.Linq;
using TELRERIX.Diagnostics;

namespace TELRERIX.Data
{
    /// <summary>
    /// The RestEndPointNames class centralizes the static REST service endpoints into one easily 
    /// updated code module.
    /// </summary>
    public class RestEndPointNames
    {
        /// <summary>
        /// The parameterless constructor changes nothing, so an instance made this way just exposes
        /// whatever static values are current.
        /// </summary>
        public RestEndPointNames() { }
        /// <summary>
        /// Each argument must be non-null, because Length is read on each one; an empty argument
        /// keeps the current value of its field. Values are written to the shared static fields,
        /// not to this instance.
        /// </summary>
        public RestEndPointNames(string protocol, string host, string serviceUri)
        {
            if (protocol.Length > 0)
            {
                // Only "http" or "https" is accepted, in any letter case, and it is stored
                // lowercased; any other text, such as "ftp", silently leaves the previous protocol
                // in place.
                if (protocol.ToLower() == "http")
                {
                    m_protocol = protocol.ToLower();
                }
                else if (protocol.ToLower() == "https")
                {
                    m_protocol = protocol.ToLower();
                }
            }
            if (host.Length > 0)
            {
                // For example, "API.Example" is stored as "api.example".
                m_host = host.ToLower();
            }
            if (serviceUri.Length > 0)
            {
                // if the url doesn't start with the service URI character, 
                // insert it in the url member
                if (serviceUri.StartsWith("/"))
                {
                    // The path keeps its case, as the default "/partsportal/PHP/" needs; only the
                    // host is lowercased.
                    m_serviceUri = serviceUri;
                }
                else
                {
                    // For example, "services/api" becomes "/services/api" here and
                    // "/services/api/" below, so joining host, base path and endpoint path never
                    // needs extra separators.
                    m_serviceUri = "/" + serviceUri;
                }

                // if the url doesn't end with the service URI character, make sure it 
                // is appended in the url member
                if (!serviceUri.EndsWith("/"))
                {
                    // The test reads the argument, not the field; both end the same way because
                    // only a leading slash was added above.
                    m_serviceUri += "/";
                }
            }
        }

        /// <summary>
        /// The properties return the shared static values, so they show the latest constructor call
        /// made on any instance.
        /// </summary>
        public string Protocol
        {
            get { return m_protocol; }
        }

        public string Host
        {
            get { return m_host; }
        }


        public string ServiceBaseUri
        {
            get { return m_serviceUri; }
        }


        /// <summary>
        /// These defaults stay in effect until a constructor call with non-empty arguments replaces
        /// them. m_serviceRequestTemplatePath has no setter and is never changed by the
        /// constructor.
        /// </summary>
        static string m_protocol = "https";
        static string m_host = "www.partsportal.example";
        static string m_serviceUri = "/partsportal/PHP/";
        static string m_serviceRequestTemplatePath = "/cadlibrarian/";


        public static string GetEndPointBaseUri()
        {
            return m_protocol + "://" + m_host + m_serviceUri; 
        }

        /// <summary>
        /// The GetEndPointService method returns a fully qualified URL for a specified RestEndPointServices object. 
        /// The BaseUri object will define the protocol and host port from the URL. 
        /// </summary>
        public static string GetEndPointUri(RestEndPointServices service)
        {
            // Starts empty, so a service value with no case falls through the default branch and
            // the method returns just the base URI.
            string endPointURI = "";            
            switch (service)
            {
                // version 1 envelope
                case RestEndPointServices.V1_UserAuthentication:
                    endPointURI = "v1/user/auth";
                    break;
                case RestEndPointServices.V1_UserUpdatePassword:
                    endPointURI = "v1/user/update/pwd/key";
                    break;
                case RestEndPointServices.V1_AddUser:
                    endPointURI = "v1/user/add";
                    break;
                case RestEndPointServices.V1_UserUpdateDetails:
                    endPointURI = "v1/user/update/key";
                    break;

                case RestEndPointServices.V1_CheckInPart:
                    endPointURI = "v1/request/part/checkin";
                    break;

                // Requests maps into the v1 path set even though its name has no V1_ prefix.
                case RestEndPointServices.Requests:
                    endPointURI = "v1/request/part/all";
                    break;
                case RestEndPointServices.V1_GetDesignRequestStatus:
                    endPointURI = "v1/request/design/status";
                    break;
                case RestEndPointServices.V1_GetPartRequestStatus:
                    endPointURI = "v1/request/part/status";
                    break;
                case RestEndPointServices.V1_GetServiceRequestStatus:
                    endPointURI = "v1/request/service/status";
                    break;
                case RestEndPointServices.V1_GetStatusCodeList:
                    endPointURI = "v1/request/statuscodes/list";
                    break;
                case RestEndPointServices.V1_UserGetName:
                    endPointURI = "v1/user/get/name";
                    break;
                case RestEndPointServices.V1_UpdateDesignRequestStatus:
                    endPointURI = "v1/request/design/update/status";
                    break;
                case RestEndPointServices.V1_UpdateDesignRequestCheckout:
                    endPointURI = "v1/request/design/checkout";
                    break;
                case RestEndPointServices.V1_UpdatePartCheckout:
                    endPointURI = "v1/request/part/update/checkout";
                    break;
                case RestEndPointServices.V1_UpdatePartRequestStatus:
                    endPointURI = "v1/request/part/update/status";
                    break;
                case RestEndPointServices.V1_UpdatePartRequestFootprintStatus:
                    endPointURI = "v1/request/part/update/fpstatus";
                    break;
                case RestEndPointServices.V1_UpdateServiceRequestStatus:
                    endPointURI = "v1/request/service/update/status";
                    break;
                case RestEndPointServices.V1_UpdateServiceRequestCheckout:
                    endPointURI = "v1/request/service/checkout";
                    break;

                // version NULL envelope
                case RestEndPointServices.AddFileImage:
                    // These paths have no version segment and sit directly under the base path.
                    endPointURI = "Images/upload";
                    break;
                case RestEndPointServices.AddPartRequest:
                    endPointURI = "request/part/add";
                    break;
                case RestEndPointServices.Companies:
                    endPointURI = "companies";
                    break;
                case RestEndPointServices.LibrarianVersion:
                    endPointURI = "cadlibrarian/version";
                    break;
                case RestEndPointServices.AppVersion:
                    endPointURI = "app/telrerix/version";
                    break;
                case RestEndPointServices.LibrarianDownload:
                    endPointURI = "cadlibrarian/version/fileDownload";
                    break;
                case RestEndPointServices.RequestsAdd:
                    endPointURI = "requests/add";
                    break;
                case RestEndPointServices.RequestCount:
                    endPointURI = "requests/count";
                    break;
                case RestEndPointServices.RequestsID:
                    endPointURI = "requests/id";
                    break;
                case RestEndPointServices.RequestOrigins:
                    endPointURI = "requests/reqorigins";
                    break;
	            case RestEndPointServices.RequestDesignAdd:
		            endPointURI = "request/design/add";
		            break;
	            case RestEndPointServices.RequestDesignId:
		            endPointURI = "request/design/id";
		            break;
	            case RestEndPointServices.RequestDesignList:
		            endPointURI = "request/design/list";
		            break;
	            case RestEndPointServices.RequestDesignUpdate:
		            endPointURI = "request/design/update";
		            break;
                case RestEndPointServices.ServiceAdd:
                    endPointURI = "requests/service/add";
                    break;
                case RestEndPointServices.ServiceGetRequest:
                    endPointURI = "requests/service/id";
                    break;
                case RestEndPointServices.ServiceRequestStatus:
                    endPointURI = "requests/service/status";
                    break;
                case RestEndPointServices.ServiceRequestUpdate:
                    endPointURI = "requests/service/update";
                    break;
                case RestEndPointServices.RequestStatus:
                    endPointURI = "requests/status";
                    break;
                case RestEndPointServices.RequestsUpdate:
                    endPointURI = "requests/update";
                    break;
                case RestEndPointServices.StatusCodes:
                    endPointURI = "statuscodes";
                    break;
                // Login and UserName resolve to the same path, "users/username"; only the enum
                // value differs.
                case RestEndPointServices.Login:
                    endPointURI = "users/username";
                    break;
                case RestEndPointServices.UserName:
                    endPointURI = "users/username";
                    break;
                case RestEndPointServices.UserUnapprovedCount:
                    endPointURI = "users/requested/count";
                    break;
                case RestEndPointServices.UserUnapprovedList:
                    endPointURI = "users/requested";
                    break;
                case RestEndPointServices.UserApprovedList:
                    endPointURI = "users";
                    break;
                case RestEndPointServices.UserDelete:
                    endPointURI = "users/delete/id";
                    break;
                case RestEndPointServices.UserPasswordReset:
                    endPointURI = "users/passwordReset/id";
                    break;
                case RestEndPointServices.UserRequestDeny:
                    endPointURI = "users/requested/deny/id";
                    break;
                case RestEndPointServices.UserAdd:
                    endPointURI = "users/add";
                    break;
                default:
                    break;
            }

            // Each check logs an error and removes only one character, so a path starting with
            // "//x" would still keep one leading slash.
            if (endPointURI.StartsWith("/"))
            {
                Logger.Log.Error("REST service endpoint is malformed! (" + endPointURI + "). Try removing the leading slash character.");
                endPointURI = endPointURI.Substring(1);
            }
            if (endPointURI.EndsWith("/"))
            {
                Logger.Log.Error("REST service endpoint is malformed! (" + endPointURI + "). Try removing the trailing character.");
                endPointURI = endPointURI.Substring(0, endPointURI.Length-1);
            }
            // Built by the same join as GetEndPointBaseUri, so a change to one join needs the same
            // change in the other.
            return m_protocol + "://" + m_host + m_serviceUri + endPointURI;
        }

        public static string GetServiceRequestFileName(string filename)
        {
            return m_protocol + "://" + m_host + m_serviceRequestTemplatePath + filename;
        }

    }
}
