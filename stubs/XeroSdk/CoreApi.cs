// Stand-in for the Xero API SDK: XeroCoreApi, AustralianPayroll and the endpoints the ValsaVex
// library calls. In place of the Xero web service, documents are kept in a local JSON store (app
// setting "Xero.LocalStore", default %TEMP%/xero-localstore), one folder per organisation. The
// store answers as Xero does: new ids, amounts due, the stored documents on a read, and
// validation errors for what Xero refuses. No call leaves this machine.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Xero.Api.Core.Endpoints;
using Xero.Api.Core.Model;
using Xero.Api.Core.Model.Status;
using Xero.Api.Core.Model.Types;
using Xero.Api.Infrastructure.Exceptions;
using Xero.Api.Infrastructure.Interfaces;
using Xero.Api.Infrastructure.Model;

namespace Xero.Api.Core
{
    /// <summary>One connection to one organisation (the user's token says which).</summary>
    public class XeroApiBase
    {
        internal readonly IAuthenticator Auth;
        internal readonly IConsumer Consumer;
        internal readonly IUser User;
        internal readonly IRateLimiter RateLimiter;

        /// <summary>
        /// This stub ignores readMapper and writeMapper because nothing is serialised for a web
        /// call, while the SDK uses them to read Xero's JSON replies and write its XML requests.
        /// </summary>
        public XeroApiBase(string baseUri, IAuthenticator auth, IConsumer consumer, IUser user, IJsonObjectMapper readMapper, IXmlObjectMapper writeMapper, IRateLimiter rateLimiter)
        {
            BaseUri = baseUri;
            Auth = auth;
            Consumer = consumer;
            User = user;
            RateLimiter = rateLimiter;
        }

        public string BaseUri { get; private set; }

        /// <summary>Signs a call: the folder of the organisation the access token belongs to.</summary>
        internal string Organisation()
        {
            if (RateLimiter != null) RateLimiter.WaitUntilLimit();
            if (Auth == null) throw new UnauthorizedException("no authenticator");
            var token = Auth.GetToken(Consumer, User);
            var org = string.IsNullOrEmpty(token.OrganisationId) ? token.UserId : token.OrganisationId;
            return Regex.Replace(org ?? "default", @"[^A-Za-z0-9_.-]", "_");
        }
    }

    public class XeroCoreApi : XeroApiBase
    {
        public XeroCoreApi(string baseUri, IAuthenticator auth, IConsumer consumer, IUser user, IJsonObjectMapper readMapper, IXmlObjectMapper writeMapper, IRateLimiter rateLimiter)
            : base(baseUri, auth, consumer, user, readMapper, writeMapper, rateLimiter)
        {
        }

        public Endpoint<Invoice> Invoices { get { return new Endpoint<Invoice>(this, new InvoiceRules()); } }

        public Endpoint<CreditNote> CreditNotes { get { return new Endpoint<CreditNote>(this, new CreditNoteRules()); } }

        public Endpoint<ManualJournal> ManualJournals { get { return new Endpoint<ManualJournal>(this, new ManualJournalRules()); } }

        public Endpoint<Payment> Payments { get { return new Endpoint<Payment>(this, new PaymentRules()); } }
    }

    internal static class LocalStore
    {
        internal static readonly object Sync = new object();

        static string Root
        {
            get
            {
                var root = ConfigurationManager.AppSettings["Xero.LocalStore"];
                return string.IsNullOrWhiteSpace(root) ? Path.Combine(Path.GetTempPath(), "xero-localstore") : root;
            }
        }

        static string FilePath<T>(string org)
        {
            return Path.Combine(Root, org, typeof(T).Name + ".json");
        }

        public static List<T> Load<T>(string org)
        {
            var path = FilePath<T>(org);
            if (!File.Exists(path)) return new List<T>();
            return JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) ?? new List<T>();
        }

