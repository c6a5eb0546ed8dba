using System;
using System.Xml.Linq;

namespace ValsaVex.External.GiftCard.Entity
{
    /// <summary>
    /// The gift card service's answer (ResponseCode "0" means done) plus the client's own error
    /// text. The strings start empty, never null, because callers test their Length.
    /// </summary>
    public class GiftCardResponse
    {
        public GiftCardResponse()
        {
            ResponseCode = string.Empty;
            ResponseMessage = string.Empty;
            CurrentBalance = string.Empty;
            viiTranId = string.Empty;
            responseXML = string.Empty;
            responseError = string.Empty;
            responseErrDescription = string.Empty;
        }

        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        /// <summary>The card's balance as the service writes it, e.g. "50.00".</summary>
        public string CurrentBalance { get; set; }

        public string viiTranId { get; set; }

        /// <summary>The raw answer, kept for the audit log.</summary>
        public string responseXML { get; set; }

        /// <summary>A local failure (no answer, unreadable answer, exception).</summary>
        public string responseError { get; set; }

        /// <summary>The message shown to the user.</summary>
        public string responseErrDescription { get; set; }

        /// <summary>True unless the service answered with ResponseCode "0".</summary>
        public bool hasError()
        {
            return ResponseCode != "0";
        }

        /// <summary>Reads the service's XML answer. An unreadable answer gives responseError.</summary>
        public static GiftCardResponse getResponseObject(string responseXml)
        {
            var response = new GiftCardResponse();
            response.responseXML = responseXml ?? string.Empty;
            try
            {
                var root = XElement.Parse(responseXml);
                response.ResponseCode = Value(root, "ResponseCode");
                response.ResponseMessage = Value(root, "ResponseMessage");
                response.CurrentBalance = Value(root, "CurrentBalance");
                response.viiTranId = Value(root, "viiTranId");
            }
            catch (Exception ex)
            {
                response.responseError = "Invalid response from the gift card service: " + ex.Message;
            }
            return response;
        }

        private static string Value(XElement root, string name)
        {
            var element = root.Element(name);
            return element == null ? string.Empty : element.Value.Trim();
        }
    }
}
