/*
 * Groups the application's enumerations inside one static class, along with a helper that turns an
 * enum value into display text. Several enums carry EnumMember attributes, whose Value is the text
 * that DataContract serialization writes instead of the member name. FIType carries Description
 * attributes, which GetEnumDescription reads, and ScreenType carries StringValue attributes, which
 * StringEnum.GetStringValue reads. Numbers are assigned explicitly, so reordering members keeps
 * stored values stable, while renumbering a member changes what existing stored numbers mean.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace ValsaVex.Tool.GlobalEnumeration
{
    public static class GlobalEnumerationSettings
    {
        /// <summary>
        /// Looks up the field named by value.ToString() and returns its first DescriptionAttribute
        /// text, or else the name itself. Only Description is read, so EnumMember text is ignored:
        /// DeleteTableLogAction.UserDetails gives "UserDetails", not "User". A value with no named
        /// member, such as (FIType)5, gives the name "5"; GetField then returns null, and the next
        /// call throws NullReferenceException.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            else
                return value.ToString();
        }


        /// <summary>
        /// Holds three spaces, made by padding an empty string to width 3.
        /// </summary>
        public static string PaddingRightSpace3 = "".PadRight(3);

        /// <summary>
        /// Numbering starts at 1, so default(DeleteTableLogAction), which is 0, matches no member.
        /// </summary>
        public enum DeleteTableLogAction
        {
            [EnumMember(Value = "Customer")]
            Customer = 1,
            [EnumMember(Value = "Sales")]
            Sales = 2,
            [EnumMember(Value = "SalesItem")]
            SalesItem = 3,
            [EnumMember(Value = "SalePay")]
            SalePay = 4,
            [EnumMember(Value = "SalesRepresentative")]
            SalesRepresentative = 5,
            /// <summary>
            /// Serialized text and member name differ here, since UserDetails is written as "User".
            /// The same holds for ProductSubAllocation, ProductBarcodeAllocation and UserGroup
            /// below. Their attribute strings must stay as they are for text already written with
            /// them to read back.
            /// </summary>
            [EnumMember(Value = "User")]
            UserDetails = 6,
            [EnumMember(Value = "Branch")]
            Branch = 7,
            [EnumMember(Value = "Supplier")]
            Supplier = 8,
            [EnumMember(Value = "Catalogue")]
            Catalogue = 9,
            [EnumMember(Value = "ProductComboAllocation")]
            ProductComboAllocation = 10,
            [EnumMember(Value = "ProductPropertySubAllocation")]
            ProductSubAllocation = 11,
            [EnumMember(Value = "ProductBarCodeAllocation")]
            ProductBarcodeAllocation = 12,
            [EnumMember(Value = "ProductPropertyCombo")]
            ProductPropertyCombo = 13,
            [EnumMember(Value = "PaymentMethod")]
            PaymentMethod = 14,
            [EnumMember(Value = "ProductAttributeProperty")]
            ProductAttributeProperty = 15,
            [EnumMember(Value = "ProductVariants")]
            ProductVariants = 16,
            [EnumMember(Value = "ProductGroup")]
            ProductGroup = 17,
            [EnumMember(Value = "MasterCategory")]
            MasterCategory = 18,
            [EnumMember(Value = "ResourceHeader")]
            ResourceHeader = 19,
            [EnumMember(Value = "ResourceItem")]
            ResourceItem = 20,
            [EnumMember(Value = "SalesItemCombo")]
            SalesItemCombo = 21,
            [EnumMember(Value = "SalesComboHeader")]
            SalesComboHeader = 22,
            [EnumMember(Value = "ProductItem")]
            ProductItem = 23,
            [EnumMember(Value = "ProductStandardItem")]
            ProductStandardItem = 24,
            [EnumMember(Value = "ProductItemGroup")]
            ProductItemGroup = 25,
            [EnumMember(Value = "ProductItemGroupItemAllocation")]
            ProductItemGroupItemAllocation = 26,
            [EnumMember(Value = "SalesSubLineItem")]
            SalesSubLineItem = 27,
            [EnumMember(Value = "DocketPrintConfiguration")]
            DocketPrintConfiguration = 28,
            [EnumMember(Value = "DocketPrintCategoryConfiguration")]
            DocketPrintCategoryConfiguration = 29,
            [EnumMember(Value = "DocketPrintSubCategoryConfiguration")]
            DocketPrintSubCategoryConfiguration = 30,
            [EnumMember(Value = "UserGrop")]
            UserGroup = 31,
        }

        public enum SaleInvoiceStatus
        {
            /// <summary>
            /// None is 0, so an uninitialized SaleInvoiceStatus is None rather than an undefined
            /// value.
            /// </summary>
            [EnumMember(Value = "None")]
            None = 0,
            [EnumMember(Value = "Open")]
            Open = 1,
            [EnumMember(Value = "Parked")]
            Parked = 2,
            [EnumMember(Value = "Pending")]
            Pending = 3,
            [EnumMember(Value = "Void")]
            Void = 4,
            [EnumMember(Value = "OnAccount")]
            OnAccount = 5,
            [EnumMember(Value = "Closed")]
            Closed = 6,
            [EnumMember(Value = "Refund")]
            Refund = 7,
        }
        public enum GlobalReasonType
        {
            [EnumMember(Value = "Delete")]
            Delete = 1,
            [EnumMember(Value = "Add")]
            Add = 2,
            [EnumMember(Value = "Edit")]
            Edit = 3,
            [EnumMember(Value = "Update")]
            Update = 4,
            [EnumMember(Value = "Reason")]
            Reason = 5,
            /// <summary>
            /// UPDATED serializes as "Updated", so it differs from Update only in its serialized
            /// text and number.
            /// </summary>
            [EnumMember(Value = "Updated")]
            UPDATED = 6,
        }

        public enum SaleDeliveryType
        {
            Cash_Carry = 1,
            Store_Pickup = 2,
            Warehouse_Pickup = 3,
            Deliver_from_Store_to_Customer = 4,
            Deliver_from_Supplier_to_Customer = 5,
            /// <summary>
            /// 99 leaves a gap after 5, so a range check over these values cannot assume the
            /// members are contiguous.
            /// </summary>
            Customer_Defined = 99,
        }

        public enum SendToEmail
        {
            /// <summary>
            /// Numbering starts at 0, so default(SendToEmail) is Customer_Email.
            /// </summary>
            Customer_Email = 0,
            Customer_Account_Email = 1,
            Both_Customer_and_Account_Email = 2,
            Supplier_Email = 3
        }

        public enum FIType
        {
            /// <summary>
            /// This Description text is what GetEnumDescription returns for these members.
            /// </summary>
            [Description("MYOB CFI")]
            MYOB_CFI=0,
            [Description("QB CFI")]
            QB_CFI=1
        }

        public enum StockStatusCode
        {
            DOA = 1,//Dead on Arrival
            Transfer_Request = 2
        }

        public enum ProductType
        {
            Phone = 1,
            Product = 2,
            /// <summary>
            /// Accessory is an alias of Product, and both are 2, so (ProductType)2 cannot be told
            /// apart from Accessory. Which name ToString or GetEnumDescription returns for it is
            /// not fixed.
            /// </summary>
            Accessory = Product
        }

        public enum ExportPlansToPipelinesDate
        {
            Active_Date = 0,
            Contract_End_Date = 1
        }

        public enum XeroPosting
        {
            Posting_End_of_Day_Sales_to_Xero = 0,
            Posting_Daily_Sales_to_Xero = 1
        }

        public enum BackorderStatus
        {
            /// <summary>
            /// Values run from 0 to 15 without gaps, and stored numbers map straight to these
            /// names, so new members belong at the end.
            /// </summary>
            Normal = 0
          , Dispatch = 1
          , Stock_Transfer_Request = 2
          , Stock_Transfer_Incoming = 3
          , Stock_Transfer_Completed = 4
          , Stock_Transfer_Denied = 5
          , Order_Reserve_Request = 6
          , Order_Reserve_Stock_Transfer_Request = 7
          , Order_Reserve_Stock_Transfer_Incoming = 8
          , Order_Reserve_Stock_Transfer_Completed = 9
          , Order_Reserve_Stock_Transfer_Denied = 10
          , Order_Reserve_Completed = 11
          , Order_Reserve_Denied = 12
          , New_Order_Create = 13
          , New_Order_Completed = 14
          , New_Order_Canceled = 15
        }

        public enum XeroAccountTYpe
        {
            Sales=0,
            Purchase =1,
            CreditNote =2
        }

        public enum OrderStatus
        {
            Open = 1,
            Closed = 2,
            OnHold = 3
        }

        public enum EmailTemplateType
        {
            Sale_Invoice =0,
            Purchase_Order =1,
            Customer_Loyalty =2,
            Staff_Template =3,
            Quote_Template = 4
        }

        public enum ScreenType
        {
            /// <summary>
            /// StringEnum.GetStringValue reads this text. Each string here equals its member name,
            /// so it matches ToString for these values.
            /// </summary>
            [StringValue("Sales")]
            Sales = 1,
            [StringValue("ConvertToSales")]
            ConvertToSales = 2,
            [StringValue("Stock")]
            Stock = 3,
            [StringValue("UserMaintenance")]
            UserMaintenance = 4,
            [StringValue("ProductMaintenance")]
            ProductMaintenance = 5,
            [StringValue("PaymentMaintenance")]
            PaymentMaintenance = 6,
            [StringValue("CustomerMaintenance")]
            CustomerMaintenance = 7,
            [StringValue("BranchMaintenance")]
            BranchMaintenance = 8,
            [StringValue("ReferenceMaintenance")]
            ReferenceMaintenance = 9,
            [StringValue("PrintConfiguration")]
            PrintConfiguration = 10
        }

        public enum TimesheetReferenceStaus
        {
            AddNew = 1,
            Edit = 2
        }

        public enum QuoteStatus
        {
            /// <summary>
            /// Starts at 0 like SaleInvoiceStatus but has no None member, so a default QuoteStatus
            /// is Open.
            /// </summary>
            Open = 0,
            OnHold = 1,
            Approved_For_Convert_To_Sale = 2,
            Rejected = 3,
            Lost = 4,
            Expired = 5,
            Closed = 6

        }
    }
}
