using System;
using System.Collections.Generic;
using ValsaVex.CardFile.Entity;

namespace ValsaVex.Sales.Entity
{
    /// <summary>
    /// Full sale with customer, lines, payments and receipt resource. Nothing sets SaleDetails,
    /// SalePayEntity, Customer or SalesResourceInformation on construction, so each is null until
    /// assigned. TotalTaxAmount and InvoiceDeliveryDate may be null. BranchCode is a string here,
    /// unlike the Int16 in SaleControl.
    /// </summary>
    public class SalesControlEntity
    {
        /// <summary>
        /// BranchCode for the Sales Control
        /// </summary>
        public string BranchCode { get; set; }

        /// <summary>
        /// Code for the Sales Control
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// RecMasterCode for the Sales Control
        /// </summary>
        public int RecMasterCode { get; set; }

        /// <summary>
        /// Tillid for the Sales Control
        /// </summary>
        public int Tillid { get; set; }

        /// <summary>
        /// CreatedBy for the Sales Control
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// Customer Entity
        /// </summary>
        public CustomerEntity Customer { get; set; }

        /// <summary>
        /// InternalRef for the Sales Control
        /// </summary>
        public string InternalRef { get; set; }

        /// <summary>
        /// Invoice for the Sales Control
        /// </summary>
        public int Invoice { get; set; }

        /// <summary>
        /// IsSaleExtracted for the Sales Control
        /// </summary>
        public Nullable<int> IsSaleExtracted { get; set; }

        /// <summary>
        /// NotesInv for the Sales Control
        /// </summary>
        public string NotesInv { get; set; }

        /// <summary>
        /// OrderNo for the Sales Control
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// PromoType for the Sales Control
        /// </summary>
        public string PromoType { get; set; }

        /// <summary>
        /// SaleDate for the Sales Control
        /// </summary>
        public Nullable<DateTime> SaleDate { get; set; }

        /// <summary>
        /// SaleInd for the Sales Control
        /// </summary>
        public string SaleInd { get; set; }

        /// <summary>
        /// SaleLocation for the Sales Control
        /// </summary>
        public string SaleLocation { get; set; }

        /// <summary>
        /// SalesRep for the Sales Control
        /// </summary>
        public string SalesRep { get; set; }

        /// <summary>
        /// TotalSalePrice for the Sales Control
        /// </summary>
        public decimal TotalSalePrice { get; set; }

        /// <summary>
        /// TotalPaymentAmount for the Sales Control
        /// </summary>
        public decimal TotalPaymentAmount { get; set; }

        /// <summary>
        /// TotalDiscount for the Sales Control
        /// </summary>
        public decimal TotalDiscount { get; set; }

        /// <summary>
        /// TotalTaxAmount for the Sales Control
        /// </summary>
        public Nullable<decimal> TotalTaxAmount { get; set; }

        /// <summary>
        /// InvStatus for the Sales Control
        /// </summary>
        public short InvStatus { get; set; }

        /// <summary>
        /// InvoiceDeliveryStatus for the Sales Control 
        /// </summary>
        public int InvoiceDeliveryStatus { get; set; }

        /// <summary>
        /// InvoiceDeliveryDate for the Sales Control
        /// </summary>
        public Nullable<DateTime> InvoiceDeliveryDate { get; set; }

        /// <summary>
        /// LastUpdated for the Sales Control
        /// </summary>
        public Nullable<DateTime> LastUpdated { get; set; }

        /// <summary>
        /// A list taken straight from ParseSalePayList for SalePayEntity is null when a sale has no
        /// payments, so readers of SalePayEntity should check for null as well as empty.
        /// </summary>
        public List<SaleDetailsEntity> SaleDetails { get; set; }
        /// <summary>
        /// Sales Receipt Information
        /// </summary>
        public SalesResourceEntity SalesResourceInformation { get; set; }

        /// <summary>
        /// SalePay Entity
        /// </summary>
        public List<SalePay> SalePayEntity { get; set; }
    }
}
