/*
 * Plain holder that pairs a product code tag with a price code tag.
 */
namespace ValsaVex.Tool
{
    public class ProductCodeHolder
    {
        public string ProductCodeTag { get; set; }
        public string PriceCodeTag { get; set; }
    }
}
