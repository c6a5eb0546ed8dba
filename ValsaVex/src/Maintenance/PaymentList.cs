/*
 * Fills in display data on Payment objects from the PayTypes table. LoadPayment collects the
 * distinct ids of the given payments, fetches the matching rows in one query through a repository
 * on a lazily created client DataContext, and copies Name and GroupName onto each payment in
 * place. Payments whose id has no row are left as they were.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Maintenance
{
    public class PaymentList
    {
        /// <summary>
        /// Created by DbFactory on first access and kept for the instance's lifetime; the
        /// repository below is built on it.
        /// </summary>
        private DataContext _context;
        private DbRepository<PayTypes> _payTypeRepository;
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
        }

        private DbRepository<PayTypes> PayTypeRepository
        {
            get
            {
                if (_payTypeRepository == null)
                {
                    _payTypeRepository = new DbRepository<PayTypes>(Context);
                }
                return _payTypeRepository;
            }
        }

        //no transaction
        public void LoadPayment(IList<Payment> payments)
        {
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(payments, "payments");

            if (payments.IsNullOrEmpty())
            {
                return;
            }

            // Distinct keeps each id once in the query; for example ids 4, 4 and 7 query 4 and 7,
            // and both payments with id 4 are filled afterwards.
            List<int> paymentIds = payments.Select(PaymentFunc.GetId()).Distinct().ToList();
            if (paymentIds == null || paymentIds.Count <= 0)
            {
                return;
            }

            var dbPayments = PayTypeRepository.SelectAllOf(PayTypesSelector.GetPayment(), PayTypesPredicate.IdsAre(paymentIds));
            if (dbPayments == null || dbPayments.Count <= 0)
            {
                return;
            }

            // Indexing by Id lets each payment find its row without rescanning the result.
            var dbPaymentsDic = dbPayments.ToDictionary(d => d.Id, d => d);

            for (int i = 0; i < payments.Count; i++)
            {
                Payment payment = payments[i];
                if (dbPaymentsDic.ContainsKey(payment.Id))
                {
                    var dbPayment = dbPaymentsDic[payment.Id];
                    payment.Name = dbPayment.Name;
                    payment.GroupName = dbPayment.GroupName;
                }
            }
        }

    }
}