        public static void Save<T>(string org, List<T> items)
        {
            var path = FilePath<T>(org);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(items, Formatting.Indented));
            if (File.Exists(path)) File.Delete(path);
            File.Move(path + ".tmp", path);
        }

        public static T Clone<T>(T item)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(item));
        }
    }

    /// <summary>What Xero checks and works out for one kind of document.</summary>
    internal abstract class Rules<T> where T : CoreData
    {
        /// <summary>The stored document this one updates, if any (by id, else as Xero matches).</summary>
        public virtual int FindExisting(List<T> stored, T item)
        {
            return item.Id == Guid.Empty ? -1 : stored.FindIndex(s => s.Id == item.Id);
        }

        public abstract void Validate(string org, T item, List<T> stored, int existing, List<string> errors);

        /// <summary>Changes to other documents once this one is saved (payments reduce the amount due).</summary>
        public virtual void Applied(string org, T item)
        {
        }

        protected static void CheckLines(IEnumerable<LineItem> lines, List<string> errors)
        {
            foreach (var line in lines ?? new List<LineItem>())
            {
                bool hasAmount = line.UnitAmount.HasValue || line.Quantity.HasValue;
                if (hasAmount && string.IsNullOrWhiteSpace(line.AccountCode))
                    errors.Add("Account code '' is not a valid code for this document.");
                if (!string.IsNullOrEmpty(line.TaxType) && !TaxTypes.Contains(line.TaxType))
                    errors.Add(string.Format("The TaxType code '{0}' does not exist or cannot be used for this type of transaction.", line.TaxType));
            }
        }

        protected static decimal Total(IEnumerable<LineItem> lines, LineAmountType amounts)
        {
            decimal total = 0;
            foreach (var line in lines ?? new List<LineItem>())
            {
                // Tax here is only the TaxAmount each line carries, a missing one counting as
                // zero, and no line discount is applied, while Xero itself works tax out from each
                // line's tax rate and applies discounts.
                decimal amount = (line.Quantity ?? 1) * (line.UnitAmount ?? 0);
                total += amount + (amounts == LineAmountType.Exclusive ? (line.TaxAmount ?? 0) : 0);
            }
            return Math.Round(total, 2);
        }

        protected static void CheckContact(Contact contact, List<string> errors)
        {
            if (contact == null || string.IsNullOrWhiteSpace(contact.Name))
                errors.Add("A Contact must be specified for this type of transaction");
        }

        /// <summary>
        /// Only this fixed list of tax types is accepted here, while Xero accepts the
        /// organisation's own tax rates, custom ones included, and the valid codes differ by
        /// country.
        /// </summary>
        static readonly HashSet<string> TaxTypes = new HashSet<string>
        {
            "INPUT", "OUTPUT", "EXEMPTOUTPUT", "INPUTTAXED", "BASEXCLUDED", "EXEMPTEXPENSES", "EXEMPTEXPORT",
            "GSTONIMPORTS", "EXEMPTCAPITAL", "CAPEXINPUT", "GSTONCAPIMPORTS", "NONE"
        };
    }

    internal class InvoiceRules : Rules<Invoice>
    {
        public override int FindExisting(List<Invoice> stored, Invoice item)
        {
            int i = base.FindExisting(stored, item);
            if (i < 0 && !string.IsNullOrEmpty(item.Number))
                i = stored.FindIndex(s => s.Type == item.Type && s.Number == item.Number && s.Status != InvoiceStatus.Deleted && s.Status != InvoiceStatus.Voided);
            return i;
        }

        public override void Validate(string org, Invoice item, List<Invoice> stored, int existing, List<string> errors)
        {
            CheckContact(item.Contact, errors);
            if (!item.Date.HasValue) errors.Add("Date must be specified");
            CheckLines(item.LineItems, errors);
            if (existing >= 0)
            {
                var old = stored[existing];
                if ((old.AmountPaid ?? 0) > 0 || old.Status == InvoiceStatus.Paid || old.Status == InvoiceStatus.Voided || old.Status == InvoiceStatus.Deleted)
                    errors.Add("Invoice not of valid status for modification");
            }
            else if (item.Type == InvoiceType.AccountsReceivable && !string.IsNullOrEmpty(item.Number)
                     && stored.Any(s => s.Type == item.Type && s.Number == item.Number && s.Status != InvoiceStatus.Deleted && s.Status != InvoiceStatus.Voided))
            {
                errors.Add("Invoice # must be unique.");
            }
            item.Total = Total(item.LineItems, item.LineAmountTypes);
            if (item.Total < 0) errors.Add("Invoice total cannot be negative; use a credit note");
            item.AmountPaid = existing >= 0 ? stored[existing].AmountPaid ?? 0 : 0;
            item.AmountDue = item.Total - item.AmountPaid;
            if (string.IsNullOrEmpty(item.Number) && item.Type == InvoiceType.AccountsReceivable)
                item.Number = "INV-" + (stored.Count(s => s.Type == InvoiceType.AccountsReceivable) + 1).ToString("0000");
        }
    }

    internal class CreditNoteRules : Rules<CreditNote>
    {
        public override int FindExisting(List<CreditNote> stored, CreditNote item)
        {
            int i = base.FindExisting(stored, item);
            if (i < 0 && !string.IsNullOrEmpty(item.Number))
                i = stored.FindIndex(s => s.Type == item.Type && s.Number == item.Number && s.Status != InvoiceStatus.Deleted && s.Status != InvoiceStatus.Voided);
            return i;
        }

        public override void Validate(string org, CreditNote item, List<CreditNote> stored, int existing, List<string> errors)
        {
            CheckContact(item.Contact, errors);
            if (!item.Date.HasValue) errors.Add("Date must be specified");
            CheckLines(item.LineItems, errors);
            if (existing >= 0 && (stored[existing].Status == InvoiceStatus.Paid || stored[existing].Status == InvoiceStatus.Voided))
                errors.Add("Credit note not of valid status for modification");
            item.Total = Total(item.LineItems, item.LineAmountTypes);
            if (item.Total < 0) errors.Add("The total of a credit note cannot be negative");
        }
    }

    internal class ManualJournalRules : Rules<ManualJournal>
    {
        public override void Validate(string org, ManualJournal item, List<ManualJournal> stored, int existing, List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(item.Narration)) errors.Add("Narration cannot be empty");
            var lines = item.Lines ?? new List<Line>();
            if (lines.Count < 2) errors.Add("A manual journal must have at least two lines");
            if (lines.Any(l => string.IsNullOrWhiteSpace(l.AccountCode))) errors.Add("Account code '' is not a valid code for this document.");
            decimal debits = lines.Where(l => l.Amount > 0).Sum(l => l.Amount);
            decimal credits = -lines.Where(l => l.Amount < 0).Sum(l => l.Amount);
            if (debits != credits)
                errors.Add(string.Format("The total debits ({0}) must equal total credits ({1})", debits, credits));
            if (existing >= 0 && stored[existing].Status != ManualJournalStatus.Draft)
                errors.Add("Only a draft manual journal can be changed");
        }
    }

    internal class PaymentRules : Rules<Payment>
    {
        public override void Validate(string org, Payment item, List<Payment> stored, int existing, List<string> errors)
        {
            if (item.Account == null || string.IsNullOrWhiteSpace(item.Account.Code)) errors.Add("Account code must be specified");
            if (item.Date == default(DateTime)) errors.Add("Date must be specified");
            if (item.Amount <= 0) errors.Add("Payment amount must be greater than zero");
            // Only invoice payments are checked here, and a payment aimed at a credit note,
            // prepayment or overpayment, which Xero also accepts, is refused as invoice not found.
            var invoice = FindInvoice(org, item);
            if (invoice == null)
            {
                errors.Add("Invoice could not be found");
                return;
            }
            if (invoice.Status != InvoiceStatus.Authorised)
                errors.Add("Invoice not of valid status for creating a payment");
            else if (item.Amount > (invoice.AmountDue ?? 0))
                errors.Add("Payment amount exceeds the amount outstanding on this document");
        }

        static Invoice FindInvoice(string org, Payment payment)
        {
            if (payment.Invoice == null) return null;
            return LocalStore.Load<Invoice>(org).FirstOrDefault(i =>
                (payment.Invoice.Id != Guid.Empty && i.Id == payment.Invoice.Id)
                || (payment.Invoice.Id == Guid.Empty && !string.IsNullOrEmpty(payment.Invoice.Number) && i.Number == payment.Invoice.Number
                    && i.Status != InvoiceStatus.Deleted && i.Status != InvoiceStatus.Voided));
        }

        public override void Applied(string org, Payment item)
        {
            var invoices = LocalStore.Load<Invoice>(org);
            var invoice = invoices.First(i => i.Id == FindInvoice(org, item).Id);
            invoice.AmountPaid = (invoice.AmountPaid ?? 0) + item.Amount;
            invoice.AmountDue = (invoice.Total ?? 0) - invoice.AmountPaid;
            if (invoice.AmountDue == 0) invoice.Status = InvoiceStatus.Paid;
            LocalStore.Save(org, invoices);
        }
    }
}

