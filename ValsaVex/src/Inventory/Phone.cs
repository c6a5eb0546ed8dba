/*
 * Serializable product type that adds nothing to its base Product.
 */
using System;




using ValsaVex.Inventory.Data;


namespace ValsaVex.Inventory
{
    [Serializable()]

    public class Phone : Product
    {
        public Phone () : base()
        {
        }
    }
}
