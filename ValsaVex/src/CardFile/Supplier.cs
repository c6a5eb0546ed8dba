/*
 * Defines supplier contact details. Phone formats and filters numbers, and SettlementOptions holds
 * either a day count or a month span. Supplier builds itself from a Suppliers data row. The
 * extension methods add or remove a bracketed supplier-type suffix on a name and leave trade
 * suppliers unmarked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.CardFile.Data;

namespace ValsaVex.CardFile
{
    [Serializable]
    public class Phone
    {
        public Phone() { }
        public Phone(String type)
        {
            this.Type = type;
        }

        protected const string format = "+({0}{1}) {2}";

        public String Type { get; set; }
        public String CountryCode { get; set; }
        public String AreaCode { get; set; }
        public string Number { get; set; }

        /// <summary>
        /// Leading zeros are dropped from each part. The plain Number, possibly null, is returned
        /// when the country code is blank or only zeros. Example: CountryCode "061", AreaCode "02"
        /// and Number "0123 4567" give "+(612) 123 4567".
        /// </summary>
        public override string ToString()
        {
            string cc = String.Empty;
            if (!String.IsNullOrWhiteSpace(this.CountryCode))
            {
                cc = this.CountryCode.TrimStart('0');
            }

            string ac = String.Empty;
            if (!String.IsNullOrWhiteSpace(this.AreaCode))
            {
                ac = this.AreaCode.TrimStart('0');
            }

            if (String.IsNullOrWhiteSpace(cc)) { return this.Number; }

            String phone = String.Empty;
            if (!String.IsNullOrWhiteSpace(this.Number))
            {
                phone = this.Number.TrimStart('0');
            }

            return String.Format(format, cc, ac, phone);
        }

        /// <summary>
        /// Lower-cases the argument first, so a null type throws NullReferenceException when the
        /// expression is built.
        /// </summary>
        public static System.Linq.Expressions.Expression<Func<Phone, bool>> IsType(string type)
        {
            type = type.ToLower();
            return (d => d.Type.ToLower().Equals(type));
        }
    }

    public class SettlementOptions
    {
        private int days;
        private MonthSpan dayMonthSpan;

        public SettlementOptions(int days)
        {
            this.days = days;
        }

        public SettlementOptions(int months, int day)
        {
            this.dayMonthSpan = new MonthSpan(months, day);
        }

        /// <summary>
        /// A positive days value wins and leaves the month span unset. Otherwise a missing months
        /// or day becomes zero: (null, 2, 15) gives MonthSpan(2, 15) with Days 0, and (null, null,
        /// null) gives MonthSpan(0, 0).
        /// </summary>
        public static SettlementOptions CreateInstance(int? days, int? months, int? day)
        {
            if (days.HasValue && days.Value > 0)
            {
                return new SettlementOptions(days.Value);
            }

            months = months ?? 0;
            day = day ?? 0;

            return new SettlementOptions(months.Value, day.Value);
        }

        
        public int Days { get { return this.days; } }
        public MonthSpan MonthSpan { get { return this.dayMonthSpan; } }
    }

    public class Supplier : Contact
    {
        /// <summary>
        /// Starts with a blank address, an untyped phone and a phone of type "Fax", all held in
        /// private fields, so the list entries are the same objects as those fields.
        /// </summary>
        public Supplier()
        {
            Addresses = new List<Address>();
            Addresses.Add(this.address);

            Phones = new List<Phone>();
            Phones.Add(this.phone);
            Phones.Add(this.fax);
        }

        Address address = new Address();
        public String Address { get; set; }
        public String Suburb { get; set;}
        public string PostalCode { get; set; }
        public string ContactName { get; set; }
        public string PhoneNo { get; set; }

        Phone phone = new Phone();
        Phone fax = new Phone("Fax");
        public string FaxNo { get; set; }

        public string Type { get; set; }
        public string AccountName { get; set; }
        public String MasterSupplierName { get; set; }

        public SettlementOptions SettlementOption { get; set; }

        /// <summary>
        /// The object initializer runs the constructor first and then replaces Addresses and Phones
        /// with newly built lists, so the private address, phone and fax objects are not in the
        /// returned lists. PhoneNo, FaxNo, Address, Suburb, PostalCode and SettlementOption are
        /// left unset.
        /// </summary>
        public static Supplier Parse(Suppliers data)
        {
            data.ThrowIfNull<ArgumentNullException>("data");

            var addresses = new List<Address>();
            addresses.Add(new Address() { 
                Line1 = data.Address, 
                Suburb = data.Suburb, 
                PostalCode = data.Post
            });

            var phones = new List<Phone>();
            phones.Add(new Phone()
            {
                Type = PhoneTypeWork,
                Number = data.Phone
            });
            phones.Add(new Phone()
            {
                Type = PhoneTypeFax,
                Number = data.Fax
            });

            var seps = new char[] { ',', ';' };
            // The email field is handed to FirstOrDefault with String.Empty as the fallback, ','
            // and ';' as separators and a not-blank test.
            var email = data.Email.FirstOrDefault(String.Empty, seps, new Func<string, bool>[] { d => !String.IsNullOrWhiteSpace(d) });

            return new Supplier
            {
                Id = data.Code.ToString(),
                Name = data.Name,
                ContactName = data.ConName,
                Addresses = addresses,
                Phones = phones,
                EmailAddress = email,
                Type = data.SupplierType,
                AccountName = data.SuppAcc
            };
        }
    }

    public static class SupplierExtensionMethods
    {
        /// <summary>
        /// Returns empty for a missing type or for "trade" in any case; any other type becomes
        /// "(type)" with its casing kept, so "Retail" gives "(Retail)".
        /// </summary>
        static String GetSupplierSuffix(String type)
        {
            if (String.IsNullOrEmpty(type)) { return String.Empty; }

            return type.ToLower() == "trade" ? String.Empty : String.Format("({0})", type);
        }

        /// <summary>
        /// Returns name unchanged when either argument is null or empty, and only the trimmed name
        /// for trade suppliers, so " Acme " with "Trade" gives "Acme". Otherwise the name is passed
        /// through TrimEnd with the suffix and trimmed, and then the suffix is appended after one
        /// space.
        /// </summary>
        public static String ToSupplierName(this String name, String type)
        {
            if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(type)) { return name; }

            name = name.Trim();
            type = type.Trim();

            var suffix = GetSupplierSuffix(type);
            if (String.IsNullOrEmpty(suffix)) { return name; }

            name = name.TrimEnd(suffix).Trim();
            name = String.Format("{0} {1}", name, suffix);

            return name;
        }

        /// <summary>
        /// Unlike ToSupplierName, this does not trim name or type before building the suffix, and
        /// it appends no suffix.
        /// </summary>
        public static String TrimSupplierSuffix(this String name, String type)
        {
            if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(type)) { return name; }

            String suffix = GetSupplierSuffix(type);

            return name.TrimEnd(suffix).Trim();
        }
    }
}
