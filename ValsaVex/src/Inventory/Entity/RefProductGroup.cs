/*
 * Holds one product group's settings as plain properties, with no LINQ to SQL attributes.
 */
using System;

namespace ValsaVex.Inventory.Entity
{
    public class RefProductGroup
    {
        public string Cat0 { get; set; }
        public int GroupId { get; set; }
        public string ProdGroup { get; set; }
        public string BmpLogo { get; set; }
        public string Colour { get; set; }
        public bool EpayEnabled { get; set; }
        public bool IsBundle { get; set; }
        public string SpeedButtonRegion { get; set; }
        public decimal GST { get; set; }
        public string AccountRef { get; set; }
        public bool EpayGiftCardEnabled { get; set; }
        /// <summary>
        /// GiftCardEnabled is the only nullable flag here, so it can be unset as well as true or
        /// false.
        /// </summary>
        public bool? GiftCardEnabled { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public int MinQty { get; set; }
        public bool ReconcileIndicator { get; set; }
    }
}
