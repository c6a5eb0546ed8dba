/*
 * Reads time zones from the operating system's zone list and compares them with Melbourne, whose
 * zone id is fixed below. The Melbourne properties and FindDiffInHoursWithMelbourne look the zone
 * up by id on every call, so an unknown id throws TimeZoneNotFoundException rather than returning
 * null.
 */
using ValsaVex.Tool.TimeZone.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValsaVex.Tool.TimeZone
{
    public class TimezoneService
    {
        public const string MelbourneTimeZoneId = "AUS Eastern Standard Time";
        public static TimezoneDetail MelbourneTimezone
        {
            get 
            {
                var timeZone = TimeZoneInfo.FindSystemTimeZoneById(MelbourneTimeZoneId);
                return new TimezoneDetail()
                {
                    Id = timeZone.Id,
                    StandardName = timeZone.StandardName,
                    SupportsDaylightSavingTime = timeZone.SupportsDaylightSavingTime,
                    DaylightName = timeZone.DaylightName,
                    DisplayName = timeZone.DisplayName,
                    BaseUtcOffset = timeZone.BaseUtcOffset
                };
            }
        }

        public static TimeZoneInfo MelbourneTimezoneInfo
        {
            get
            {
                return TimeZoneInfo.FindSystemTimeZoneById(MelbourneTimeZoneId);
            }
        }

        /// <summary>
        /// Builds a new list from every zone the system reports, in the system's order.
        /// </summary>
        public static List<TimezoneDetail> GetTimezoneDetails()
        {
            return TimeZoneInfo.GetSystemTimeZones().Select(item => new TimezoneDetail
            {
                Id = item.Id,
                StandardName = item.StandardName,
                SupportsDaylightSavingTime = item.SupportsDaylightSavingTime,
                DaylightName = item.DaylightName,
                DisplayName = item.DisplayName,
                BaseUtcOffset = item.BaseUtcOffset
            }).ToList();
        }


        /// <summary>
        /// Id of the process's local zone, usable as the argument of FindDiffInHoursWithMelbourne.
        /// </summary>
        public static string GetLocalTimezoneId()
        {
            return TimeZoneInfo.Local.Id;
        }

        /// <summary>
        /// Returns the source offset minus Melbourne's offset at the current instant, so daylight
        /// saving on either side is included. Perth gives -2 hours in July and -3 in January;
        /// Adelaide gives -30 minutes, since the TimeSpan can hold part hours.
        /// </summary>
        public static TimeSpan FindDiffInHoursWithMelbourne(string sourceTimezoneId)
        {
            TimeZoneInfo sourceTimezone = TimeZoneInfo.FindSystemTimeZoneById(sourceTimezoneId);
            // Both offsets are taken at the same instant, so a daylight-saving change cannot fall
            // between them.
            var currentSystemTime = DateTimeOffset.UtcNow;
            TimeSpan sourceOffset = sourceTimezone.GetUtcOffset(currentSystemTime);
            TimeSpan melbourneOffset = MelbourneTimezoneInfo.GetUtcOffset(currentSystemTime);
            return sourceOffset - melbourneOffset;
        }
    }
}
