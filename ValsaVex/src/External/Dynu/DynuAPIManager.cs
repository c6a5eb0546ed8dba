using ValsaVex.External.Dynu.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace ValsaVex.External.Dynu
{
    /// <summary>
    /// To hold Methods so that can call the Dynu API easily
    /// </summary>
    public class DynuApiManager
    {
        /// <summary>
        /// To hold the API Connectiong information while it connects or checks status
        /// need to initilize once and valid for 1 hour. Need to refresh token else will get errors
        /// </summary>
        public OAuthResponseFormat connectionInfo;

        /// <summary>
        /// For Getting the OAuthentication. It's valid for 1 hour. So need to be placed inside DnyuAPIManager class
        /// </summary>
        readonly string url_OAuth = $"{DynuAPIConfigHandler.DynuBaseUrl}oauth2/token";

        /// <summary>
        /// Need for the Create new DNS
        /// </summary>
        readonly string url_AddDNS = $"{DynuAPIConfigHandler.DynuBaseUrl}dns/add";

        /// <summary>
        /// Need to Remove the Existing DNS, so that can create new
        /// </summary>
        readonly string url_RemoveDNS = $"{DynuAPIConfigHandler.DynuBaseUrl}dns/delete";

        /// <summary>
        /// To get the List of Domains, that are available
        /// </summary>
        readonly string url_GetDNSDomains = $"{DynuAPIConfigHandler.DynuBaseUrl}dns/domains";

        /// <summary>
        /// To validate the DNS naming convention
        /// </summary>
        string subDomainValidator = @"[A-Za-z0-9](?:[A-Za-z0-9\-]{0,61}[A-Za-z0-9])?";

        

        /// <summary>
        /// Constructor
        /// </summary>
        public DynuApiManager()
        {
            // Fetches the token right away. Any failure throws out of the constructor, so an
            // instance always starts with a token. The null checks below only catch a
            // connectionInfo cleared or replaced from outside.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url_OAuth);
            try
            {
                connectionInfo = new OAuthResponseFormat();
                request.Method = "GET";
                request.Accept = "application/json";
                request.Headers.Add("Accept-Language", "en_US");
                // grant_type is sent as a header; this request has no body.
                request.Headers.Add("grant_type", "client_credentials");
                request.ContentType = "application/x-www-form-urlencoded";
                // Basic{Base64Encode("DynuClientId:DynuClientSecret")}"
                var svar_userInfo = $"{DynuAPIConfigHandler.DynuClientId}:{DynuAPIConfigHandler.DynuClientSecret}";
                // Basic credentials are Base64 of "id:secret", e.g. "a:b" gives "YTpi".
                // Encoding.Default is the machine's ANSI code page, so non-ASCII characters depend
                // on the host.
                svar_userInfo = Convert.ToBase64String(Encoding.Default.GetBytes(svar_userInfo));
                request.Headers.Add("Authorization", $"Basic {svar_userInfo}");

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                var localReturnMsg = ReadResponseTextAndClose(response);
                // Replaces the empty instance made above. TokenType and AccessToken are joined
                // into the Authorization header of every later call.
                this.connectionInfo = new JavaScriptSerializer().Deserialize<OAuthResponseFormat>(localReturnMsg);
            }
            catch (Exception ex)
            {
                this.connectionInfo = null;
                // Callers get a plain Exception carrying only the original message text.
                throw new Exception("To be implemented for error - " + ex.Message);
            }
        }

        /// <summary>
        ///  To Create the new subdoamin. 
        /// </summary>
        /// <param name="subDomainName">Name of the subdomain</param>
        /// <param name="IpAddress">IPv4 address string value</param>
        /// <returns>Returns the return message</returns>
        public string CreateSubDomain(string subDomainName, string IpAddress)
        {
            // Errors come back as text rather than exceptions; an empty string means success.
            if (this.connectionInfo == null)
                return "API details not available. Can't continue.";

            string returnMsg = "";
            // A null name throws here, outside the try block.
            if (subDomainName.Trim().Length == 0)
                return "Subdomain name not provided, can't continue.";

            try
            {
                List<DomainInfoFormat> verificationInfo = null;
                // The list already excludes the configured root domain, so only subdomains are
                // checked for duplicates.
                returnMsg = GetDomainList(out verificationInfo);
                if (returnMsg.Length > 0)
                    return returnMsg;

                // Names are compared ignoring case, so "Shop1" counts as a duplicate of "shop1".
                if (verificationInfo != null && verificationInfo.Any() && verificationInfo.Count(x => x.name.ToLower() == subDomainName.ToLower()) > 0)
                    return $"Sub-domain ({subDomainName}) already in use, can't continue.";

                #region Formatting the request
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url_AddDNS);
                request.Method = "POST";
                request.Accept = "application/json";
                request.ContentType = "application/json";
                // Header value is "<TokenType> <AccessToken>", e.g. "Bearer abc".
                request.Headers.Add("Authorization", this.connectionInfo.TokenType + " " + this.connectionInfo.AccessToken);

                var sendObj = new DNSRequestFormat()
                {
                    name = subDomainName,
                    ipv4_address = IpAddress
                };

                // Body is {"name":"...","ipv4_address":"..."}, built from the field names of
                // DNSRequestFormat.
                var xx = new JavaScriptSerializer().Serialize(sendObj);
                byte[] sendBytes = Encoding.UTF8.GetBytes(xx);

                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(sendBytes, 0, sendBytes.Length);
                    requestStream.Close();
                }
                #endregion

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                
                returnMsg = ReadResponseTextAndClose(response);
                // A response without a "type" key counts as success and its body is dropped.
                // Otherwise the whole body is returned as the error text.
                if (!returnMsg.Contains("\"type\""))
                    returnMsg = "";
            }
            catch (Exception ex)
            {
                // HTTP error statuses make GetResponse throw, so they also end up here as message
                // text.
                returnMsg = ex.Message;
            }

            return returnMsg;

        }

        /// <summary>
        /// To Remove the sub-domain. Incase to Replace the existing with new IP address
        /// </summary>
        /// <param name="subDomainName">Name of the sub-domain to delete</param>
        /// <returns></returns>
        public string RemoveSubDomain(string subDomainName)
        {
            string returnMsg = "";

            if (this.connectionInfo == null)
                return "API details not available. Can't continue.";

            if (subDomainName.Trim().Length == 0)
                return "Can't continue, since no sub-domain name provided.";

            try
            {
                List<DomainInfoFormat> verificationInfo = null;
                returnMsg = GetDomainList(out verificationInfo);
                if (returnMsg.Length > 0)
                    return returnMsg;

                // An empty list means there is nothing to remove.
                if (verificationInfo == null || !verificationInfo.Any())
                    return $"No registered subdomain found, can't continue.";

                if (verificationInfo.Count(x => x.name.ToLower() == subDomainName.ToLower()) == 0)
                    return $"Provided SubDomain details, not found, can't continue.";


                // The name goes into the path as given, e.g. "<base>dns/delete/shop1".
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create($"{url_RemoveDNS}/{subDomainName}");
                request.Method = "GET";
                request.Accept = "application/json";
                request.ContentType = "application/json";
                request.Headers.Add("Authorization", this.connectionInfo.TokenType + " " + this.connectionInfo.AccessToken);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                
                string localReturnMsg = ReadResponseTextAndClose(response);
                // Only the exact body "true" counts as success; any other body is returned as the
                // error.
                if (localReturnMsg != "true")
                    returnMsg = localReturnMsg;
            }
            catch (Exception ex)
            {
                returnMsg = ex.Message;
            }

            return returnMsg;
        }

        /// <summary>
        /// To get the Domain details, and identify the subdomains only. DynuDomainName related information will not be returned in the result
        /// </summary>
        /// <param name="domainList">OUT. May return result or null</param>
        /// <returns>returns the error message. Empty, if nothing went wrong</returns>
        public string GetDomainList(out List<DomainInfoFormat> domainList)
        {
            string returnMsg = "";
            // Starts empty so the early return and a request failure leave an empty list.
            // Deserialize can still set null for a "null" body.
            domainList = new List<DomainInfoFormat>();

            if (this.connectionInfo == null)
                return "API details not available. Can't continue.";

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url_GetDNSDomains);
                request.Method = "GET";
                request.Accept = "application/json";
                request.ContentType = "application/json";
                request.Headers.Add("Authorization", this.connectionInfo.TokenType + " " + this.connectionInfo.AccessToken);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                
                string localReturnMsg = ReadResponseTextAndClose(response);
                domainList = new JavaScriptSerializer().Deserialize<List<DomainInfoFormat>>(localReturnMsg);
                if (domainList != null && domainList.Any())
                    domainList = domainList.Where(item => item.name.ToLower() != DynuAPIConfigHandler.DynuDomainName.ToLower()).ToList();
            }
            catch (Exception ex)
            {
                returnMsg = ex.Message;
            }

            return returnMsg;
        }

        /// <summary>
        /// Does not use the OAuth token; it authenticates with the user id and password settings.
        /// Returns the raw response text or an "Exception : " message, never an empty string on
        /// success.
        /// </summary>
        public string UpdateIPAddress(string subDomainName, string ipAddress)
        {
            string returnMsg = "";

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create($@"{DynuAPIConfigHandler.DynuUpdateURL.TrimEnd("?")}?hostname={Uri.EscapeDataString(subDomainName)}&myip={Uri.EscapeDataString(ipAddress)}&username={Uri.EscapeDataString(DynuAPIConfigHandler.DynuUserId)}&password={Uri.EscapeDataString(DynuAPIConfigHandler.DynuPassword)}");
                request.Method = "GET";
                request.Headers.Add("Accept-Language", "en_US");

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // Decoded as ASCII, so non-ASCII bytes in the reply become '?'.
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII))
                {
                    returnMsg = reader.ReadToEnd();
                }
                response.Close();
            }
            catch (Exception ex)
            {
                returnMsg = "Exception : " + ex.Message;
            }

            return returnMsg;
        }

        /// <summary>
        /// Common place to put all the read -Method
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private string ReadResponseTextAndClose(HttpWebResponse response)
        {
            // Reads the whole body and closes the response so the connection is released. Decoded
            // as ASCII, so non-ASCII bytes become '?'.
            string returnMsg = "";
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII))
            {
                returnMsg = reader.ReadToEnd();
            }
            response.Close();

            return returnMsg;
        }

    }
}
