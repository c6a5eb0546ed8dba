/*
 * Carries three settable string-to-decimal pairs and has no behavior of its own.
 */
using System.Collections.Generic;
using ValsaVex.Inventory;

namespace ValsaVex.Sales
{
    public class SalesRenumeration
    {
        /// <summary>
        /// An unset pair has a null key and a zero value, since KeyValuePair is a struct.
        /// </summary>
        public KeyValuePair<string, decimal> AddDed1 { get; set; }
        public KeyValuePair<string, decimal> AddDed2 { get; set; }
        public KeyValuePair<string, decimal> AddDed3 { get; set; }
    }
}
