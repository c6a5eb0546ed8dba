using System;
using System.Collections.Generic;

namespace ValsaVex.CardFile
{
    [Serializable]
    public class CustomerLoyalty
    {
        /// <summary>
        /// Both dictionaries start empty, so a new instance has non-null Qty and Price until a
        /// setter replaces them.
        /// </summary>
        public CustomerLoyalty()
        {
            Qty = new Dictionary<string, int>();
            Price = new Dictionary<string, decimal>();
        }

        public CustomerLoyalty(string id):this()
        {
            Id = id;
        }

        public string Id { get; set; }

        /// <summary>
        /// N_Code as key and qty of item bought to earn loyalty points
        /// </summary>
        public Dictionary<string, int> Qty { get; set; }

        public Dictionary<string, decimal> Price { get; set; }
    }
}
