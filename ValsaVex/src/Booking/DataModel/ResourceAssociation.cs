/*
 * Carries a list of header-with-items pairs as one unit.
 */
using System.Collections.Generic;
using ValsaVex.Booking.Data;
using ValsaVex.Db;

namespace ValsaVex.Booking.DataModel
{
    public class ResourceAssociation
    {
        public List<BookingAssociation> _associationlist;
    }
}
