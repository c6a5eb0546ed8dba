// Stand-in for the PxPay hosted-payment host, used by this project's tests and local runs because
// the real gateway can't be had here. It answers the XML PxPayClient posts (to any path):
//   <GenerateRequest> PxPayUserId PxPayKey TxnType MerchantReference CurrencyInput AmountInput
//     TxnId? UrlFail UrlSuccess TxnData1..3?       -> <Request valid="1"><URI>http://127.0.0.1:PORT/pay/TOKEN</URI></Request>
//   <ProcessResponse> PxPayUserId PxPayKey Response -> <Response valid="1"> Success TxnType AmountSettlement
//     CurrencyInput CurrencySettlement CardName CardNumber CardHolderName MerchantReference TxnId TxnData1..3
//     ResponseText ... </Response>
// Both are checked against the user id and key given on the command line; a mismatch answers
// valid="0" with a ResponseText. Each GenerateRequest is remembered in memory under a new token.
// A GET of /pay/TOKEN plays the payer: it settles the transaction once and answers 302 to
// UrlSuccess (or UrlFail) with "?result=RESULT&userid=USER" appended, the way the real host
// redirects back; RESULT is what ProcessResponse takes. Optional query: holder=NAME.
// Rule: an amount whose cents are 51 (e.g. 10.51) is declined (ResponseText DECLINED, Success 0);
// any other amount is approved (ResponseText APPROVED, Success 1). A result not yet issued, or an
// unknown one, answers valid="0".
// Usage: PxPayHost <port> <userId> <key>
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

if (args.Length < 3 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: PxPayHost <port> <userId> <key>");
    return 2;
}
string userId = args[1], key = args[2];
string baseUrl = "http://127.0.0.1:" + port + "/";
var byToken = new Dictionary<string, Txn>();
var byResult = new Dictionary<string, Txn>();
var sync = new object();

var listener = new HttpListener();
listener.Prefixes.Add(baseUrl);
listener.Start();
Console.WriteLine("PxPayHost listening on " + baseUrl + " (user " + userId + ")");
while (true)
{
    var context = listener.GetContext();
    _ = Task.Run(() => Handle(context));
}

void Handle(HttpListenerContext context)
{
    var response = context.Response;
    try
    {
        if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath.StartsWith("/pay/"))
        {
            Pay(context.Request.Url.AbsolutePath.Substring(5), context.Request.QueryString["holder"], response);
            return;
        }
        // StreamReader drops the byte order mark the client writes before the XML.
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        XElement answer;
        try { answer = Answer(XDocument.Parse(body).Root); }
        catch (Exception ex) { answer = Invalid("Request", "Malformed request: " + ex.Message); }
        Send(response, 200, "text/xml; charset=utf-8", answer.ToString(SaveOptions.DisableFormatting));
    }
    catch (Exception ex)
    {
        try { Send(response, 500, "text/plain", ex.Message); } catch (Exception) { }
    }
}

