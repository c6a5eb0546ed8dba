/*
 * Holds a barcode, a non-stock flag and a quantity as settable properties.
 */
namespace ValsaVex.Data
{
  public class NoneStockServiceList
  {
    public string BarCode { get; set; }

    public bool NoneStock { get; set; }

    public int Qty { get; set; }
  }
}
