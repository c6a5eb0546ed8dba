using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ValsaVex.PaymentMaintenance;
using ValsaVex.PaymentMaintenance.Data;
using ValsaVex.PaymentMaintenance.PxPay;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// The PxPay stand-in (stubs/PxPayHost) started for this class on a free port, with the
    /// credentials of the provider row below.
    /// </summary>
    public sealed class PxPayHostFixture : IDisposable
    {
        public const string UserId = "ValsaVexTest";
        public const string Key = "0123456789abcdef";
        private readonly Process process;

        public PxPayHostFixture()
        {
            // The host is a prebuilt assembly; if it is missing, the fixture fails at once with
            // the build command in the message.
            var dll = Path.Combine(Database.RepoRoot, "stubs", "PxPayHost", "bin", "PxPayHost.dll");
            if (!File.Exists(dll)) throw new InvalidOperationException(dll + " is missing: run dotnet build stubs/PxPayHost");
            // Listening on port 0 makes the system pick a free port; the listener is stopped again
            // so the host can bind that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port + " " + UserId + " " + Key)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Waits for the host's "listening" line: a connection made while HttpListener.Start
            // runs can crash the host on Linux.
            var listening = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains(" listening on ")) listening.Set(); };
            // Asynchronous reading has to be started for OutputDataReceived to fire at all.
            process.BeginOutputReadLine();
            // The wait allows up to 15 seconds for the line; past that the fixture throws and
            // every test of the class fails.
            if (!listening.Wait(15000)) throw new InvalidOperationException("the stand-in host did not start");
            Url = "http://127.0.0.1:" + port + "/pxaccess/pxpay.aspx";
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            // The host is killed only while it still runs, since Kill on a process that has exited
            // throws.
            if (!process.HasExited) process.Kill();
            process.Dispose();
        }
    }

    /// <summary>
    /// Hosted online payment through PxPayClient against the stand-in.
    /// The stand-in declines an amount whose cents are 51.
    /// </summary>
    public class PxPayTests : IClassFixture<PxPayHostFixture>
    {
        private const string Success = "http://127.0.0.1/shop/paid";
        private const string Fail = "http://127.0.0.1/shop/failed";
        private readonly PxPayHostFixture host;

        public PxPayTests(PxPayHostFixture host) { this.host = host; }

        private PxPayClient Client(string key = PxPayHostFixture.Key)
        {
            // Key1 holds the user id and Key2 the key; the row is turned into a provider by
            // PaymentProviderFactory under its name and cast to PxProvider.
            var row = new PaymentProviders { Name = "PxPay", Key1 = PxPayHostFixture.UserId, Key2 = key, Currency = "NZD" };
            return new PxPayClient(new Uri(host.Url)) { Provider = (PxProvider)PaymentProviderFactory.Create(row.Name, row) };
        }

        // Plays the payer on the hosted page; returns where the host sends the browser back to.
        private static string Pay(Uri page)
        {
            var request = (HttpWebRequest)WebRequest.Create(page);
            // The redirect is read, not followed, so the test sees the address the host sends the
            // payer back to.
            request.AllowAutoRedirect = false;
            HttpWebResponse response;
            // GetResponse raises a WebException for error statuses; the response it carries is
            // used, so the status assert reports what the host actually answered.
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { response = (HttpWebResponse)ex.Response; }
            using (response)
            {
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                return response.Headers["Location"];
            }
        }

        private static string ResultOf(string location)
        {
            // Splits the query on '&' and returns the text after the first result= pair as it
            // stands, without URL decoding, or null when there is none.
            var query = new Uri(location).Query.TrimStart('?').Split('&');
            foreach (var pair in query)
            {
                if (pair.StartsWith("result=")) return pair.Substring(7);
            }
            return null;
        }

        [Fact]
        public void Payment_UriThenApprovedTransactionDetails()
        {
            var client = Client();
            var page = client.GetUri("NZD", 12.5m, Success, Fail, "Invoice 42", TransactionType.Purchase, "INV42", "branch 3");
            Assert.NotNull(page);
            Assert.Equal(new Uri(host.Url).Authority, page.Authority);

            var back = Pay(page);
            Assert.StartsWith(Success + "?result=", back);

            // The token taken from the return address is what GetTransaction turns into the
            // transaction's details.
            var trx = client.GetTransaction(ResultOf(back));
            Assert.NotNull(trx);
            Assert.True(trx.IsValid);
            Assert.True(trx.IsSuccessful);
            Assert.Equal(12.50m, trx.Amount);
            Assert.Equal("NZD", trx.Currency);
            Assert.Equal("Invoice 42", trx.Notes);
            Assert.Equal("INV42", trx.ReferenceId);
            Assert.Equal("branch 3", trx.Data1);
            Assert.Equal(TransactionType.Purchase, trx.Type);
            Assert.False(string.IsNullOrEmpty(trx.CardNumber));
        }

        [Fact]
        public void Payment_DeclinedTransactionIsReportedUnsuccessful()
        {
            var client = Client();
            // An amount of 10.51 has 51 cents, so the host declines it and sends the payer to the
            // fail address; the transaction is still valid, only not successful.
            var page = client.GetUri("NZD", 10.51m, Success, Fail, "Invoice 43", TransactionType.Auth);

            var back = Pay(page);
            Assert.StartsWith(Fail + "?result=", back);

            var trx = client.GetTransaction(ResultOf(back));
            Assert.NotNull(trx);
            Assert.True(trx.IsValid);
            Assert.False(trx.IsSuccessful);
            Assert.Equal(10.51m, trx.Amount);
            Assert.Equal(TransactionType.Auth, trx.Type);
            Assert.Equal("Invoice 43", trx.Notes);
        }

        [Fact]
        public void Payment_BadCredentialsAndUnknownResultAreRefused()
        {
            // With a wrong key no page is made, and GetUri returns null.
            Assert.Null(Client("wrong key").GetUri("NZD", 5m, Success, Fail, "Invoice 44"));

            var client = Client();
            var result = ResultOf(Pay(client.GetUri("NZD", 5m, Success, Fail, "Invoice 44")));
            // A real token is refused under a wrong key, and an unknown token is refused even with
            // the right key, yet the right client still resolves the real token.
            Assert.Null(Client("wrong key").GetTransaction(result));
            Assert.Null(client.GetTransaction("no-such-result"));
            Assert.True(client.GetTransaction(result).IsSuccessful);

            // A client with no Provider set throws InvalidOperationException when asked for a
            // page.
            Assert.Throws<InvalidOperationException>(() => new PxPayClient(new Uri(host.Url)).GetUri("NZD", 5m, Success, Fail, "x"));
        }
    }
}
