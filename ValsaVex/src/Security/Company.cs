/*
 * Holds a company's account, licensing, API-limit, billing and web settings as a Contact, and
 * rebuilds one from the database for the client connection now in use. Current reads the web user
 * record named by that connection and converts it. It then overlays name, address, phone and fax
 * from the client's single setup row when one exists. Address, PhoneNumber and FaxNumber are views
 * over the inherited address and phone lists, keeping one entry per kind. Custom serialization
 * writes a fixed set of named values and the matching constructor reads them back, while Save
 * writes only the licences-used count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using ValsaVex.CardFile;
using ValsaVex.Db;
using ValsaVex.Security.Data;

namespace ValsaVex.Security
{
    [Serializable]
    public class Company
        : Contact, ISerializable
    {
        /// <summary>
        /// Data manager owned by this instance. Save reads the web user and submits changes through
        /// it, and ShareClientContext replaces its client context.
        /// </summary>
        private SecurityDataManager dataManager = new SecurityDataManager();

        /// <summary>
        /// The lists start empty so the Address, PhoneNumber and FaxNumber accessors can query and
        /// add without null checks. The deserialization constructor chains here for the same
        /// reason.
        /// </summary>
        public Company()
        {
            this.Addresses = new List<Address>();
            this.Phones = new List<Phone>();
        }

        public int Id { get; set; }

        public int Apiaccesscount { get; set; }

        public int Apimaxrequestperday { get; set; }

        public int Apimaxrequest { get; set; }

        public string Code { get; set; }

        public decimal OutstandingAmount { get; set; }

        public string IndustryCode { get; set; }

        public bool IsColdFusionEnabled { get; set; }

        public bool IsLoginAllowed { get; set; }

        public string Password { get; set; }

        public decimal PaymentAmount { get; set; }

        public decimal CurrentBalance { get; set; }

        public DateTime? PaymentDate { get; set; }

        public int NoOfLicenses { get; set; }

        public int NoOfLicensesUsed { get; set; }

        public int AdditionalLicense { get; set; }

        public int AdditionalLicenseUsed { get; set; }

        public int PrintLicenses { get; set; }

        public bool? IsTimesheetOnly { get; set; }

        public bool SalesTaxFlag { get; set; }

        public string WebUrl { get; set; }

        public Guid WebUserGuid { get; set; }

        public bool WebRptEnabled { get; set; }

        public string UpdPlanTemplate { get; set; }

        public bool IsTrial { get; set; }

        public DateTime DateJoined { get; set; }

        public DateTime? NextPayDate { get; set; }

        /// <summary>
        /// Treats the inherited address list as holding at most one entry. The getter returns null
        /// when the list is empty, and SingleOrDefault throws InvalidOperationException if it holds
        /// two or more. The setter clears the list before adding, so assigning any value, even
        /// null, leaves exactly one element.
        /// </summary>
        public Address Address
        {
            get
            {
                return this.Addresses.SingleOrDefault();
            }

            set
            {
                this.Addresses.Clear();
                this.Addresses.Add(value);
            }
        }

        /// <summary>
        /// Reads and writes the single work-type phone, returning an empty string when there is
        /// none and otherwise the phone's own ToString text. Setting a number when no work phone
        /// exists first adds a new one of that type to Phones, so a later get finds it.
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                var phone = GetWorkPhone();
                if (phone == null) return string.Empty;
                return phone.ToString();
            }

            set
            {
                var phone = GetWorkPhone();
                if (phone == null)
                {
                    phone = new Phone(PhoneTypeWork);
                    this.Phones.Add(phone);
                }
                phone.Number = value;
            }
        }

        /// <summary>
        /// Compiles the predicate from Phone.IsType on every call and filters in memory.
        /// SingleOrDefault returns null for no match and throws if two work phones are present,
        /// which both PhoneNumber accessors then surface.
        /// </summary>
        private Phone GetWorkPhone()
        {
            return this.Phones.Where(Phone.IsType(PhoneTypeWork).Compile()).SingleOrDefault();
        }

        /// <summary>
        /// Same pattern as PhoneNumber but keyed on the fax type, so work and fax numbers sit side
        /// by side in Phones without overwriting each other.
        /// </summary>
        public string FaxNumber
        {
            get
            {
                var phone = GetFaxPhone();
                if (phone == null) return string.Empty;
                return phone.ToString();
            }

            set
            {
                var phone = GetFaxPhone();
                if (phone == null)
                {
                    phone = new Phone(PhoneTypeFax);
                    this.Phones.Add(phone);
                }
                phone.Number = value;
            }
        }

        /// <summary>
        /// Mirrors GetWorkPhone for the fax type, returning null when there is none and throwing on
        /// duplicates.
        /// </summary>
        private Phone GetFaxPhone()
        {
            return this.Phones.Where(Phone.IsType(PhoneTypeFax).Compile()).SingleOrDefault();
        }

        #region Serializable
        /// <summary>
        /// Runs the parameterless constructor first so the lists exist, then reads each value under
        /// the keys in CompanySerializationInfoName. GetValue throws SerializationException for a
        /// missing key, and the casts throw if a stored value has another type. Properties with no
        /// key, such as Id, Password, PrintLicenses and the address and phone lists, keep their
        /// constructor defaults.
        /// </summary>
        public Company(SerializationInfo info, StreamingContext context)
            : this()
        {
            this.Apiaccesscount = (int)info.GetValue(CompanySerializationInfoName.ApiAccessCount, typeof(int));
            this.Apimaxrequestperday = (int)info.GetValue(CompanySerializationInfoName.ApiMaxRequestPerDay, typeof(int));
            this.Apimaxrequest = (int)info.GetValue(CompanySerializationInfoName.ApiMaxRequest, typeof(int));
            this.Code = (string)info.GetValue(CompanySerializationInfoName.Code, typeof(string));
            this.OutstandingAmount = (decimal)info.GetValue(CompanySerializationInfoName.OutstandingAmount, typeof(decimal));
            this.Name = (string)info.GetValue(CompanySerializationInfoName.Name, typeof(string));
            this.IndustryCode = (string)info.GetValue(CompanySerializationInfoName.IndustryCode, typeof(string));
            this.IsColdFusionEnabled = (bool)info.GetValue(CompanySerializationInfoName.IsColdFusionEnabled, typeof(bool));
            this.IsLoginAllowed = (bool)info.GetValue(CompanySerializationInfoName.IsLoginAllowed, typeof(bool));
            this.PaymentAmount = (decimal)info.GetValue(CompanySerializationInfoName.PaymentAmount, typeof(decimal));
            this.CurrentBalance = (decimal)info.GetValue(CompanySerializationInfoName.CurrentBalance, typeof(decimal));
            this.PaymentDate = (DateTime?)info.GetValue(CompanySerializationInfoName.PaymentDate, typeof(DateTime?));
            this.NoOfLicenses = (int)info.GetValue(CompanySerializationInfoName.NoOfLicenses, typeof(int));
            this.NoOfLicensesUsed = (int)info.GetValue(CompanySerializationInfoName.NoOfLicensesUsed, typeof(int));
            this.AdditionalLicenseUsed = (int)info.GetValue(CompanySerializationInfoName.AdditionalLicenseUsed, typeof(int));
            this.AdditionalLicense = (int)info.GetValue(CompanySerializationInfoName.Additionallicense, typeof(int));
            this.SalesTaxFlag = (bool)info.GetValue(CompanySerializationInfoName.SalesTaxFlag, typeof(bool));
            this.WebUrl = (string)info.GetValue(CompanySerializationInfoName.WebUrl, typeof(string));
            this.WebUserGuid = (Guid)info.GetValue(CompanySerializationInfoName.WebUserGuid, typeof(Guid));
            this.WebRptEnabled = (bool)info.GetValue(CompanySerializationInfoName.WebRptEnabled, typeof(bool));
            this.NoOfLicenses = (int)info.GetValue(CompanySerializationInfoName.NoOfLicenses, typeof(int));
            this.NoOfLicensesUsed = (int)info.GetValue(CompanySerializationInfoName.NoOfLicensesUsed, typeof(int));
            this.UpdPlanTemplate = (string)info.GetValue(CompanySerializationInfoName.UpdPlanTemplate, typeof(string));
            this.IsTrial = (bool)info.GetValue(CompanySerializationInfoName.IsTrial, typeof(bool));
            this.DateJoined = (DateTime)info.GetValue(CompanySerializationInfoName.DateJoined, typeof(DateTime));
            this.NextPayDate = (DateTime?)info.GetValue(CompanySerializationInfoName.NextPayDate, typeof(DateTime?));
            this.IsTimesheetOnly = (bool?)info.GetValue(CompanySerializationInfoName.IsTimesheetOnly, typeof(bool?));
        }

        /// <summary>
        /// Writes the same key set the deserialization constructor reads. A property added to one
        /// side must be added to the other under the same key, or a round trip loses it or throws
        /// on read.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(CompanySerializationInfoName.ApiAccessCount, this.Apiaccesscount, typeof(int));
            info.AddValue(CompanySerializationInfoName.ApiMaxRequestPerDay, this.Apimaxrequestperday, typeof(int));
            info.AddValue(CompanySerializationInfoName.ApiMaxRequest, this.Apimaxrequest, typeof(int));
            info.AddValue(CompanySerializationInfoName.Code, this.Code, typeof(string));
            info.AddValue(CompanySerializationInfoName.OutstandingAmount, this.OutstandingAmount, typeof(decimal));
            info.AddValue(CompanySerializationInfoName.Name, this.Name, typeof(string));
            info.AddValue(CompanySerializationInfoName.IndustryCode, this.IndustryCode, typeof(string));
            info.AddValue(CompanySerializationInfoName.IsColdFusionEnabled, this.IsColdFusionEnabled, typeof(bool));
            info.AddValue(CompanySerializationInfoName.IsLoginAllowed, this.IsLoginAllowed, typeof(bool));
            info.AddValue(CompanySerializationInfoName.PaymentAmount, this.PaymentAmount, typeof(decimal));
            info.AddValue(CompanySerializationInfoName.CurrentBalance, this.CurrentBalance, typeof(decimal));
            info.AddValue(CompanySerializationInfoName.PaymentDate, this.PaymentDate, typeof(DateTime?));
            info.AddValue(CompanySerializationInfoName.NoOfLicenses, this.NoOfLicenses, typeof(int));
            info.AddValue(CompanySerializationInfoName.NoOfLicensesUsed, this.NoOfLicensesUsed, typeof(int));
            info.AddValue(CompanySerializationInfoName.Additionallicense, this.AdditionalLicense, typeof(int));
            info.AddValue(CompanySerializationInfoName.AdditionalLicenseUsed, this.AdditionalLicenseUsed, typeof(int));
            info.AddValue(CompanySerializationInfoName.SalesTaxFlag, this.SalesTaxFlag, typeof(bool));
            info.AddValue(CompanySerializationInfoName.WebUrl, this.WebUrl, typeof(string));
            info.AddValue(CompanySerializationInfoName.WebUserGuid, this.WebUserGuid, typeof(Guid));
            info.AddValue(CompanySerializationInfoName.WebRptEnabled, this.WebRptEnabled, typeof(bool));
            info.AddValue(CompanySerializationInfoName.UpdPlanTemplate, this.UpdPlanTemplate, typeof(string));
            info.AddValue(CompanySerializationInfoName.IsTrial, this.IsTrial, typeof(bool));
            info.AddValue(CompanySerializationInfoName.DateJoined, this.DateJoined, typeof(DateTime));
            info.AddValue(CompanySerializationInfoName.NextPayDate, this.NextPayDate, typeof(DateTime?));
            info.AddValue(CompanySerializationInfoName.IsTimesheetOnly, this.IsTimesheetOnly, typeof(bool?));
        }

        /// <summary>
        /// Key names shared by GetObjectData and the deserialization constructor. Changing a value
        /// stops data written under the old key from being read.
        /// </summary>
        private class CompanySerializationInfoName
        {
            public const string ApiAccessCount = "ApiAccessCount";
            public const string ApiMaxRequestPerDay = "ApiMaxRequestPerDay";
            public const string ApiMaxRequest = "ApiMaxRequest";
            public const string Code = "Code";
            public const string OutstandingAmount = "OutstandingAmount";
            public const string Name = "Name";
            public const string IndustryCode = "IndustryCode";
            public const string IsColdFusionEnabled = "IsColdFusionEnabled";
            public const string IsLoginAllowed = "IsLoginAllowed";
            public const string PaymentAmount = "PaymentAmount";
            public const string CurrentBalance = "PaymentCI";
            public const string PaymentDate = "PaymentDate";
            public const string NoOfLicenses = "NoOfLicenses";
            public const string NoOfLicensesUsed = "NoOfLicensesUsed";
            public const string SalesTaxFlag = "SalesTaxFlag";
            public const string WebUrl = "WebUrl";
            public const string WebUserGuid = "WebUserGuid";
            public const string WebRptEnabled = "WebRptEnabled";
            public const string UpdPlanTemplate = "UpdPlanTemplate";
            public const string AdditionalLicenseUsed = "AdditionalLicenseUsed";
            public const string Additionallicense = "Additionallicense";
            public const string IsTrial = "IsTrial";
            public const string DateJoined = "DateJoined";
            public const string NextPayDate = "NextPayDate";
            public const string IsTimesheetOnly = "IsTimesheetOnly";
        }
        #endregion

        /// <summary>
        /// Points this instance's data manager at the caller's client context, so later work
        /// through that manager uses the shared context rather than its own.
        /// </summary>
        public void ShareClientContext(CpContext clientContext)
        {
            dataManager.ClientContext = clientContext;
        }

        /// <summary>
        /// Needs DbFactory's client connection name, which is used as the company code for the web
        /// user lookup. Throws InvalidOperationException when the name is null or empty, and
        /// ArgumentException when no web user matches it.
        /// </summary>
        public static Company Current()
        {
            var connectionName = DbFactory.Instance.ClientConnectionName;
            connectionName.ThrowIfNullOrEmpty<InvalidOperationException>("current company code is not set");

            var company = new Company();

            // The web user lookup and the setup read each run in their own no-lock transaction.
            using (DataManager.CreateNoLockTransaction())
            {
                var webUser = new SecurityDataManager().GetWebUser(connectionName);
                webUser.ThrowIfNull<ArgumentException>(string.Format("company code '{0}' is not valid", connectionName));
                company = webUser.ToCompany();
            }

            using (DataManager.CreateNoLockTransaction())
            {
                var valsaVexData = new ValsaVexDataManager();
                // SingleOrDefault throws if the client has more than one setup row. With none, the
                // company is returned with only the fields that ToCompany filled.
                var setup = valsaVexData.ClientContext.Setups.SingleOrDefault();
                if (setup == null) return company;
                company.Name = setup.CoName;
                // Replaces whatever address the converted company carries with one built from the
                // setup row, because the Address setter clears the list first.
                company.Address = new Address
                {
                    Line1 = setup.Address,
                    Suburb = setup.City,
                    PostalCode = setup.PostalCode,
                    Country = setup.Country
                };
                // These setters reuse an existing phone of the matching type or add one.
                company.PhoneNumber = setup.PhoneNumber;
                company.FaxNumber = setup.FaxNumber;
                return company;
            }
        }

        /// <summary>
        /// Persists only the licences-used count. Save checks Code, loads the web user for that
        /// code, copies NoOfLicensesUsed into its LC field and submits the manager's pending
        /// changes. Every other property is left unwritten.
        /// </summary>
        public void Save()
        {
            Code.ThrowIfNullOrEmpty<InvalidOperationException>("company code is not set");

            Data.WebUsers webUser = null;
            using (DataManager.CreateNoLockTransaction())
            {
                webUser = dataManager.GetWebUser(this.Code);
                webUser.ThrowIfNull<InvalidOperationException>(string.Format("company code '{0}' is not valid", this.Code));
            }

            webUser.LC = this.NoOfLicensesUsed;

            dataManager.Context.SubmitChanges();
        }
    }
}
