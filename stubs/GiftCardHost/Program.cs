// Stand-in for the gift card service, which can't be had here. Listens on the URL given (the
// library's "ElteraGiftCard.Url" app setting) and answers the XML the library's GiftCardClient
// posts: <GiftCardRequest> RequestType (Load, CancelLoad, CheckBalance, Undo, Refund,
// CancelRefund) viiUserName viiPassword viiTranId oldTransactionId StoreId AIIC CATI CAIC
// CardNumber PIN Amount ExternalReference, with <GiftCardResponse> ResponseCode ("0" = done)
// ResponseMessage CurrentBalance viiTranId. Card balances and transactions are kept in memory
// for the life of the process.
// Usage: GiftCardHost <url, e.g. http://127.0.0.1:8092/giftcard/> [--delay-ms N [--slow-card NUMBER]]
//   --delay-ms: a Load is applied, then answered only after N ms (lets a caller's timeout and
//   its Undo be exercised); with --slow-card, only a Load of that card is delayed.
using System.Globalization;
using System.Net;
using System.Text;
using System.Xml.Linq;

string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8092/giftcard/";
if (!url.EndsWith("/")) url += "/";
int i0 = Array.IndexOf(args, "--delay-ms");
int loadDelayMs = i0 >= 0 && i0 + 1 < args.Length ? int.Parse(args[i0 + 1]) : 0;
int i1 = Array.IndexOf(args, "--slow-card");
string slowCard = i1 >= 0 && i1 + 1 < args.Length ? args[i1 + 1] : null;

var cards = new Dictionary<string, Card>();
var transactions = new Dictionary<string, Tran>();
var sync = new object();

var listener = new HttpListener();
listener.Prefixes.Add(url);
listener.Start();
Console.WriteLine("GiftCardHost listening on " + url);

while (true)
{
    var context = listener.GetContext();
    _ = Task.Run(() => Handle(context));
}

void Handle(HttpListenerContext context)
{
    XElement answer;
    int delay = 0;
    try
    {
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        answer = Answer(XElement.Parse(body), out delay);
    }
    catch (Exception ex)
    {
        answer = Reply("90", "Malformed request: " + ex.Message, null, "");
    }
    if (delay > 0) Thread.Sleep(delay);
    try
    {
        var bytes = Encoding.UTF8.GetBytes(answer.ToString(SaveOptions.DisableFormatting));
        context.Response.ContentType = "text/xml; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
    catch (Exception)
    {
        // the caller gave up waiting
    }
}

XElement Answer(XElement request, out int delay)
{
    delay = 0;
    string F(string name) => ((string)request.Element(name) ?? "").Trim();
    string type = F("RequestType"), tranId = F("viiTranId"), cardNo = F("CardNumber");

    if (F("viiUserName").Length == 0 || F("viiPassword").Length == 0) return Reply("11", "Invalid user name or password", null, tranId);
    if (F("AIIC").Length == 0 || F("CATI").Length == 0 || F("StoreId").Length == 0) return Reply("12", "Unknown store or terminal", null, tranId);
    if (tranId.Length == 0) return Reply("13", "Missing transaction id", null, tranId);
    if (cardNo.Length == 0) return Reply("14", "Missing card number", null, tranId);

    decimal amount = 0;
    bool hasAmount = F("Amount").Length > 0;
    if (hasAmount && !decimal.TryParse(F("Amount"), NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
        return Reply("15", "Invalid amount " + F("Amount"), null, tranId);

    lock (sync)
    {
        if (transactions.ContainsKey(tranId)) return Reply("16", "Duplicate transaction id " + tranId, null, tranId);
        cards.TryGetValue(cardNo, out var card);

        switch (type)
        {
            case "Load":
                if (!hasAmount || amount <= 0) return Reply("15", "Invalid amount", null, tranId);
                if (card != null && card.Loaded > 0)
                    return Reply("21", "Refund Cant Exceed Original Load Amount of " + Money(card.Loaded), card, tranId);
                card ??= cards[cardNo] = new Card();
                card.Loaded = amount;
                card.Balance = amount;
                transactions[tranId] = new Tran { Type = type, Card = cardNo, Amount = amount };
                delay = slowCard == null || slowCard == cardNo ? loadDelayMs : 0;
                return Reply("0", "Card activated", card, tranId);

            case "CheckBalance":
                if (card == null) return Reply("22", "Card not found", null, tranId);
                // a balance enquiry changes nothing, so its id may be used again by the change that follows
                return Reply("0", "Balance", card, tranId);

            case "CancelLoad":
                if (card == null || card.Loaded == 0) return Reply("22", "Card not found or not active", null, tranId);
                if (card.Balance != card.Loaded) return Reply("23", "Card has been used; the load can't be cancelled", card, tranId);
                if (hasAmount && amount != card.Loaded) return Reply("24", "Amount does not match the load of " + Money(card.Loaded), card, tranId);
                transactions[tranId] = new Tran { Type = type, Card = cardNo, Amount = card.Loaded };
                card.Loaded = 0;
                card.Balance = 0;
                return Reply("0", "Load cancelled", card, tranId);

            case "Refund":
                if (card == null || card.Loaded == 0) return Reply("22", "Card not found or not active", null, tranId);
                if (!hasAmount || amount <= 0) return Reply("15", "Invalid amount", card, tranId);
                if (amount > card.Balance) return Reply("25", "Refund exceeds the card balance of " + Money(card.Balance), card, tranId);
                card.Balance -= amount;
                transactions[tranId] = new Tran { Type = type, Card = cardNo, Amount = amount };
                return Reply("0", "Refunded", card, tranId);

            case "CancelRefund":
                if (card == null || card.Loaded == 0) return Reply("22", "Card not found or not active", null, tranId);
                if (!hasAmount || amount <= 0) return Reply("15", "Invalid amount", card, tranId);
                if (card.Balance + amount > card.Loaded) return Reply("26", "Refund Cant Exceed Original Load Amount of " + Money(card.Loaded), card, tranId);
                card.Balance += amount;
                transactions[tranId] = new Tran { Type = type, Card = cardNo, Amount = amount };
                return Reply("0", "Refund cancelled", card, tranId);

            case "Undo":
                string old = F("oldTransactionId");
                if (!transactions.TryGetValue(old, out var undone) || undone.Card != cardNo)
                    return Reply("27", "Transaction to undo not found", card, tranId);
                if (undone.Undone) return Reply("28", "Transaction already undone", card, tranId);
                var target = cards[cardNo];
                if (undone.Type == "Load") { target.Loaded = 0; target.Balance = 0; }
                else if (undone.Type == "CancelLoad") { target.Loaded = undone.Amount; target.Balance = undone.Amount; }
                else if (undone.Type == "Refund") target.Balance += undone.Amount;
                else if (undone.Type == "CancelRefund") target.Balance -= undone.Amount;
                undone.Undone = true;
                transactions[tranId] = new Tran { Type = type, Card = cardNo };
                return Reply("0", "Transaction undone", target, tranId);

            default:
                return Reply("91", "Request type not supported: " + type, card, tranId);
        }
    }
}

static string Money(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

static XElement Reply(string code, string message, Card card, string tranId)
{
    return new XElement("GiftCardResponse",
        new XElement("ResponseCode", code),
        new XElement("ResponseMessage", message),
        new XElement("CurrentBalance", card == null ? "" : Money(card.Balance)),
        new XElement("viiTranId", tranId));
}

class Card
{
    public decimal Loaded, Balance;
}

class Tran
{
    public string Type, Card;
    public decimal Amount;
    public bool Undone;
}
