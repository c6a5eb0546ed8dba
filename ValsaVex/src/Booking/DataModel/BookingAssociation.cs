/*
 * Pairs one resource header with its items. _resourcelist can be null when the header has no
 * items.
 */
using System.Collections.Generic;
using ValsaVex.Db;
using ValsaVex.Booking.Data;


namespace ValsaVex.Booking.DataModel
{
    public class BookingAssociation
    {
        public TblResourceHeader _resourceheader;
        public List<TblResource> _resourcelist;


    }
}
