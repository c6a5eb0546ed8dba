/*
 * Finds suppliers by name and attaches them to invoices. A DataContext from DbFactory is created
 * on first use unless one is assigned first, and the supplier repository is built over that
 * context the first time it is needed. LoadSupplier collects supplier names from the invoices,
 * fetches the matching suppliers through GetAllByNames and replaces each invoice's Contact with
 * the supplier of the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValsaVex.Db;
using ValsaVex.CardFile.Data;
using ValsaVex.Sales;

namespace ValsaVex.CardFile
{
    public class SupplierList
    {
        private System.Data.Linq.DataContext _context;
        internal System.Data.Linq.DataContext Context
        {
            get 
            {
                if (_context == null)
                {
                    _context = DbFactory.Instance.CreateClientDataContext();
                }

                return _context;
            }

            set { _context = value; }
        }

        private ValsaVex.Db.DbRepository<ValsaVex.CardFile.Data.Suppliers> _supplierRepository;
        /// <summary>
        /// Captures Context once, so assigning Context after the first repository use does not
        /// change the context the repository works with.
        /// </summary>
        private ValsaVex.Db.DbRepository<ValsaVex.CardFile.Data.Suppliers> SupplierRepository
        {
            get 
            {
                if (_supplierRepository == null)
                {
                    _supplierRepository = new ValsaVex.Db.DbRepository<ValsaVex.CardFile.Data.Suppliers>(this.Context); 
                }

                return _supplierRepository; 
            }
        }

        /// <summary>
        /// A null names argument goes to ThrowIfNull, and an empty one returns an empty list
        /// without a query; a null or empty query result also comes back as an empty list.
        /// </summary>
        public IList<Supplier> GetAllByNames(IEnumerable<string> names)
        {
            names.ThrowIfNull<ArgumentNullException>("names");

            List<Supplier> _empty = new List<Supplier>();
            if (names.Count() == 0) { return _empty; }

            // The query runs inside the scope returned by DataManager.CreateNoLockTransaction,
            // which is disposed when the method returns.
            using (DataManager.CreateNoLockTransaction())
            {
                var ss = this.SupplierRepository.SelectAllOf(SuppliersSelector.GetSupplier(), SuppliersPredicate.NamesAre(names));
                if (ss == null || ss.Count == 0) { return _empty; }

                return ss;
            }
        }

        public void LoadSupplier(IList<Invoice> invoices)
        {
            if (invoices == null || invoices.Count == 0) { return; }

            // Distinct is case-sensitive here, but the matching below uses trimmed, lower-cased
            // names.
            var names = invoices.Select(InvoiceFunc.GetSupplierName)
                .Distinct()
                .Where(d => !String.IsNullOrEmpty(d))
                .ToList();

            var suppliers = this.GetAllByNames(names);
            if (suppliers == null || suppliers.Count == 0) { return; }

            //build dictionary
            var dic = new Dictionary<String, Supplier>();
            // Keys are trimmed and lower-cased; if two suppliers share a key, the later one
            // replaces the earlier without error.
            for (int i = 0, iLen = suppliers.Count; i < iLen; i++)
            {
                var supplier = suppliers[i];
                var key = supplier.Name.Trim().ToLower();
                dic[key] = supplier;
            }

            // Invoices without a contact name or without a matching supplier keep their Contact; a
            // contact named " Acme Ltd" is replaced by the supplier named "ACME LTD".
            for (int i = 0, iLen = invoices.Count; i < iLen; i++)
            {
                var invoice = invoices[i];
                if (invoice.Contact == null || String.IsNullOrEmpty(invoice.Contact.Name)) { continue; }

                var key = invoice.Contact.Name.Trim().ToLower();
                if (!dic.ContainsKey(key)) { continue; }

                invoice.Contact = dic[key];
            }
        }
    }
}
