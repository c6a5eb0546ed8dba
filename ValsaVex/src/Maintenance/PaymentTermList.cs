/*
 * Manages payment terms in the PaymentTerms table and computes due dates from them. Add, Delete,
 * Update and ToList convert between PaymentTerm objects and PaymentTerms rows, using
 * PaymentTerms.Parse for the incoming direction. All of them go through one repository whose
 * DataContext is created on first use, which Update relies on: it changes the fetched entity and
 * submits through that same context. GetPaymentDueDateByPaymentTermID looks the term up by a
 * string id, then shifts the start date by Days, Months and DayOfMonth in that order.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Maintenance
{
    public class PaymentTermList
    {
        private DbRepository<PaymentTerms> _paymentTermsRepository;

        private DbRepository<PaymentTerms> PaymentTermsRepository
        {
            get
            {
                if (_paymentTermsRepository == null)
                {
                    var context = DbFactory.Instance.CreateClientDataContext();
                    _paymentTermsRepository = new DbRepository<PaymentTerms>(context);
                }
                return _paymentTermsRepository;
            }
        }

        public int Add(PaymentTerm paymentTerm)
        {
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(paymentTerm, "paymentTerm");

            var dbPaymentTerm = PaymentTerms.Parse(paymentTerm);

            PaymentTermsRepository.Insert(dbPaymentTerm);

            // The Id is read from the entity after Insert has run, not from the argument.
            return dbPaymentTerm.Id;
        }

        public bool Delete(PaymentTerm paymentTerm)
        {
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(paymentTerm, "paymentTerm");

            // True only when DeleteAll reports exactly one row; zero matches, or several, give
            // false.
            return PaymentTermsRepository.DeleteAll(PaymentTermsPredicate.IdIs(paymentTerm.Id)) == 1;
        }

        public void Update(PaymentTerm paymentTerm)
        {
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(paymentTerm, "paymentTerm");

            var dbPaymentTerm = PaymentTermsRepository.SelectSingle(PaymentTermsPredicate.IdIs(paymentTerm.Id));
            if (dbPaymentTerm == null)
            {
                throw new ArgumentException(string.Format("invalid payment term id '{0}'", paymentTerm.Id));
            }
            // Parse is run on the incoming term and only four fields are copied, so the tracked
            // row keeps its own Id.
            var tempPaymentTerm = PaymentTerms.Parse(paymentTerm);
            dbPaymentTerm.Name = tempPaymentTerm.Name;
            dbPaymentTerm.Days = tempPaymentTerm.Days;
            dbPaymentTerm.Months = tempPaymentTerm.Months;
            dbPaymentTerm.DayOfMonth = tempPaymentTerm.DayOfMonth;

            // Submitting through the repository's DataContext persists the changes because
            // dbPaymentTerm was loaded by that same context.
            PaymentTermsRepository.DataContext.SubmitChanges();
        }

        public IList<PaymentTerm> ToList()
        {
            return PaymentTermsRepository.SelectAllOf(PaymentTermsSelector.GetPaymentTerm())
                .OrderBy(d => d.Name)
                .ToList();
        }

        public PaymentTerm GetPaymentTermByID(string strPaymentTermID)
        {
            PaymentTerm foundPaymentTerm = null;
            int intPaymentTermID;

            // A string that is not an integer, or an id with no row, yields null instead of an
            // exception.
            if (Int32.TryParse(strPaymentTermID, out intPaymentTermID ))
            {
                PaymentTerms paymentTerm = PaymentTermsRepository.SelectSingle(PaymentTermsPredicate.IdIs(intPaymentTermID));

                if (paymentTerm != null)
                { 
                    foundPaymentTerm = new PaymentTerm()
                    {
                        Id = paymentTerm.Id,
                        Name = paymentTerm.Name,
                        Days = paymentTerm.Days,
                        Months = paymentTerm.Months == null ? (short?)null : (short)paymentTerm.Months,  
                        DayOfMonth = paymentTerm.DayOfMonth == null ? (short?)null : (short)paymentTerm.DayOfMonth
                    };
                
                }
            }

            return foundPaymentTerm;

        }

        public DateTime GetPaymentDueDateByPaymentTermID(string strPaymentTermID, DateTime fromDate)
        {
            DateTime returnDueDate = fromDate;

            PaymentTerm paymentTerm = GetPaymentTermByID(strPaymentTermID);

            if (paymentTerm != null)
            {
                if (paymentTerm.Days.HasValue)
                {
                    returnDueDate = returnDueDate.AddDays(paymentTerm.Days.Value);
                }

                if (paymentTerm.Months.HasValue)
                {
                    // Months are added after Days; AddMonths clamps to the month's last day, so
                    // the 31st plus one month lands on the 30th of a 30-day month.
                    returnDueDate = returnDueDate.AddMonths(paymentTerm.Months.Value);
                }

                // Example: Months 1 and DayOfMonth 15 from the 20th: AddMonths gives the 20th of
                // the next month, 20 >= 15 adds another month, and the result is the 15th two
                // months after the start.
                if (paymentTerm.DayOfMonth.HasValue)
                {
                    // if the day has already reached the day of month we have to add a month
                    if (returnDueDate.Day >= paymentTerm.DayOfMonth.Value)
                    {
                        returnDueDate = returnDueDate.AddMonths(1);
                    }

                    // if day of month is the 31, but there is no 31 in this month. Set to last day
                    int month = returnDueDate.Month;
                    int year = returnDueDate.Year;
                    int daysInMonth = GetLastDayOfMonth(year, month);

                    if (paymentTerm.DayOfMonth.Value > daysInMonth)
                    {
                        returnDueDate = new DateTime(year, month, daysInMonth);
                    }
                    else
                    {
                        returnDueDate = new DateTime(year, month, paymentTerm.DayOfMonth.Value);
                    }
                    
                }
            }

            return returnDueDate;
        }

        /// <summary>
        /// Counts days by stepping back one day from the first of the following month; for December
        /// the following month is January of Year + 1, giving 31.
        /// </summary>
        private int GetLastDayOfMonth(int Year, int Month)
        {
            int nextMonth = Month + 1;

            if (nextMonth > 12)
            {
                nextMonth = 1;
                Year++;
            }

            DateTime firstDayOfNextMonth = new System.DateTime(Year, nextMonth, 1);

            return firstDayOfNextMonth.AddDays(-1).Day;
        }


    }


}
