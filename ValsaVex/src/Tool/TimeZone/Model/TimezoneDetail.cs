/*
 * Plain copy of the TimeZoneInfo values TimezoneService returns; BaseUtcOffset is the standard UTC
 * offset without daylight saving.
 */
using System;

namespace ValsaVex.Tool.TimeZone.Model
{
    public class TimezoneDetail
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string DaylightName { get; set; }
        public string StandardName { get; set; }
        public TimeSpan BaseUtcOffset { get; set; }
        public bool SupportsDaylightSavingTime { get; set; }
    }
}
