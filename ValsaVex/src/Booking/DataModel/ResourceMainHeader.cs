/*
 * Plain header model with no mapping attributes. BookingManager hands it whole to the data manager
 * for header name checks and edits.
 */
using System;
using ValsaVex.Booking.Data;
using ValsaVex.Db;

namespace ValsaVex.Booking.DataModel
{
    public class ResourceMainHeader

    {
        public int Code { get; set; }
        public string HeaderName { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public int Status { get; set; }
        public bool DocketPrint { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? LastUpdated { get; set; }
    }
}