namespace Xero.Api.Core.Endpoints
{
    using Xero.Api.Core;

    /// <summary>
    /// One kind of document at the service: Where/And/Page narrow a Find; Create and Update send.
    /// Each call returns a new endpoint, so a query never leaks into another.
    /// </summary>
    public class Endpoint<T> where T : CoreData
    {
        const int PageSize = 100;
        readonly XeroApiBase api;
        readonly Rules<T> rules;
        readonly List<string> where = new List<string>();
        int? page;
        bool summarizeErrors = true;

        internal Endpoint(XeroApiBase api, Rules<T> rules)
        {
            this.api = api;
            this.rules = rules;
        }

        Endpoint<T> Copy()
        {
            var e = new Endpoint<T>(api, rules) { page = page, summarizeErrors = summarizeErrors };
            e.where.AddRange(where);
            return e;
        }

        public Endpoint<T> Where(string query)
        {
            var e = Copy();
            e.where.Clear();
            if (!string.IsNullOrWhiteSpace(query)) e.where.Add(query);
            return e;
        }

        public Endpoint<T> And(string query)
        {
            var e = Copy();
            if (!string.IsNullOrWhiteSpace(query)) e.where.Add(query);
            return e;
        }

        public Endpoint<T> Page(int pageNumber)
        {
            var e = Copy();
            e.page = pageNumber;
            return e;
        }

