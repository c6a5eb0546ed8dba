/*
 * Serializable stock entry that extends Stock with the product it refers to and an extract status.
 */
using System;

namespace ValsaVex.Inventory
{
    [Serializable()]
    public class ProductStock:Stock
    {
        public Product Product
        {
            get;
            set;
        }

        public ExtractStatus ExtractStatus
        {
            get;
            set;
        }
    }
}
