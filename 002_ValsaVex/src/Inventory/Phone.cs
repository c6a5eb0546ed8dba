using System;

using ValsaVex.Communication;

using ValsaVex.Database;

using ValsaVex.Communication.Serialization;

using ValsaVex.Inventory.Data;

using ValsaVex.Stores;

namespace ValsaVex.Inventory
{
    /// <summary>
    /// The attribute is repeated here because Product's Serializable marking does not pass to
    /// subclasses.
    /// </summary>
    [Serializable()]

    public class Phone : Product
    {
        public Phone () : base()
        {
        }
    }
}