        /// <summary>false: each document is saved or refused on its own and carries its outcome.</summary>
        public Endpoint<T> SummarizeErrors(bool summarize)
        {
            var e = Copy();
            e.summarizeErrors = summarize;
            return e;
        }

        public IEnumerable<T> Find()
        {
            // The documents are read from the local store on every call and nothing goes over the
            // network, while the SDK sends an HTTP request to BaseUri, which this stub never
            // reads.
            string org = api.Organisation();
            List<T> items;
            lock (LocalStore.Sync)
            {
                items = LocalStore.Load<T>(org);
            }
            var filters = where.Select(w => WhereParser.Parse(w)).ToList();
            IEnumerable<T> result = items.Where(i => filters.All(f => f(i)));
            if (page.HasValue)
                result = result.Skip((Math.Max(page.Value, 1) - 1) * PageSize).Take(PageSize);
            return result.ToList();
        }

        public T Update(T item)
        {
            return Send(new[] { item }, true).Single();
        }

        public IEnumerable<T> Create(IEnumerable<T> items)
        {
            return Send(items, false);
        }

        List<T> Send(IEnumerable<T> items, bool single)
        {
            string org = api.Organisation();
            lock (LocalStore.Sync)
            {
                var stored = LocalStore.Load<T>(org);
                var results = new List<T>();
                var allErrors = new List<ValidationError>();
                var saved = new List<T>();
                foreach (var item in items)
                {
                    var copy = LocalStore.Clone(item);
                    int existing = rules.FindExisting(stored, copy);
                    var errors = new List<string>();
                    rules.Validate(org, copy, stored, existing, errors);
                    copy.Errors = errors.Select(m => new ValidationError { Message = m }).ToList();
                    copy.ValidationStatus = errors.Count > 0 ? ValidationStatus.Error : ValidationStatus.Ok;
                    if (errors.Count == 0)
                    {
                        if (existing >= 0)
                        {
                            copy.Id = stored[existing].Id;
                            stored[existing] = copy;
                        }
                        else
                        {
                            copy.Id = Guid.NewGuid();
                            stored.Add(copy);
                        }
                        saved.Add(copy);
                    }
                    allErrors.AddRange(copy.Errors);
                    results.Add(copy);
                }
                if ((summarizeErrors || single) && allErrors.Count > 0)
                    throw new ValidationException(allErrors);
                LocalStore.Save(org, stored);
                foreach (var s in saved) rules.Applied(org, s);
                return results;
            }
        }
    }

