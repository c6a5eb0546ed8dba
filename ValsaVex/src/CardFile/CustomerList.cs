/*
 * Loads customer contacts by id and attaches them to invoices. LoadCustomer collects the distinct
 * contact ids from the invoices. GetCustomersByIds then fetches the matching customers in batches
 * inside a no-lock transaction, and each matching invoice contact is replaced with the loaded
 * object. The data context is created lazily on first use unless it is set beforehand, and the
 * repository is built from it once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using ValsaVex.Db;
using ValsaVex.Sales;
using ValsaVex.CardFile.Data;
using System.Data.Linq;

namespace ValsaVex.CardFile
{
    public class CustomerList
    {
        DataContext _context;
        DbRepository<Customers> _customerRepository;
        /// <summary>
        /// Assigning a context only affects queries if it is done before CustomerRepository is
        /// first read, because the repository keeps the context it was built with.
        /// </summary>
        internal DataContext Context
        {
            get
            {
                if (_context == null)
                {
                    _context = DbFactory.Instance.CreateClientDataContext();
                }
                return _context;
            }
            set
            {
                _context = value;
            }
        }

        DbRepository<Customers> CustomerRepository
        {
            get
            {
                if (_customerRepository == null)
                {
                    _customerRepository = new DbRepository<Customers>(Context);
                }
                return _customerRepository;
            }
        }

        public IList<Contact> GetCustomersByIds(IList<string> ids)
        {
            ids.ThrowIfNull<ArgumentNullException>("ids");
            // int.Parse throws on any id that is not a whole number, so every id passed here must
            // be numeric.
            List<int> x = ids.Select(d => int.Parse(d)).ToList();
            return GetCustomersByIds(x);
        }

        public IList<Contact> GetCustomersByIds(IList<int> ids)
        {
            ids.ThrowIfNull<ArgumentNullException>("ids");
            int nIds = ids.Count();
            if (nIds <= 0)
            {
                return new List<Contact>();
            }

            using (DataManager.CreateNoLockTransaction())
            {
                List<Contact> result = new List<Contact>();

                // GetCustomersByIds will fail if # of items are > 2100
                int steps = (nIds / 2098) + 1;
                // Batches of 2098 ids keep each query under that limit; for 4200 ids, steps is 3
                // and the batches cover positions 0-2097, 2098-4195 and 4196-4199.
                for (int i = 0; i < steps; i++)
                {
                    int nSkip = (i * 2098);
                    if (nSkip > nIds) { break; }
                    List<int> p = ids.Skip(nSkip).Take(2098).ToList();

                    List<Customer> customerData = CustomerRepository.SelectAllOf<Customer>(d => Customer.Parse(d), CustomersPredicate.IdsAre(p)).ToList();

                    result.AddRange(customerData);
                }

                return result;
            }
        }

        public void LoadCustomer(IList<Invoice> invoices)
        {
            IEnumerable<String> customerIds = invoices.Where(d => d.Contact != null && !string.IsNullOrWhiteSpace(d.Contact.Id))
            .Select(d => d.Contact.Id)
            .Distinct();
            List<String> foreignKeys = customerIds.ToList();

            if (foreignKeys.IsNullOrEmpty()) { return; }

            IList<Contact> customers = GetCustomersByIds(foreignKeys);

            if (customers.IsNullOrEmpty()) { return; }

            // The loaded customers are keyed by Id; invoices whose contact id has no match keep
            // their original contact object.
            Dictionary<String, Contact> dict = customers.ToDictionary(d => d.Id, d => d);

            foreach (Invoice inv in invoices)
            {
                if (inv.Contact != null
                    && !string.IsNullOrWhiteSpace(inv.Contact.Id)
                    )
                {
                    string key = inv.Contact.Id;
                    if (dict.ContainsKey(key))
                    {
                        // The cast holds because GetCustomersByIds fills its result only with
                        // Customer objects parsed from the repository.
                        inv.Contact = (Customer)dict[key];
                    }
                }
            }
        }
    }
}
