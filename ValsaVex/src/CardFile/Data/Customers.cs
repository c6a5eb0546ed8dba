/*
 * Maps the Customer table for LINQ to SQL and turns its rows into the program's Customer objects.
 * Customers is both the mapped row and its own persistence: Save inserts, attaches or just submits
 * through the Customers table of ClientContext, and Delete queues and submits a delete.
 * CustomersPredicate builds query expressions that the context translates to SQL.
 * CustomersSelector maps a loaded row, including the reward rows reached through the SaleCustRwds
 * association, to a Customer. The extension methods convert whole lists through Customer.Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.OleDb;
using System.Data;
using ValsaVex.Db;

namespace ValsaVex.CardFile.Data
{
    /// <summary>
    /// Flat carrier for customer fields; it has no mapping attributes and no behaviour of its own.
    /// </summary>
    public class CustomerDTOs
    {
        public Int32 Code { get; set; }

        public String Email { get; set; }

        public String CoEmail { get; set; }

        public String CoName { get; set; }

        public String CompanyName { get; set; }

        public String CustRwdId { get; set; }

        public bool Inactive { get; set; }

        public String FirstName { get; set; }

        public String LastName { get; set; }

        public bool OnAccount { get; set; }

        public String PCode { get; set; }

        public String TradingAs { get; set; }

        public String Crmid { get; set; }

        public String Add { get; set; }
        public String Add1 { get; set; }
        public String Add2 { get; set; }
        public String Suburb { get; set; }
        public String State { get; set; }
        public String Country { get; set; }
        public String CustMob { get; set; }

        public String PhHome { get; set; }
        public String PhWork { get; set; }

        public String ExternalCRMID { get; set; }
        public String Notes { get; set; }
    }

    /// <summary>
    /// Every column is mapped with UpdateCheck.Never, which is what lets Save call Attach(this,
    /// true) on a detached instance: LINQ to SQL only allows attaching as modified without original
    /// values when the entity has a version member or no update checks.
    /// </summary>
    [Table(Name = "Customer")]
    public class Customers : DataManager
    {
        /// <summary>
        /// Starts the listed string columns as empty strings so a new row does not write nulls for
        /// them; Notes in particular is declared NOT NULL.
        /// </summary>
        public Customers()
        {
            Title = String.Empty;
            Add = String.Empty;
            Sub = String.Empty;
            State = String.Empty;
            PCode = String.Empty;
            PhHome = String.Empty;
            PhWork = String.Empty;
            Licence = String.Empty;
            CoName = String.Empty;
            CoEmail = String.Empty;
            CustMob = String.Empty;
            TradingAs = String.Empty;
            Notes = String.Empty;
            Country = String.Empty;
        }

        [Column(Name="CRM_ID", UpdateCheck=UpdateCheck.Never)] public String CRM_ID { get; set; }
        [Column(Name="ADD", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)] public String Add { get; set; }
        [Column(DbType = "nvarchar(10) NULL", UpdateCheck = UpdateCheck.Never)] public string AccNumber { get; set; }
        [Column(DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)] public String Add1 { get; set; }
        [Column(DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)] public String Add2 { get; set; }
        /// <summary>
        /// Generated by the database on insert; Save treats a value of zero or less as a row not
        /// yet inserted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)] public int Code { get; set; }
        [Column(DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)] public String CoEmail { get; set; }
        [Column(UpdateCheck = UpdateCheck.Never)] public String CoName { get; set; }
        [Column(DbType = "nvarchar(50) NULL",  UpdateCheck = UpdateCheck.Never)] public string Country { get; set; }
        [Column(UpdateCheck = UpdateCheck.Never)] public string CustMob { get; set; }
        [Column(DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)] public String CustRwdId { get; set; }
        [Column(DbType = "smalldatetime NULL", UpdateCheck = UpdateCheck.Never)] public DateTime? DateCreated { get; set; }
        [Column(UpdateCheck = UpdateCheck.Never)] public bool Inactive { get; set; }
        [Column(DbType = "nvarchar(15) NULL", UpdateCheck = UpdateCheck.Never)] public string Licence { get; set; }
        [Column(Name="NAME", UpdateCheck=UpdateCheck.Never)] public string Name { get; set; }
        [Column(DbType = "nvarchar(MAX) NOT NULL", UpdateCheck = UpdateCheck.Never)] public String Notes { get; set; }
        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)] public bool OnAccount { get; set; }
        [Column(Name="PCODE", UpdateCheck=UpdateCheck.Never)] public String PCode { get; set; }
        [Column(Name="PhHOME", UpdateCheck=UpdateCheck.Never)] public String PhHome { get; set; }
        [Column(Name="PhWORK", UpdateCheck=UpdateCheck.Never)] public String PhWork { get; set; }
        [Column(Name="STATE", UpdateCheck=UpdateCheck.Never)] public String State { get; set; }
        [Column(Name="SUB", UpdateCheck=UpdateCheck.Never)] public String Sub { get; set; }
        [Column(Name="SURNAME", UpdateCheck=UpdateCheck.Never)] public String Surname { get; set; }
        [Column(DbType = "nvarchar(6) NULL", UpdateCheck = UpdateCheck.Never)] public String Title { get; set; }
        [Column(UpdateCheck = UpdateCheck.Never)] public String TradingAs { get; set; }
        [Column(DbType = "int", UpdateCheck = UpdateCheck.Never)] public int? PayTermsId { get; set; }
        [Column(Name="CPassword", DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)] public string Cpassword { get; set; }

        /// <summary>
        /// Although the column has a database default, the property is not marked as generated, so
        /// its value is sent on insert; Save fills it and DateCreatedSecondary with local time when
        /// they are null.
        /// </summary>
        [Column(Name = "ModifiedDate", DbType = "datetime not null default(getdate())", UpdateCheck = UpdateCheck.Never)] 
        public DateTime? ModifiedDate { get; set; }

        [Column(Name = "CreatedDateSecondary", DbType = "datetime not null default(getdate())", UpdateCheck = UpdateCheck.Never)] 
        public DateTime? DateCreatedSecondary { get; set; }

        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)] 
        public DateTimeOffset ModifiedDateUTC { get; set; }

        /// <summary>
        /// Backing store named by the association below; it collects the SaleCustRwd rows whose
        /// CustId equals this Code.
        /// </summary>
        private EntitySet<SaleCustRwds> saleCustRwd = new EntitySet<SaleCustRwds>();
        [Association(ThisKey = "Code", OtherKey = "CustId", Storage = "saleCustRwd")]
        public IList<SaleCustRwds> SaleCustRwds { get { return this.saleCustRwd; } }

        /// <summary>
        /// DeleteOnSubmit only queues the removal in the change set of the context; SubmitChanges
        /// then sends it together with any other pending changes on that context.
        /// </summary>
        public void Delete()
        {
            var context = this.ClientContext;

            context.Customers.DeleteOnSubmit(this);
            context.SubmitChanges();
        }

        /// <summary>
        /// Chooses one of three paths: a new row (Code &lt;= 0) is queued for insert, a row the
        /// context does not track but that exists in the table is attached as modified so all its
        /// columns are written, and a row already tracked is left to change tracking. A detached
        /// instance whose Code is not in the table is neither inserted nor attached, so
        /// SubmitChanges writes nothing for it.
        /// </summary>
        public void Save()
        {
            var context = this.ClientContext;
            if (this.Code <= 0)
            {
                if (this.ModifiedDate == null) { this.ModifiedDate = DateTime.Now; }
                if (this.DateCreatedSecondary == null) { this.DateCreatedSecondary = DateTime.Now; }
                context.Customers.InsertOnSubmit(this);
            }
            else if (context.Customers.GetOriginalEntityState(this) == null && context.Customers.Any(d => d.Code.Equals(this.Code)))
            {
                context.Customers.Attach(this, true);
            }

            context.SubmitChanges();
        }
    }

    /// <summary>
    /// Each method returns an expression tree rather than a delegate, so LINQ to SQL can translate
    /// the trimming, lower-casing and comparisons into SQL.
    /// </summary>
    public class CustomersPredicate
    {
        /// <summary>
        /// A null number stays null in the comparison; otherwise both sides are trimmed and
        /// lower-cased, so " AB12 " matches a stored "ab12  ".
        /// </summary>
        public static Expression<Func<Customers, bool>> AccountNumberIs(string number)
        {
            if(number != null) 
            { 
                number = number.Trim().ToLower();
            }

            return (d => d.AccNumber.Trim().ToLower() == number);
        }

        public static System.Linq.Expressions.Expression<Func<Customers, bool>> IdIs(Int32 id)
        {
            return (d => d.Code.Equals(id));
        }

        /// <summary>
        /// Lower-cases the argument before building the expression, so a null name throws
        /// NullReferenceException here rather than in the query.
        /// </summary>
        public static Expression<Func<Customers, bool>> CoNameIs(String name)
        {
            name = name.ToLower();
            return (d => d.CoName.ToLower().Equals(name));
        }

        /// <summary>
        /// A null name selects rows whose Name is null or blank. Otherwise the stored name is
        /// trimmed and both sides are lower-cased, but the argument is not trimmed, so "Ann " does
        /// not match a stored "Ann".
        /// </summary>
        public static System.Linq.Expressions.Expression<Func<Customers, bool>> FirstNameIs(String name)
        {
            if(name == null)
            {
                return (d => d.Name == null || d.Name.Trim() == "");
            }

            return (d => d.Name.Trim().ToLower() == name.ToLower());
        }

        /// <summary>
        /// Joins the trimmed first name and surname with one space and compares that with the
        /// lower-cased, trimmed argument: Name "Ann " and Surname " Lee" give "ann lee", which
        /// matches "ANN LEE ".
        /// </summary>
        public static Expression<Func<Customers, bool>> FullNameIs(String name)
        {
            name = name.ToLower().Trim();

            return (d => (d.Name.ToLower().Trim() + " " + d.Surname.ToLower().Trim()).Equals(name));
        }

        /// <summary>
        /// The ids sequence is captured in the expression and read when the query runs; Contains on
        /// a local sequence is translated by LINQ to SQL to an IN list.
        /// </summary>
        public static Expression<Func<Customers, bool>> IdsAre(IEnumerable<Int32> ids)
        {
            return (d => ids.Contains(d.Code));
        }

        /// <summary>
        /// Defaults to true; pass false to select customers that are not on account.
        /// </summary>
        public static Expression<Func<Customers, bool>> IsOnAccount(bool toggle = true)
        {
            return (d => d.OnAccount == toggle);
        }

        /// <summary>
        /// A null name works as in FirstNameIs, but here both the stored surname and the argument
        /// are trimmed before the case-insensitive comparison.
        /// </summary>
        public static System.Linq.Expressions.Expression<Func<Customers, bool>> LastNameIs(String name)
        {
            if (name == null)
            {
                return (d => d.Surname == null || d.Surname.Trim() == "");
            }

            return (d => d.Surname.Trim().ToLower() == name.Trim().ToLower());
        }

        /// <summary>
        /// This compares ModifiedDateUTC. It is cut to whole milliseconds with a zero offset, e.g.
        /// 10:15:30.7 +00:00 compares as 10:15:30.700 +00:00, then tested &gt;= the argument.
        /// </summary>
        public static Expression<Func<Customers, bool>> isCreatedDateGreaterUTC(DateTimeOffset sysntemactiondateutc)
        {
            return (o => o.ModifiedDateUTC != null && new DateTimeOffset(o.ModifiedDateUTC.Year, o.ModifiedDateUTC.Month, o.ModifiedDateUTC.Day, o.ModifiedDateUTC.Hour, o.ModifiedDateUTC.Minute, o.ModifiedDateUTC.Second, o.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= sysntemactiondateutc);
        }
    }

    public class CustomersSelector
    {
        /// <summary>
        /// Returns a delegate, not an expression, so it runs in memory on loaded rows; reading
        /// SaleCustRwds inside it goes through the association for each customer that has a reward
        /// id.
        /// </summary>
        public static Func<Customers, Customer> GetCustomer()
        {
            return new Func<Customers, Customer>(d =>
            {
                // Only Add, Sub, PCode, State and Country go into the single address; Add1 and
                // Add2 are not copied.
                var addresses = new List<Address>();
                addresses.Add(new Address()
                {
                    Line1 = d.Add,
                    Suburb = d.Sub,
                    PostalCode = d.PCode,
                    State = d.State,
                    Country = d.Country
                });

                // There are always three phones, in home, work, mobile order, even when a number
                // is null or empty.
                var phones = new List<Phone>();
                phones.Add(new Phone()
                {
                    Type = "home",
                    Number = d.PhHome                    
                });
                phones.Add(new Phone()
                {
                    Type = "work",
                    Number = d.PhWork
                });
                phones.Add(new Phone()
                {
                    Type = "mobile",
                    Number = d.CustMob,
                });

                CustomerLoyalty loyalty = null;
                if(!String.IsNullOrEmpty(d.CustRwdId))
                {
                    loyalty = new CustomerLoyalty(d.CustRwdId);
                    for (int i = 0, iLen = d.SaleCustRwds.Count; i < iLen; i++)
                    {
                        SaleCustRwds reward = d.SaleCustRwds[i];
                        // RwdType is lower-cased before matching. A "qty" value goes to Qty cast
                        // to int, which drops the fraction (2.75 becomes 2), a "pts" value goes to
                        // Price as a decimal, and any other type is skipped.
                        switch (reward.RwdType.ToLower())    
                        {
                            case "qty":
                                loyalty.Qty.Add(reward.ProdGroup, (int)reward.RwdValue);
                                break;
                            case "pts":
                                loyalty.Price.Add(reward.ProdGroup, reward.RwdValue);
                                break;
                            default: continue;
                        }
                    }
                }

                // IsActive is the inverse of the Inactive column, EmailAddress comes from CoEmail,
                // and Code becomes the string Id.
                return new Customer
                {
                    Id = Convert.ToString(d.Code),
                    Loyalty = loyalty,
                    IsActive = !d.Inactive,
                    IsOnAccount = d.OnAccount,
                    FirstName = d.Name,
                    LastName = d.Surname,
                    EmailAddress = d.CoEmail,
                    CompanyName = d.CoName,
                    TradingAs = d.TradingAs,
                    Addresses = addresses,
                    Phones = phones,
                    PayTermsId = d.PayTermsId
                };
            });
        }
    }

    public static class CustomersExtensionMethods
    {
        /// <summary>
        /// ToCustomers builds the Customer list, and Cast&lt;Contact&gt; checks each element when
        /// ToList enumerates, so every Customer must be a Contact.
        /// </summary>
        public static IList<Contact> ToContacts(this IList<Customers> data)
        {
            return data
                .ToCustomers() //convert to list of customers
                .AsEnumerable() //convert to IEnumerable<Customer> interface
                .Cast<Contact>() //cast as contact
                .ToList(); //return IList<Contact>
        }

        /// <summary>
        /// Never returns null: a null or empty input gives a new empty list, and otherwise the
        /// result holds one Customer from Customer.Parse per input item, in input order.
        /// </summary>
        public static IList<Customer> ToCustomers(this IList<Customers> data)
        {
            if (data == null || data.Count == 0) { return new List<Customer>(); }

            var customers = new List<Customer>();

            foreach (var item in data)
            {
                Customer customer = Customer.Parse(item);

                customers.Add(customer);
            }

            return customers;
        }
    }
}
