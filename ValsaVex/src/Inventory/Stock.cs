/*
 * Base type for stock items read from the Stocks table, with Parse choosing the concrete type. A
 * row with a non-empty IMEI becomes a PhoneStock whose SerialNo is the IMEI and whose name comes
 * from PhType, with no barcode. Every other row becomes a ProductStock named from AccType and
 * carrying its barcode and serial number. Both take Id from StockId and SalePrice from PriceRrp.
 */
namespace ValsaVex.Inventory
{
    using System;
    using ValsaVex.Inventory.Data;

    [Serializable]
    public abstract class Stock
    {
        #region Properties
        public int Id { get; set; }
        public string Barcode { get; set; }
        public string SerialNo { get; set; }
        public string Name { get; set; }
        public decimal SalePrice { get; set; }
        #endregion

        #region Static
        public static Stock Parse(Stocks data)
        {
            data.ThrowIfNull<ArgumentNullException>("data");

            // An empty IMEI counts as absent, the same as null, so such rows become ProductStock.
            if (!string.IsNullOrEmpty(data.Imei))
            {
                PhoneStock phone = new PhoneStock
                {
                    Id = data.StockId,
                    Name = data.PhType,
                    SerialNo = data.Imei,
                    SalePrice = data.PriceRrp
                };
                return phone;
            }

            ProductStock product = new ProductStock
            {
                Id = data.StockId,
                Barcode = data.AccBarcode,
                Name = data.AccType,
                SerialNo = data.SerialNo,
                SalePrice = data.PriceRrp
            };
            return product;
        }
        #endregion
    }
}
