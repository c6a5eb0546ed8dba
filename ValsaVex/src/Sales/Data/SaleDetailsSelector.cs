/*
 * Turns a SaleDetails row into an InvoiceDetail whose Item is either a PhonePlanSale or a plain
 * ProductStock. CreateInvoiceDetailItem makes that choice. A plan sale wraps a PhonePlan (phone,
 * carrier and renumeration) together with the same kind of ProductStock a plain line gets.
 * ProductStock picks a phone or an accessory product and the matching serial. Stored integer
 * extract flags are cast to ExtractStatus throughout. The invoice number is exposed both as a
 * plain value and as an expression tree for queries.
 */
namespace ValsaVex.Sales.Data
{
    using System;
    using System.Linq.Expressions;
    using ValsaVex.Inventory;
    using ValsaVex.Maintenance;

    public class SaleDetailsSelector
    {
        public static InvoiceDetail CreateInvoiceDetail(SaleDetails data)
        {
            // The row is checked before any of its members are read for the detail or its item.
            data.ThrowIfNull<ArgumentNullException>("data");

            return new InvoiceDetail
            {
                Id = data.Code,
                Item = CreateInvoiceDetailItem(data),
                UnitPrice = data.SalePrice,
                TaxPercentage = data.SalesTax,
                PurchasePrice = data.PurchPrice,
                PurchaseTaxPercentage = data.Gst,
                Data = { data }
            };
        }

        static object CreateInvoiceDetailItem(SaleDetails data)
        {

            // The two tests differ. A PlanType of only spaces still selects the plan path because
            // it is tested with IsNullOrEmpty, while Carrier needs non-whitespace text.
            if (!string.IsNullOrEmpty(data.PlanType) ||
                !string.IsNullOrWhiteSpace(data.Carrier))
            {
                return CreatePhonePlanSale(data);
            }
            return CreateProductStock(data);
        }

        static PhonePlanSale CreatePhonePlanSale(SaleDetails data)
        {
            // A plan sale carries two statuses: ExtractStatus comes from CarrierExtractStatus and
            // SaleExtractStatus from the product flag. Its Item is a separate ProductStock built
            // from the same row.
            return new PhonePlanSale
            {
                Sim = data.Sim,
                MobileNumber = data.Mob,
                ActiveDate = data.ActiveDate,
                PhonePlan = CreatePhonePlan(data),
                Item = CreateProductStock(data),
                ExtractStatus = GetCarrierExtractionStatus(data),
                SaleExtractStatus = GetProductExtractionStatus(data)
            };
        }

        static PhoneCarrier CreatePhoneCarrier(SaleDetails data)
        {
            return new PhoneCarrier
            {
                Name = data.Carrier
            };
        }

        /// <summary>
        /// Phone is built from PhoneType even when PhoneType is blank, unlike in
        /// CreateProductStock, so a plan always has a Phone object.
        /// </summary>
        static PhonePlan CreatePhonePlan(SaleDetails data)
        {
            return new PhonePlan
            {
                Phone = CreatePhone(data),
                Carrier = CreatePhoneCarrier(data),
                Renumeration = CreatePhonePlanRenumeration(data)
            };
        }

        static ProductStock CreateProductStock(SaleDetails data)
        {
            Product product = null;
            string imei = string.Empty;

            // A non-blank PhoneType makes the stock a Phone with Imei as its serial. Otherwise it
            // is an accessory Product with AccSerial as its serial.
            if (!string.IsNullOrWhiteSpace(data.PhoneType))
            {
                product = CreatePhone(data);
                imei = data.Imei;
            }
            else
            {
                product = CreateProduct(data);
                imei = data.AccSerial;
            }

            return new ProductStock
            {
                Product = product,
                SerialNo = imei,
                ExtractStatus = GetProductExtractionStatus(data)
            };
        }

