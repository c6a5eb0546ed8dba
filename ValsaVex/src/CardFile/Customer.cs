/*
 * Keeps a customer's name as first, middle and last parts: reading Name joins them and writing it
 * splits the value on spaces. Phone properties return the first inherited phone of a given type,
 * and Parse builds a customer from a data record.
 */
using System;
using System.Linq;

namespace ValsaVex.CardFile
{
	[Serializable]
	public class Customer : Contact
	{
		public Customer()
		{

		}

		public Customer(string name)
			: base(name)
		{

		}

		public override string Name
		{
			get { return GetFullName(); }
			set { SetNamesFromFullName(value); }
		}

		private string GetFullName()
		{
			// A blank middle name is left out so no double space appears; Trim drops the outer
			// space when the first or last name is empty.
			if (string.IsNullOrWhiteSpace(MiddleName))
			{
				return string.Format("{0} {1}", FirstName, LastName).Trim();
			}
			return string.Format("{0} {1} {2}", FirstName, MiddleName, LastName).Trim();
		}

		private void SetNamesFromFullName(string fullname)
		{
			FirstName = string.Empty;
			MiddleName = string.Empty;
			LastName = string.Empty;

			string[] list = fullname.Split(' ');
			int size = list.Length;
			FirstName = list[0];
			if (size == 1) return;
			LastName = String.Join(" ", list, 1, size - 1).Trim();
			// For example, "Ann Marie Lee" gives first Ann, middle Marie and last Lee; "Ann Lee"
			// gives an empty middle name because zero words are joined.
			if (size > 1)
			{
				LastName = list[(size - 1)];
				MiddleName = String.Join(" ", list, 1, size - 2).Trim();
			}
		}

		public string FirstName { get; set; }
		public string MiddleName { get; set; }
		public string LastName { get; set; }

		public string CompanyName { get; set; }

		public string CustomerPassword { get; set; }

		public string HomePhone
		{
			get
			{
				// Returns the first home phone as text, or null when none matches; the type filter
				// is compiled again on every read.
				return Phones.AsEnumerable().Where(Phone.IsType(PhoneTypeHome).Compile()).Select(d => d.ToString()).FirstOrDefault();
			}
		}

		public bool IsActive { get; set; }

		public bool IsOnAccount { get; set; }

		public CustomerLoyalty Loyalty { get; set; }

		public string MobilePhone { 
			get
			{
				return Phones.AsEnumerable().Where(Phone.IsType(PhoneTypeMobile).Compile()).Select(d => d.ToString()).FirstOrDefault();
			} 
		}

		public string PostalCode { get; set; }
		public string State { get; set; }
		public string Suburb { get; set; }
		public string TradingAs { get; set; }

		public string WorkPhone { 
			get
			{
				return Phones.AsEnumerable().Where(Phone.IsType(PhoneTypeWork).Compile()).Select(d => d.ToString()).FirstOrDefault();
			} 
		}

		public int? PayTermsId { get; set; }
		
		public static Customer Parse(Data.Customers data)
		{
			return Data.CustomersSelector.GetCustomer().Invoke(data);
		}
	}
}