XElement Answer(XElement request)
{
    string root = request.Name.LocalName;
    string answerRoot = root == "GenerateRequest" ? "Request" : "Response";
    if (root != "GenerateRequest" && root != "ProcessResponse")
        return Invalid(answerRoot, "Unknown request " + root);
    if (Text(request, "PxPayUserId") != userId || Text(request, "PxPayKey") != key)
        return Invalid(answerRoot, "Invalid Key");

    if (root == "GenerateRequest")
    {
        var txn = new Txn { Request = request, Token = NewId(16) };
        if (!decimal.TryParse(Text(request, "AmountInput").Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out txn.Amount) || txn.Amount < 0)
            return Invalid(answerRoot, "Invalid Amount");
        if (Text(request, "UrlSuccess") == "" || Text(request, "UrlFail") == "")
            return Invalid(answerRoot, "Invalid UrlSuccess/UrlFail");
        lock (sync) byToken[txn.Token] = txn;
        return new XElement("Request", new XAttribute("valid", "1"), new XElement("URI", baseUrl + "pay/" + txn.Token));
    }

    Txn found;
    lock (sync) byResult.TryGetValue(Text(request, "Response"), out found);
    if (found == null) return Invalid("Response", "Invalid Response");
    var sent = found.Request;
    string currency = Text(sent, "CurrencyInput");
    string txnId = Text(sent, "TxnId");
    return new XElement("Response", new XAttribute("valid", "1"),
        new XElement("Success", found.Approved ? "1" : "0"),
        new XElement("TxnType", Text(sent, "TxnType")),
        new XElement("CurrencyInput", currency),
        new XElement("MerchantReference", Text(sent, "MerchantReference")),
        new XElement("TxnData1", Text(sent, "TxnData1")),
        new XElement("TxnData2", Text(sent, "TxnData2")),
        new XElement("TxnData3", Text(sent, "TxnData3")),
        new XElement("AuthCode", found.Approved ? found.AuthCode : ""),
        new XElement("CardName", "Visa"),
        new XElement("CardHolderName", found.Holder),
        new XElement("CardNumber", "411111........11"),
        new XElement("DateExpiry", "1230"),
        new XElement("ClientInfo", "127.0.0.1"),
        new XElement("TxnId", txnId == "" ? found.Token : txnId),
        new XElement("EmailAddress", ""),
        new XElement("DpsTxnRef", found.Token),
        new XElement("BillingId", ""),
        new XElement("DpsBillingId", ""),
        new XElement("AmountSettlement", found.Amount.ToString("0.00", CultureInfo.InvariantCulture)),
        new XElement("CurrencySettlement", currency),
        new XElement("TxnMac", ""),
        new XElement("ResponseText", found.Approved ? "APPROVED" : "DECLINED"));
}

void Pay(string token, string holder, HttpListenerResponse response)
{
    Txn txn;
    lock (sync)
    {
        byToken.TryGetValue(token, out txn);
        if (txn != null && txn.Result == null)
        {
            // The decline rule: cents of 51.
            txn.Approved = decimal.Remainder(decimal.Truncate(txn.Amount * 100), 100) != 51;
            txn.Holder = string.IsNullOrEmpty(holder) ? "TEST CARDHOLDER" : holder.ToUpperInvariant();
            txn.AuthCode = txn.Approved ? NewId(3).ToUpperInvariant() : "";
            txn.Result = NewId(32);
            byResult[txn.Result] = txn;
        }
    }
    if (txn == null)
    {
        Send(response, 404, "text/plain", "Unknown payment request");
        return;
    }
    string back = Text(txn.Request, txn.Approved ? "UrlSuccess" : "UrlFail");
    back += (back.Contains('?') ? "&" : "?") + "result=" + txn.Result + "&userid=" + Uri.EscapeDataString(userId);
    response.Headers["Location"] = back;
    Send(response, 302, "text/html; charset=utf-8",
        "<html><body>Payment " + (txn.Approved ? "approved" : "declined") + ". <a href=\"" + WebUtility.HtmlEncode(back) + "\">Continue</a></body></html>");
}

static string Text(XElement parent, string name) => ((string)parent.Element(name) ?? "").Trim();

static XElement Invalid(string root, string text) =>
    new XElement(root, new XAttribute("valid", "0"), new XElement("ResponseText", text));

static string NewId(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

static void Send(HttpListenerResponse response, int status, string contentType, string text)
{
    var bytes = Encoding.UTF8.GetBytes(text);
    response.StatusCode = status;
    response.ContentType = contentType;
    response.ContentLength64 = bytes.Length;
    response.OutputStream.Write(bytes, 0, bytes.Length);
    response.Close();
}

class Txn
{
    public XElement Request;
    public string Token, Result, Holder, AuthCode;
    public decimal Amount;
    public bool Approved;
}
