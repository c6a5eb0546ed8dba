/*
 * Immutable pair of a month count and a day, with the day defaulting to zero when only months are
 * given.
 */
namespace ValsaVex
{
    public class MonthSpan
    {
        int day;
        int months;

        public MonthSpan(int months)
            : this(months, 0)
        { }

        public MonthSpan(int months, int day)
        {
            this.months = months;
            this.day = day;
        }

        public int Day
        {
            get
            {
                return day;
            }
        }

        public int Months { get { return months; } }
    }
}
