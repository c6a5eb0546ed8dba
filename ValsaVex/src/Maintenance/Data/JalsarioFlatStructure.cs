/*
 * Maps rows of the tblPhoneAccessoryOrderImportTemplate table, where every imported field is
 * stored as text. The shipping quantity is the one field turned into a number: LINQ to SQL reads
 * and writes it through a private text property, while callers use the integer ShippingQty, which
 * has no column of its own.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "tblPhoneAccessoryOrderImportTemplate")]
    public class JalsarioFlatStructure
    {

        [Column(Name = "[ID]", IsPrimaryKey = true, IsDbGenerated = true)]
        public int ID { get; set; }

        [Column(Name = "LoginCode", DbType = "nvarchar(50)", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode { get; set; }

        [Column(Name = "BranchCode", DbType = "nvarchar(50)", UpdateCheck = UpdateCheck.Never)]
        public string BranchCode { get; set; }

        [Column(Name = "SupplierName", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string SupplierName { get; set; }

        [Column(Name = "Cust Po Number", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string PONumber { get; set; }

        [Column(Name = "Item", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string ProductCode { get; set; }

        [Column(Name = "Item Description", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string ItemDescription { get; set; }

        /// <summary>
        /// Private, so only LINQ to SQL uses it; loading a row pushes the column text through the
        /// setter, and saving reads it back through the getter as digits.
        /// </summary>
        [Column(Name = "Ship Qty", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        private string ShippingQtyText
        {
            get { return ShippingQty.ToString(); }
            set
            {
                // Text that does not parse as an int, including null or "12.5", becomes 0, while
                // "12" becomes 12; the original text is not kept.
                int qty;
                ShippingQty = int.TryParse(value, out qty) ? qty : 0;
            }
        }

        public int ShippingQty  { get; set; }

        [Column(Name = "Unit Price", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string UnitPrice { get; set; }

        [Column(Name = "Serial Number", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string SerialNumber { get; set; }

    }
}
