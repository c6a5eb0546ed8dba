/*
 * Integration tests drive the e-pay and gift card clients against stub hosts that run as separate
 * dotnet processes, while shared helpers insert the branch, product and sale rows those clients
 * read from the client database. Each test class takes its host through xUnit's IClassFixture, so
 * one host process serves every test of the class and is killed when the fixture is disposed. Each
 * fixture constructor calls Database.EnsureCreated before it reads the host URL from App.config.
 * Each host is told which product or card to answer slowly, so the clients' timeout paths run too.
 * Codes built with Stage.Unique keep rows of separate tests and runs apart.
 */
using System;
using System.Configuration;
using System.Data.Linq;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.External;
using ValsaVex.External.Epay.Entity;
using ValsaVex.External.GiftCard.Entity;
using ValsaVex.Inventory.Data;
using ValsaVex.Sales.Data;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// A stand-in host (stubs/&lt;name&gt;) started on the URL of an app setting of App.config
    /// (Mono's AppSettings can't be changed at run time), killed when the test class ends.
    /// </summary>
    public abstract class StubHost : IDisposable
    {
        /// <summary>
        /// The host process this fixture starts and owns; Dispose ends it.
        /// </summary>
        private readonly Process process;

        /// <summary>
        /// The name selects stubs/&lt;name&gt;/bin/&lt;name&gt;.dll, and the value of the app
        /// setting named by urlSetting becomes the host's first argument. The text in extraArgs is
        /// appended after it as is.
        /// </summary>
        protected StubHost(string name, string urlSetting, string extraArgs)
        {
            // Called first so the databases exist and the client configuration system is back in
            // place before AppSettings is read on the next lines.
            Database.EnsureCreated();
            var dll = Path.Combine(Database.RepoRoot, "stubs", name, "bin", name + ".dll");
            // Stops at once with the build command to run when the stub has not been built.
            if (!File.Exists(dll)) throw new InvalidOperationException(dll + " is missing: run dotnet build stubs/" + name);
            // new Uri throws when the setting is missing or not a valid absolute URL, so a bad
            // App.config shows up here and not as a host error.
            var url = new Uri(ConfigurationManager.AppSettings[urlSetting]);
            // The dll path is quoted so a repository path with spaces stays one argument. The URL
            // and extraArgs are split on spaces by the host's command line.
            process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + url + " " + extraArgs)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Waits for the host's "listening" line: a connection made while HttpListener.Start
            // runs can crash the host on Linux.
            var listening = new ManualResetEventSlim();
            // Only a line containing " listening on " sets the event; every other output line is
            // read and dropped.
            process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains(" listening on ")) listening.Set(); };
            // Asynchronous reading starts after the handler is attached. It keeps draining
            // standard output for the rest of the host's life, so the host does not block on a
            // full pipe.
            process.BeginOutputReadLine();
            // Waits at most 15000 ms (15 seconds) for the listening line before giving up with an
            // exception.
            if (!listening.Wait(15000)) throw new InvalidOperationException("the stand-in host did not start");
        }

        /// <summary>
        /// xUnit calls this once after the last test of the class that uses the fixture. Only a
        /// host still running is killed, and the Process object is released either way.
        /// </summary>
        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.Dispose();
        }
    }

    /// <summary>The e-pay host; a sale of product SLOW-TOPUP is answered after the client's Epay.Timeout.</summary>
    public sealed class EpayHostFixture : StubHost
    {
        /// <summary>
        /// Barcode the e-pay host is told to delay; ProcessActivatesLinesAndCancelsATimedOutTopUp
        /// sells a product with this barcode to reach the timeout path.
        /// </summary>
        public const string SlowProduct = "SLOW-TOPUP";
        /// <summary>
        /// The host gets "--slow-product SLOW-TOPUP --delay-ms 5000", so only sales of that product
        /// wait 5000 ms before the answer.
        /// </summary>
        public EpayHostFixture() : base("EpayHost", "Epay.Url", "--slow-product " + SlowProduct + " --delay-ms 5000") { }
    }

    /// <summary>The gift card service; a Load of card SlowCard is answered after ElteraGiftCardTimeOut.</summary>
    public sealed class GiftCardHostFixture : StubHost
    {
        /// <summary>
        /// Card number the gift card host is told to delay; TimedOutActivationIsUndone loads this
        /// card.
        /// </summary>
        public const string SlowCard = "6000999900001111";
        /// <summary>
        /// Here the delay comes before the card option; each host reads its own options.
        /// </summary>
        public GiftCardHostFixture() : base("GiftCardHost", "ElteraGiftCard.Url", "--delay-ms 5000 --slow-card " + SlowCard) { }
    }

    /// <summary>Rows and objects the integration tests share.</summary>
    internal static class Stage
    {
        /// <summary>
        /// Takes the first length characters of the 32 hex digits of a new Guid, upper-cased; with
        /// the default, "EP" + Unique() is a 10-character code. A length above 32 makes Substring
        /// throw.
        /// </summary>
        public static string Unique(int length = 8)
        {
            return Guid.NewGuid().ToString("N").Substring(0, length).ToUpperInvariant();
        }

        /// <summary>A branch (a SalesRepLists row with Discontinued set) with the given code.</summary>
        public static SalesRepList Branch(string code, Action<SalesRepList> set = null)
        {
            // Each helper opens and disposes its own client context, so the row it returns is no
            // longer tracked by any context.
            using (var ctx = Database.Client())
            {
                // One timestamp is taken so CreateDate and ModifiedDate hold the same value.
                var now = DateTime.Now;
                var row = new SalesRepList
                {
                    PCode = code, Name = "Branch " + code, Discontinued = true, DtFmt = "dd/MM/yyyy",
                    CreateDate = now, ModifiedDate = now, ModifiedDateUTC = DateTimeOffset.UtcNow, TillPrefix = ""
                };
                // The caller's changes are applied before the insert, so they are saved in the
                // same SubmitChanges as the defaults.
                if (set != null) set(row);
                ctx.SalesRepLists.InsertOnSubmit(row);
                ctx.SubmitChanges();
                return row;
            }
        }

        /// <summary>A product (AccTypeLists) in an e-pay / gift-card enabled product group.</summary>
        public static void Product(string barcode, decimal price, string name, bool epay = false, bool giftCard = false)
        {
            using (var ctx = Database.Client())
            {
                // Every product gets its own group named "G" + barcode, so the e-pay and gift card
                // flags set for one product never apply to another.
                var group = "G" + barcode;
                // The group carries the EpayEnabled and GiftCardEnabled flags; the product reaches
                // them through ProdGroupId, which holds the same group name.
                ctx.RefProductGroups.InsertOnSubmit(new RefProductGroup
                {
                    ProdGroup = group, Cat0 = "PREPAID", GST = 10m, EpayEnabled = epay, GiftCardEnabled = giftCard,
                    CreatedDate = DateTime.Now, ModifiedDate = DateTime.Now, ModifiedDateUTC = DateTimeOffset.UtcNow
                });
                ctx.AccTypeLists.InsertOnSubmit(new AccTypeList
                {
                    AccBarcode = barcode, Type = name, Description = name, AccSalePrice = price, Gst = 10m,
                    ProdGroupId = group, Cat0 = "PREPAID", ModifiedDateUTC = DateTimeOffset.UtcNow
                });
                // Group and product are written in one SubmitChanges.
                ctx.SubmitChanges();
            }
        }

        /// <summary>An empty ASP.NET session, as the site passes when no one is signed in.</summary>
        public static HttpSessionState Session()
        {
            // A request with no file or query and a response that discards its output are enough
            // to build a context that can hold a session.
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
            // A new random session id, a 20-minute timeout, marked new, cookie mode, in-process
            // and not read-only; the item collection starts empty.
            var container = new HttpSessionStateContainer(Guid.NewGuid().ToString("N"), new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            // Attaching the container makes context.Session return it.
            SessionStateUtility.AddHttpSessionStateToContext(context, container);
            return context.Session;
        }
    }

    /// <summary>
    /// E-pay top-ups through EpayClient against the e-pay host stand-in.
    /// </summary>
    public class EpayTests : IClassFixture<EpayHostFixture>
    {
        /// <summary>
        /// The fixture is taken only so xUnit starts the e-pay host before these tests; nothing
        /// from it is kept.
        /// </summary>
        public EpayTests(EpayHostFixture host) { }

        private static string EpayBranch()
        {
            var code = "EP" + Stage.Unique();
            // All three e-pay login fields are set, and the terminal id is "T" + the branch code,
            // so each branch has its own terminal.
            Stage.Branch(code, b => { b.EpayUsername = "epay-user"; b.EpayPassword = "epay-pass"; b.EpayTerminalId = "T" + code; });
            return code;
        }

        [Fact]
        public void PurchaseThenRefundAndCancelByClientId()
        {
            var code = EpayBranch();
            var client = new EpayClient();
            client.Load(code);

            // 12.345 goes out as 1234 cents
            var sale = client.Purchase("TOPUP12", 12.345m, "S1" + code, code);
            // A ResultCode of 0 is the host's success answer in these tests; the host transaction
            // id and PIN must both come back.
            Assert.Equal(0, sale.ResultCode);
            Assert.Equal(1234, sale.Amount);
            Assert.False(string.IsNullOrEmpty(sale.HostTransactionId));
            Assert.False(string.IsNullOrEmpty(sale.PinCredentials.Pin));
            // The customer receipt shows the amount in whole cents, 12.34, which matches the 1234
            // sent.
            Assert.Contains("Amount: 12.34 AUD", sale.Receipt.CustomerLines);

            // The refund names the sale by the host's transaction id and uses a new client id,
            // "R1" + code.
            var refund = client.Refund(sale.HostTransactionId, "TOPUP12", 12.34m, "R1" + code, code);
            Assert.Equal(0, refund.ResultCode);
            Assert.Contains("CANCELLATION", refund.Receipt.MerchantLines);
            // A second refund of the same sale, under another client id, must get a non-zero
            // result from the host.
            Assert.NotEqual(0, client.Refund(sale.HostTransactionId, "TOPUP12", 12.34m, "R2" + code, code).ResultCode);

            var second = client.Purchase("TOPUP20", 20m, "S2" + code, code);
            // The cancel names the sale by the client id it was bought under, "S2" + code, not by
            // the host id; the cancelled amount must equal the sale's.
            var cancel = client.Cancel("C2" + code, "S2" + code, code, false);
            Assert.Equal(0, cancel.ResultCode);
            Assert.Equal(second.Amount, cancel.Amount);
        }

        [Fact]
        public void LoadNeedsTheBranchsEpayLogin()
        {
            var code = "EP" + Stage.Unique();
            Stage.Branch(code, b => { b.EpayUsername = "epay-user"; b.EpayPassword = "epay-pass"; });
            var client = new EpayClient();
            // The branch has a user name and password but no terminal id, so Load throws
            // EpayException with that exact message.
            Assert.Equal("missing epay terminal id", Assert.Throws<EpayException>(() => client.Load(code)).Message);
            // TryLoad reports the same problem as false instead of throwing.
            Assert.False(client.TryLoad(code));
            // A client whose Load did not succeed refuses to sell and throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => client.Purchase("TOPUP12", 12m, "S1" + code, code));
            // A code with no branch row gives ArgumentException, not EpayException.
            Assert.Throws<ArgumentException>(() => client.Load("NOBRANCH" + Stage.Unique(4)));
        }

        [Fact]
        public void ProcessActivatesLinesAndCancelsATimedOutTopUp()
        {
            var code = EpayBranch();
            // The branch's numeric Id is needed because SaleDetails.BranchCode holds the id cast
            // to short, not the text code.
            var branch = new ValsaVexManager().GetBranch(code);
            Stage.Product("TOPUP10", 10m, "Top-up 10", epay: true);
            Stage.Product(EpayHostFixture.SlowProduct, 30m, "Slow top-up 30", epay: true);
            // Random invoice numbers from 100000000 to 999999998; invoice + 1, used for the refund
            // below, stays within int.
            int invoice = new Random().Next(100000000, 999999999);
            int okLine, slowLine;
            using (var ctx = Database.Client())
            {
                // One sale header and two lines: the 10.00 top-up the host answers at once, and
                // the 30.00 slow top-up that outlasts the client's timeout.
                ctx.SaleControls.InsertOnSubmit(new SaleControl { Invoice = invoice, SaleDate = DateTime.Today, SaleLocation = code, SalesRep = "rep", CreatedBy = "test", ModifiedDateUTC = DateTimeOffset.UtcNow });
                var ok = new SaleDetails { Invoice = invoice, BranchCode = (short)branch.Id, AccBarcode = "TOPUP10", AccDesc = "Top-up 10", SalePrice = 10m, ModifiedDateUTC = DateTimeOffset.UtcNow, SalesubDetails = new EntitySet<SalesSubDetails>(), MeasuredQty = 1, IsDocketPrinted = false };
                var slow = new SaleDetails { Invoice = invoice, BranchCode = (short)branch.Id, AccBarcode = EpayHostFixture.SlowProduct, AccDesc = "Slow top-up 30", SalePrice = 30m, ModifiedDateUTC = DateTimeOffset.UtcNow, SalesubDetails = new EntitySet<SalesSubDetails>(), MeasuredQty = 1, IsDocketPrinted = false };
                ctx.SaleDetails.InsertOnSubmit(ok);
                ctx.SaleDetails.InsertOnSubmit(slow);
                ctx.SubmitChanges();
                // The line codes are read only after SubmitChanges, once the inserted rows have
                // their keys; later queries and expected transaction ids use them.
                okLine = ok.Code;
                slowLine = slow.Code;
            }
            var client = new EpayClient();
            client.Load(code);

            // Process returns the failures as HTML text, or an empty string when there are none,
            // as the refund steps below show.
            var failures = client.Process(invoice, Stage.Session());

            // Splitting on "<li" with empty pieces removed gives one piece only when the text
            // starts with a single "<li" entry. For example, "<li>x</li>" yields ">x</li>", while
            // any text before the first "<li" would add a piece.
            Assert.Single(failures.Split(new[] { "<li" }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Contains("Slow top-up 30 activation failed", failures);
            using (var ctx = Database.Client())
            {
                var ok = ctx.SaleDetails.Single(d => d.Code == okLine);
                // The line the host answered is marked activated and gets its PIN saved.
                Assert.True(ok.EpayActived);
                Assert.False(string.IsNullOrEmpty(ok.EpayPIN));
                var slow = ctx.SaleDetails.Single(d => d.Code == slowLine);
                Assert.False(slow.EpayActived);
                // The timed-out line still stores the transaction id sent for it, and that id is
                // built from the invoice and the line code with no second part.
                Assert.Equal(EpayClient.GenerateTransactionId(invoice, null, slowLine), slow.EpayTransId);
                Assert.StartsWith("This transaction has not been processed", slow.EpayCustomerReceiptLines);
            }
            // the timed-out sale was cancelled at the host: a second cancel finds it already cancelled
            var again = client.Cancel("X" + invoice, EpayClient.GenerateTransactionId(invoice, null, slowLine), code, false);
            // Cancelling the same id again is refused, which shows Process had already sent a
            // cancel for the timed-out sale.
            Assert.Equal("Transaction already cancelled", again.ResultText);

            var receipts = client.GetReceipts(invoice);
            // Both lines get a receipt, the failed one included; both sides are sorted because the
            // order of receipts is not fixed.
            Assert.Equal(new[] { okLine, slowLine }.OrderBy(x => x), receipts.Select(r => r.SaleDetailsCode).OrderBy(x => x));
            // The activated line's customer receipt carries its PIN on a line starting "PIN: ".
            Assert.Contains(receipts.Single(r => r.SaleDetailsCode == okLine).CustomerLines, l => l.StartsWith("PIN: "));

            // A refund invoice cancels the activated top-up; run again, the host's refusal is reported for the line.
            using (var ctx = Database.Client())
            {
                // Refund invoice: the line has a negative price and RfndCode pointing at the
                // activated line, which makes Process cancel that top-up.
                ctx.SaleControls.InsertOnSubmit(new SaleControl { Invoice = invoice + 1, SaleDate = DateTime.Today, SaleLocation = code, SalesRep = "rep", CreatedBy = "test", ModifiedDateUTC = DateTimeOffset.UtcNow });
                ctx.SaleDetails.InsertOnSubmit(new SaleDetails { Invoice = invoice + 1, BranchCode = (short)branch.Id, AccBarcode = "TOPUP10", AccDesc = "Top-up 10", SalePrice = -10m, RfndCode = okLine, ModifiedDateUTC = DateTimeOffset.UtcNow, SalesubDetails = new EntitySet<SalesSubDetails>(), MeasuredQty = 1, IsDocketPrinted = false });
                ctx.SubmitChanges();
            }
            // The first run cancels the top-up and reports no failure.
            Assert.Equal("", client.Process(invoice + 1, Stage.Session()));
            // Running the same refund invoice again resends the cancel. The host's refusal is
            // reported under the line's description, after "cancellation failed.<br>".
            Assert.Contains("Top-up 10 cancellation failed.<br>Transaction already cancelled", client.Process(invoice + 1, Stage.Session()));
        }
    }

    /// <summary>
    /// Gift card activation, unload, refund and its reversal through GiftCardClient
    /// against the gift card service stand-in.
    /// </summary>
    public class GiftCardTests : IClassFixture<GiftCardHostFixture>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each gift card test gets its own branch.
        /// </summary>
        private readonly string branch;

        public GiftCardTests(GiftCardHostFixture host)
        {
            branch = "GC" + Stage.Unique();
            // Only the dealer code is set; the client finds the branch's dealer code by the branch
            // code passed to Process.
            Stage.Branch(branch, b => b.DealerCode = "D" + branch);
        }

        private static GiftCardClient Client()
        {
            var client = new GiftCardClient();
            // Load returns an empty string when it succeeds, so any error text makes the test stop
            // here.
            Assert.Equal("", client.Load());
            return client;
        }

        private static string Card()
        {
            // "6000" + eight random digits + "0000" gives a 16-digit card number, so separate
            // tests use different cards.
            return "6000" + new Random().Next(10000000, 99999999) + "0000";
        }

        [Fact]
        public void ActivateUnloadRefundAndCancelRefund()
        {
            var barcode = "GIFT50" + Stage.Unique(4);
            Stage.Product(barcode, 50m, "Gift card 50", giftCard: true);
            var client = Client();
            var card = Card();
            var session = Stage.Session();

            // Without a request type Process activates the card. The reply has ResponseCode "0",
            // an empty error description and a balance equal to the 50.00 sale price.
            var load = client.Process(card, barcode, branch, session);
            Assert.Equal("0", load.ResponseCode);
            Assert.Equal("", load.responseErrDescription);
            Assert.Equal("50.00", load.CurrentBalance);

            // Activating the same card twice is refused with the host's message.
            var twice = client.Process(card, barcode, branch, session);
            Assert.Equal("Card already activated. Can't continue", twice.responseErrDescription);

            // A refund followed by its cancel leaves the card at the full 50.00 again.
            Assert.Equal("0", client.Process(card, barcode, branch, session, RequestType.Refund).ResponseCode);
            var cancelRefund = client.Process(card, barcode, branch, session, RequestType.CancelRefund);
            Assert.Equal("0", cancelRefund.ResponseCode);
            Assert.Equal("50.00", cancelRefund.CurrentBalance);

            // CancelLoad unloads the card, leaving 0.00.
            var unload = client.Process(card, barcode, branch, session, RequestType.CancelLoad);
            Assert.Equal("0", unload.ResponseCode);
            Assert.Equal("0.00", unload.CurrentBalance);
        }

        [Fact]
        public void UnloadRefusedWhenTheBalanceIsNotTheSalePrice()
        {
            var barcode = "GIFT20" + Stage.Unique(4);
            var other = "GIFT25" + Stage.Unique(4);
            Stage.Product(barcode, 20m, "Gift card 20", giftCard: true);
            Stage.Product(other, 25m, "Gift card 25", giftCard: true);
            var client = Client();
            var card = Card();
            var session = Stage.Session();
            Assert.Equal("0", client.Process(card, barcode, branch, session).ResponseCode);

            // The card holds 20.00 but the other product's price is 25.00, so the unload is
            // refused.
            var unload = client.Process(card, other, branch, session, RequestType.CancelLoad);
            Assert.Contains("Price mismatch", unload.responseErrDescription);
            // the card was left as it was
            Assert.Equal("0", client.Process(card, barcode, branch, session, RequestType.CancelLoad).ResponseCode);

            // These two refusals come back in responseError, not in responseErrDescription.
            Assert.Equal("Dealer code not found. Can't continue.", client.Process(card, barcode, "NOBRANCH" + Stage.Unique(4), session).responseError);
            Assert.StartsWith("Erorr : Selected Barcode", client.Process(card, "NOPRODUCT" + Stage.Unique(4), branch, session).responseError);

            // A balance check or undo is not sent and comes back as a failed response.
            var balance = client.Process(card, barcode, branch, session, RequestType.CheckBalance);
            // CheckBalance is refused, and the description names the product, the check and the
            // card number.
            Assert.True(balance.hasError());
            Assert.StartsWith("Gift card 20 balance check failed, for Card No:" + card, balance.responseErrDescription);
            Assert.True(client.Process(card, barcode, branch, session, RequestType.Undo).hasError());
        }

        [Fact]
        public void TimedOutActivationIsUndone()
        {
            var barcode = "GIFT30" + Stage.Unique(4);
            Stage.Product(barcode, 30m, "Gift card 30", giftCard: true);
            var client = Client();
            var session = Stage.Session();

            // The host answers this card after the client's timeout, so activation is reported as
            // failed and responseError is set as well.
            var load = client.Process(GiftCardHostFixture.SlowCard, barcode, branch, session);
            Assert.StartsWith("Gift Card activation failed for Card No '" + GiftCardHostFixture.SlowCard + "'", load.responseErrDescription);
            Assert.NotEqual("", load.responseError);

            // the Undo took the load back, so the card holds nothing to unload
            var unload = client.Process(GiftCardHostFixture.SlowCard, barcode, branch, session, RequestType.CancelLoad);
            // After the Undo the unload finds no balance; its message quotes the balance as 0.
            Assert.Contains("is'0", unload.responseErrDescription);
        }
    }
}
