// A caller's program (README: "Using the library from your own program"): adds a branch and two
// products, sells both on one invoice and reads the sale back, through the library's entry classes.
using System;
using System.Collections.Generic;
using ValsaVex.Data;
using ValsaVex.Inventory;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance;
using ValsaVex.Sales;
using ValsaVex.Sales.Entity;

public static class Sale
{
    public static void Main()
    {
        var code = new Random().Next(1000, 30000).ToString();
        var branch = new MaintenanceManager().AddNewBranchInformation(new SalesRepList { PCode = code, Name = "Shop " + code, Discontinued = true, DtFmt = "dd/mm/yyyy" });

        new InventoryDataManager("me").CatalogueListAddNewEntries(new List<AccTypeList>
        {
            new AccTypeList { AccBarcode = "CASE" + code, Type = "Phone case", Description = "Phone case", AccSalePrice = 29.95m, AccPurchPrice = 3.10m, Gst = 10m, ProdGroupId = "" },
            new AccTypeList { AccBarcode = "CABLE" + code, Type = "USB cable", Description = "USB cable", AccSalePrice = 12m, AccPurchPrice = 2m, Gst = 10m, ProdGroupId = "" }
        });

        var sales = new SalesManager("me", branch.PCode, "Sales");
        var number = sales.CreateSalesInvoiceWithItemsV2(new SalesControlEntity
        {
            BranchCode = branch.PCode, SaleLocation = branch.Name, SaleDate = DateTime.Now, SalesRep = "me", CreatedBy = "me",
            NotesInv = "", InternalRef = "", InvStatus = 2, Tillid = 1, TotalSalePrice = 41.95m, TotalTaxAmount = 3.81m,
            SaleDetails = new List<SaleDetailsEntity> { Line(branch.PCode, "CASE" + code, "Phone case", 29.95m), Line(branch.PCode, "CABLE" + code, "USB cable", 12m) }
        });

        var sale = sales.GetSalesBySalesInvoiceNumber(number);
        Console.WriteLine("Invoice {0} at {1}: {2:0.00} (tax {3:0.00})", sale.Invoice, sale.SaleLocation, sale.TotalSalePrice, sale.TotalTaxAmount);
        foreach (var line in sale.SaleDetails)
            Console.WriteLine("  {0,-12} {1,-12} {2,8:0.00}", line.Barcode, line.ProductDescription, line.SalePrice);
    }

    static SaleDetailsEntity Line(string branchCode, string barcode, string name, decimal price)
    {
        return new SaleDetailsEntity
        {
            Barcode = barcode, ProductCode = barcode, ProductDescription = name, IsProductSale = true, ItemNote = "", SupplierName = "",
            SalePrice = price, BranchCode = branchCode, SalesTax = 10m, Gst = 10m, MeasuredQty = 1, IsDocketPrinted = false
        };
    }
}