    /// <summary>The service's "where" expressions: Prop op value, joined by AND/OR (&&, ||).</summary>
    internal static class WhereParser
    {
        static readonly Regex Condition = new Regex(
            @"^\s*(?<prop>[A-Za-z_][A-Za-z0-9_.]*)\s*(?<op>==|!=|>=|<=|>|<)\s*(?<value>DateTime\(\s*\d+\s*,\s*\d+\s*,\s*\d+\s*\)|""(?:[^""\\]|\\.)*""|-?\d+(?:\.\d+)?|true|false|null)\s*$");

        public static Func<object, bool> Parse(string expression)
        {
            // Only property, operator and literal conditions joined by AND or OR are understood
            // here, while Xero's where filter also accepts calls such as Contains or StartsWith
            // and parentheses, which this parser rejects as an invalid clause.
            var ors = Regex.Split(expression, @"\s+(?:OR|or)\s+|\|\|");
            var alternatives = ors.Select(o => Regex.Split(o, @"\s+(?:AND|and)\s+|&&").Select(ParseCondition).ToList()).ToList();
            return item => alternatives.Any(all => all.All(c => c(item)));
        }

        static Func<object, bool> ParseCondition(string text)
        {
            var m = Condition.Match(text);
            if (!m.Success)
                throw new ValidationException(new List<ValidationError> { new ValidationError { Message = "Invalid where clause: " + text } });
            string prop = m.Groups["prop"].Value, op = m.Groups["op"].Value;
            object value = Literal(m.Groups["value"].Value);
            return item =>
            {
                object actual = item;
                foreach (var part in prop.Split('.'))
                {
                    if (actual == null) break;
                    var p = actual.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (p == null)
                        throw new ValidationException(new List<ValidationError> { new ValidationError { Message = "No property or field '" + part + "' exists in type '" + actual.GetType().Name + "'" } });
                    actual = p.GetValue(actual, null);
                }
                int c = Compare(actual, value);
                switch (op)
                {
                    case "==": return c == 0;
                    case "!=": return c != 0;
                    case ">=": return c >= 0;
                    case "<=": return c <= 0;
                    case ">": return c > 0;
                    default: return c < 0;
                }
            };
        }

        static object Literal(string text)
        {
            if (text.StartsWith("DateTime("))
            {
                var n = Regex.Matches(text, @"\d+").Cast<Match>().Select(x => int.Parse(x.Value)).ToArray();
                return new DateTime(n[0], n[1], n[2]);
            }
            if (text.StartsWith("\"")) return Regex.Unescape(text.Substring(1, text.Length - 2));
            if (text == "true") return true;
            if (text == "false") return false;
            if (text == "null") return null;
            return decimal.Parse(text, CultureInfo.InvariantCulture);
        }

        static int Compare(object a, object b)
        {
            if (a is Enum) a = a.ToString().ToUpperInvariant();
            if (a != null && b != null && !(a is string) && b is decimal) a = Convert.ToDecimal(a, CultureInfo.InvariantCulture);
            if (a == null && b == null) return 0;
            if (a == null) return -1;
            if (b == null) return 1;
            if (a is string || b is string) return string.Compare(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
            return ((IComparable)a).CompareTo(b);
        }
    }
}

namespace Xero.Api.Payroll
{
    using Xero.Api.Core;

    /// <summary>
    /// Payroll has no endpoints in this stub, while the SDK's AustralianPayroll exposes employees,
    /// pay runs and timesheets.
    /// </summary>
    public class AustralianPayroll : XeroApiBase
    {
        public AustralianPayroll(string baseUri, IAuthenticator auth, IConsumer consumer, IUser user, IJsonObjectMapper readMapper, IXmlObjectMapper writeMapper, IRateLimiter rateLimiter)
            : base(baseUri, auth, consumer, user, readMapper, writeMapper, rateLimiter)
        {
        }
    }
}