        /// <summary>
        /// Maps the fixed bonus, rebate and commission fields one to one, each with its received
        /// amount, date and extract status. The numbered add/deduct slots follow below.
        /// </summary>
        static PhonePlanRenumeration CreatePhonePlanRenumeration(SaleDetails data)
        {
            data.ThrowIfNull<ArgumentNullException>("data");

            PhonePlanRenumeration result = new PhonePlanRenumeration
            {
                Bonus1 = data.Bonus1,
                ReceivedBonus1 = data.BonusRecAmt1,
                ReceivedBonus1Date = data.Bonus1ReceiveDate,
                ReceivedBonus1ExtractStatus = (ExtractStatus)data.IsBonus1RecAmtExtracted,
                Bonus2 = data.Bonus2,
                ReceivedBonus2 = data.BonusRecAmt2,
                ReceivedBonus2Date = data.Bonus2ReceiveDate,
                ReceivedBonus2ExtractStatus = (ExtractStatus)data.IsBonus2RecAmtExtracted,
                Rebate = data.Rebate,
                ReceivedRebate = data.RebateRecAmt,
                ReceivedRebateDate = data.RebateDate,
                ReceivedRebateExtractStatus = (ExtractStatus)data.IsRebateRecAmtExtracted,
                Commission = data.Commission,
                ReceivedCommission = data.CommRecAmt,
                ReceivedCommissionDate = data.CommDate,
                ReceivedCommissionExtractStatus = (ExtractStatus)data.IsCommissionRecAmtExtracted
            };

            // Each of the three add/deduct slots is added only when its AddDedRev flag is set and
            // it has a non-blank description or a nonzero amount. For example, with AddDedRev2
            // true, a blank AddDedDesc2 and AddDedAmt2 of 0, slot 2 is skipped. Others therefore
            // holds at most three entries, in slot order, with Id equal to the slot number.
            if (data.AddDedRev1 &&
                (!string.IsNullOrWhiteSpace(data.AddDedDesc1) || data.AddDedAmt1 != decimal.Zero))
            {
                OtherRenumeration other = new OtherRenumeration
                {
                    Id = 1,
                    Name = data.AddDedDesc1,
                    Amount = data.AddDedAmt1,
                    ReceivedAmount = data.AddDedRecAmt1,
                    ReceivedDate = data.AddDedDate1,
                    ReceivedExtractStatus = (ExtractStatus)data.IsAddDed1RecAmtExtracted
                };

                result.Others.Add(other);
            }

            if (data.AddDedRev2 &&
                (!string.IsNullOrWhiteSpace(data.AddDedDesc2) || data.AddDedAmt2 != decimal.Zero))
            {
                OtherRenumeration other = new OtherRenumeration
                {
                    Id = 2,
                    Name = data.AddDedDesc2,
                    Amount = data.AddDedAmt2,
                    ReceivedAmount = data.AddDedRecAmt2,
                    ReceivedDate = data.AddDedDate2,
                    ReceivedExtractStatus = (ExtractStatus)data.IsAddDed2RecAmtExtracted
                };

                result.Others.Add(other);
            }

            if (data.AddDedRev3 &&
                (!string.IsNullOrWhiteSpace(data.AddDedDesc3) || data.AddDedAmt3 != decimal.Zero))
            {
                OtherRenumeration other = new OtherRenumeration
                {
                    Id = 3,
                    Name = data.AddDedDesc3,
                    Amount = data.AddDedAmt3,
                    ReceivedAmount = data.AddDedRecAmt3,
                    ReceivedDate = data.AddDedDate3,
                    ReceivedExtractStatus = (ExtractStatus)data.IsAddDed3RecAmtExtracted
                };

                result.Others.Add(other);
            }

            return result;
        }

        static Product CreateProduct(SaleDetails data)
        {
            // The account reference travels in a category object so the product can be grouped by
            // account.
            return new Product
            {
                Code = data.AccBarcode,
                Name = data.AccDesc,
                Category = new ProductCategory
                {
                    AccountReference = data.AccountRef
                }
            };
        }

        static Phone CreatePhone(SaleDetails data)
        {
            return new Phone
            {
                Name = data.PhoneType
            };
        }

        static ExtractStatus GetCarrierExtractionStatus(SaleDetails data)
        {
            data.ThrowIfNull<ArgumentNullException>("data");
            // The cast does not check that the integer is a defined ExtractStatus member, so any
            // stored value passes through unchanged.
            return (ExtractStatus)data.CarrierExtractStatus;
        }

        public static int GetInvoiceNo(SaleDetails data)
        {
            return data.Invoice;
        }

        /// <summary>
        /// Unlike GetInvoiceNo, this returns an expression tree, so a query provider can translate
        /// it instead of running it in memory.
        /// </summary>
        public static Expression<Func<SaleDetails, int>> GetInvoiceNumber()
        {
            return (SaleDetails d) => d.Invoice;
        }

        static ExtractStatus GetProductExtractionStatus(SaleDetails data)
        {
            data.ThrowIfNull<ArgumentNullException>("data");
            return (ExtractStatus)data.SaleExtractStatus;
        }
    }
}
