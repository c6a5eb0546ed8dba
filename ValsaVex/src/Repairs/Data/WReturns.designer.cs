#pragma warning disable 1591

namespace ValsaVex.Repairs.Data
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="WReturns")]
	public class WReturns
	{
		
		public WReturns()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ID", DbType="int not null", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ID { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="CustomerID", DbType="int not null", UpdateCheck=UpdateCheck.Never)]
		public int CustomerID { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DateAdded", DbType="smalldatetime not null", UpdateCheck=UpdateCheck.Never)]
		public System.DateTime DateAdded { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ContactNumber", DbType="nvarchar(20) not null", UpdateCheck=UpdateCheck.Never)]
		public string ContactNumber { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="OriginalSupplier", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string OriginalSupplier { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Repairer", DbType="nvarchar(50) not null", UpdateCheck=UpdateCheck.Never)]
		public string Repairer { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PhType", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string PhType { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="IMEI", DbType="nvarchar(20) null", UpdateCheck=UpdateCheck.Never)]
		public string IMEI { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="MOB", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string MOB { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="AccRepair", DbType="bit not null", UpdateCheck=UpdateCheck.Never)]
		public bool AccRepair { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="AccType", DbType="nvarchar(250) null", UpdateCheck=UpdateCheck.Never)]
		public string AccType { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Barcode", DbType="nvarchar(30) null", UpdateCheck=UpdateCheck.Never)]
		public string Barcode { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="SerialNo", DbType="varchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string SerialNo { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="SaleDate", DbType="smalldatetime null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> SaleDate { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="IncludedItems", DbType="nvarchar(255) null", UpdateCheck=UpdateCheck.Never)]
		public string IncludedItems { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="FaultDescription", DbType="NVARCHAR(1024) NULL", UpdateCheck=UpdateCheck.Never)]
		public string FaultDescription { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="BranchName", DbType="nvarchar(50) not null", UpdateCheck=UpdateCheck.Never)]
		public string BranchName { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="SalesRep", DbType="nvarchar(50) not null", UpdateCheck=UpdateCheck.Never)]
		public string SalesRep { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DateInspected", DbType="smalldatetime not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> DateInspected { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DateExpected", DbType="smalldatetime not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> DateExpected { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PickupLocation", DbType="nvarchar(9) null", UpdateCheck=UpdateCheck.Never)]
		public string PickupLocation { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="FreightAmount", DbType="money not null ", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> FreightAmount { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="LabourAmount", DbType="money not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> LabourAmount { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="LabourHours", DbType="float not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<float> LabourHours { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="QuotedAmount", DbType="money not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> QuotedAmount { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="RepairDescription", DbType="nvarchar(1024) null", UpdateCheck=UpdateCheck.Never)]
		public string RepairDescription { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="RepairComplete", DbType="bit not null", UpdateCheck=UpdateCheck.Never)]
		public bool RepairComplete { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="CustomerCollected", DbType="bit not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> CustomerCollected { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="CustomerCollectedDate", DbType="smalldatetime null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> CustomerCollectedDate { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="JobNumber", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string JobNumber { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="LoanPhoneID", DbType="bit not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> LoanPhoneID { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="LoanPhoneDesc", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string LoanPhoneDesc { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ContactName", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string ContactName { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="LockCode", DbType="nvarchar(20) null", UpdateCheck=UpdateCheck.Never)]
		public string LockCode { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Pin", DbType="nvarchar(20) null", UpdateCheck=UpdateCheck.Never)]
		public string Pin { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ReplacedIMEI", DbType="nvarchar(20) null", UpdateCheck=UpdateCheck.Never)]
		public string ReplacedIMEI { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="StockIMEI", DbType="nvarchar(20) null", UpdateCheck=UpdateCheck.Never)]
		public string StockIMEI { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Warranty", DbType="bit not null", UpdateCheck=UpdateCheck.Never)]
		public bool Warranty { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="QuoteFirst", DbType="bit not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> QuoteFirst { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="RepairerQuoted", DbType="bit not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> RepairerQuoted { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="QuoteAccept", DbType="bit not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> QuoteAccept { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="QuoteReject", DbType="bit not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> QuoteReject { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="QuoteOver", DbType="bit not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> QuoteOver { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DeliveryAddress", DbType="nvarchar(400) null", UpdateCheck=UpdateCheck.Never)]
		public string DeliveryAddress { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DispatchBy", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string DispatchBy { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DispatchDate", DbType="smalldatetime null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> DispatchDate { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DispatchCons", DbType="nvarchar(50) null")]
		public string DispatchCons { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DispatchRepName", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string DispatchRepName { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="FaultyRtrn", DbType="bit not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> FaultyRtrn { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ReplaceStockDate", DbType="smalldatetime null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> ReplaceStockDate { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Branch", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string Branch { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PurDate", DbType="smalldatetime null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> PurDate { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ToRepDate", DbType="smalldatetime null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> ToRepDate { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Gst", DbType="money not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> Gst { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Color", DbType="nvarchar(20) null", UpdateCheck=UpdateCheck.Never)]
		public string Color { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="SupplierID", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string SupplierID { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Supplier_Inv", DbType="nvarchar(20) null", UpdateCheck=UpdateCheck.Never)]
		public string Supplier_Inv { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PriceCost", DbType="money not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> PriceCost { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="OrderRef", DbType="nvarchar(100) null", UpdateCheck=UpdateCheck.Never)]
		public string OrderRef { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="SupProdCode", DbType="nvarchar(30) null", UpdateCheck=UpdateCheck.Never)]
		public string SupProdCode { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PackListNo", DbType="nvarchar(20) null", UpdateCheck=UpdateCheck.Never)]
		public string PackListNo { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="TrfConsNo", DbType="nvarchar(20) null", UpdateCheck=UpdateCheck.Never)]
		public string TrfConsNo { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="TrfFromBranch", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string TrfFromBranch { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="GstfreeAmt", DbType="money null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> GstfreeAmt { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="SaleId", DbType="int not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> SaleId { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="CallTimer", DbType="nvarchar(10) null", UpdateCheck=UpdateCheck.Never)]
		public string CallTimer { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Pricerrp", DbType="money not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> Pricerrp { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Notes", DbType="nvarchar(max) null", UpdateCheck=UpdateCheck.Never)]
		public string Notes { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="SalesTax", DbType="money not null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> SalesTax { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="OrigBranchCode", DbType="smallint null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<short> OrigBranchCode { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Quantity", DbType="int null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> Quantity { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="WeightIn", DbType="real null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<float> WeightIn { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="WeightOut", DbType="real null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<float> WeightOut { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DateModified", DbType="smalldatetime null", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> DateModified { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="status", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string status { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Email", DbType="nvarchar(100) null", UpdateCheck=UpdateCheck.Never)]
		public string Email { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="InsClaimNum", DbType="nvarchar(50) null", UpdateCheck=UpdateCheck.Never)]
		public string InsClaimNum { get; set; }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="InsCompanyBranch", DbType="nvarchar(255) null", UpdateCheck=UpdateCheck.Never)]
		public string InsCompanyBranch { get; set; }
	}
}
#pragma warning restore 1591
