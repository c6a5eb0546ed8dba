/*
 * Talks to the PxPay service over HTTP. GetUri posts a GenerateRequest and returns the payment
 * page address from the reply, and GetTransaction posts a result value and reads back the
 * transaction details. Both methods need Uri plus UserId and Key, which are set through a
 * constructor or the write-only Provider property. Both return null when the reply is missing or
 * not marked valid.
 */
using System;
using ValsaVex.Tool;
using ValsaVex.Web;

namespace ValsaVex.PaymentMaintenance.PxPay
{
    public class PxPayClient
    {
        /// <summary>
        /// With only a Uri, UserId and Key must be set before either method is called, for example
        /// through Provider.
        /// </summary>
        public PxPayClient(Uri uri)
        {
            Uri = uri;
        }

        public PxPayClient(Uri uri, string userId, string key)
        {
            Uri = uri;
            UserId = userId;
            Key = key;
        }

        public PxPayClient(string uri, string userId, string key)
            : this(new Uri(uri), userId, key)
        {
        }

        public string Key { get; set; }
        public Uri Uri { get; set; }
        public string UserId { get; set; }

        public PxProvider Provider
        {
            // The credentials are copied once, so later changes to the provider's keys do not
            // reach this client.
            set
            {
                UserId = value.UserId;
                Key = value.Key;
            }

        }


        public Uri GetUri(string currency, decimal amount, string urlSuccess, string urlFail, string notes, TransactionType transactionType = TransactionType.Purchase, string referenceId = "", string data1 = "", string data2 = "", string data3 = "")
        {

            ExtensionMethods.ThrowIfNull<InvalidOperationException>((object) Uri, new object[] {"Uri is not set"});
            ExtensionMethods.ThrowIfNullOrEmpty<InvalidOperationException>(UserId, new object[] {"UserId is not set"});
            ExtensionMethods.ThrowIfNullOrEmpty<InvalidOperationException>(Key, new object[] {"Key is not set"});

            var request = new UriRequest
            {
                UserId = UserId,
                Key = Key,
                Currency = currency,
                Amount = amount,
                UrlSuccess = urlSuccess,
                UrlFail = urlFail,
                Type = transactionType,
                ReferenceId = referenceId,
                Notes = notes,
                Data1 = data1,
                Data2 = data2,
                Data3 = data3
            };

            var webRequest = WebRequestHelper.Create(Uri);
            webRequest.Method = "POST";
            // The content type is set to form encoding, while SendAsXml writes the request object
            // with OmitXmlDeclaration set.
            webRequest.ContentType = "application/x-www-form-urlencoded";
            webRequest.SendAsXml(request, new XmlSerializerHelper{OmitXmlDeclaration = true});

            var response = webRequest.GetResponse<UriResponse>(null);
            // A reply with valid set to false yields null rather than an exception; new Uri throws
            // if the returned text is not an absolute URI.
            if (response != null && response.IsValid)
            {
                return new Uri(response.Uri);
            }

            return null;
        }

        public TrxDetailResponse GetTransaction(string result)
        {
            // Only result is checked here, so Uri, UserId and Key must already be set.
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(result, new object[] {"result is null or empty"});

            var request = new TrxDetailRequest
                              {
                                  UserId = UserId,
                                  Key = Key,
                                  Result = result
                              };

            var webRequest = WebRequestHelper.Create(Uri);
            webRequest.Method = "POST";
            webRequest.ContentType = "application/x-www-form-urlencoded";
            webRequest.SendAsXml(request, new XmlSerializerHelper { OmitXmlDeclaration = true });

            var response = webRequest.GetResponse<TrxDetailResponse>(null);
            // A valid reply can still describe a declined payment; callers read IsSuccessful for
            // the outcome.
            if (response != null && response.IsValid)
            {
                return response;
            }

            return null;
        }
    }
}
