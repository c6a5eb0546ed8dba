/*
 * Holds one payment term: id, name, optional Days and Months offsets and an optional target
 * DayOfMonth.
 */
using ValsaVex.Db;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Maintenance
{
    public class PaymentTerm
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public short? Days { get; set; }
        public short? Months { get; set; }
        public short? DayOfMonth { get; set; }
    }
}
