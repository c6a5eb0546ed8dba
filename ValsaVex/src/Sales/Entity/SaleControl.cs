using System;
using ValsaVex.Sales.Data;

namespace ValsaVex.Sales.Entity
{
    /// <summary>
    /// Sale header used when extracting sales. BranchCode is an Int16 here, while
    /// SalesControlEntity holds it as a string, so copying between the two needs a conversion.
    /// IsSaleExtracted, SaleDate and LastUpdated may be null. TotalSalePrice and TotalPaymentAmount
    /// are independent fields: nothing in this class keeps them equal or derives one from the
    /// other.
    /// </summary>
    public class SaleControl
    {
        /// <summary>
        /// Branch code of the SaleControl
        /// </summary>
        public Int16 BranchCode { get; set; }

        /// <summary>
        /// Code of the SaleControl
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// CreatedBy for the SalesControl
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// CustomerId for the SaleControl
        /// </summary>
        public int CustomerId { get; set; }

        /// <summary>
        /// InternalRef for the SaleControl
        /// </summary>
        public string InternalRef { get; set; }

        /// <summary>
        /// Invoice for the SaleControl
        /// </summary>
        public int Invoice { get; set; }

        /// <summary>
        /// IsSaleExtracted for the SaleControl
        /// </summary>
        public Nullable<int> IsSaleExtracted { get; set; }

        /// <summary>
        /// NotesInv for the SaleControl
        /// </summary>
        public string NotesInv { get; set; }

        /// <summary>
        /// OrderNo for the SaleControl
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// PromoType for the SaleControl
        /// </summary>
        public string PromoType { get; set; }

        /// <summary>
        /// SaleDate for the SaleControl
        /// </summary>
        public Nullable<DateTime> SaleDate { get; set; }

        /// <summary>
        /// SaleInd for the SaleControl
        /// </summary>
        public string SaleInd { get; set; }

        /// <summary>
        /// SaleLocation for the SaleControl
        /// </summary>
        public string SaleLocation { get; set; }

        /// <summary>
        /// SalesRep for the SaleControl
        /// </summary>
        public string SalesRep { get; set; }

        /// <summary>
        /// TotalSalePrice for the SaleControl
        /// </summary>
        public decimal TotalSalePrice { get; set; }

        /// <summary>
        /// TotalPaymentAmount for the SaleControl
        /// </summary>
        public decimal TotalPaymentAmount { get; set; }

        /// <summary>
        /// InvStatus for the SaleControl
        /// </summary>
        public short InvStatus { get; set; }

        /// <summary>
        /// LastUpdated for the SaleControl
        /// </summary>
        public Nullable<DateTime> LastUpdated { get; set; }
    }
}
