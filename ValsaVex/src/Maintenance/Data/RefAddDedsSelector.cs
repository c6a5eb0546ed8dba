/*
 * Projects RefAddDed rows into AddDeduction objects, copying each column to its property and
 * turning nullable values into defaults.
 */
using System;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    public class RefAddDedsSelector
    {
        #region Public Static Methods

        public static Expression<Func<RefAddDed, AddDeduction>> GetAddDeduction()
        {
            // The nested PlanCategory holds only its Id and is null when PlanCatId is null; each
            // null ShowInAddDed flag becomes false, so a row with ShowInAddDed2 unset gives false.
            return (d => new AddDeduction
            {
                Id = d.Id,
                Name = d.AddDedDesc,
                Amount = d.AddDedAmnt,
                ShowOnInvoice = d.ShowOnInvoice,
                IsRevenueFromCarrier = d.RevFromCarrier,
                ShowRevenueOnInvoice = d.AddDedDescAmt,
                IsReadOnly = d.ReadOnly,
                PlanCategory = d.PlanCatId != null ? new PlanCategory
                {
                    Id = d.PlanCatId.Value
                } : null,
                ShowInAddDed1 = d.ShowInAddDed1 != null ? d.ShowInAddDed1.Value : false,
                ShowInAddDed2 = d.ShowInAddDed2 != null ? d.ShowInAddDed2.Value : false,
                ShowInAddDed3 = d.ShowInAddDed3 != null ? d.ShowInAddDed3.Value : false
            });
        }

        #endregion
    }
}
