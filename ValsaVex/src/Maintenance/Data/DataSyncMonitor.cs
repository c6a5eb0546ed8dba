/*
 * Maps tblDataSyncMonitor rows and converts fetched rows into DataSyncMonitorEntity objects; each
 * row records an area, a device id and when that device last synced. DataSyncMonitorPredicate
 * supplies expression trees that a LINQ to SQL query can translate into filters by area, device id
 * or sync-date range. ParseList then copies the fetched rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name="tblDataSyncMonitor")]
    public class DataSyncMonitor
    {
        [Column(Name = "Code", DbType = "int identity(1,1) not null", UpdateCheck = UpdateCheck.Always, IsPrimaryKey = true, IsDbGenerated = true)]
        public int Code { get; set; }

        [Column(Name = "Area", DbType = "nvarchar(max) not null ", UpdateCheck = UpdateCheck.Never)]
        public string Area { get; set; }

        [Column(Name = "DeviceId", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string DeviceId { get; set; }

        [Column(Name = "LastSyncDate", DbType = "datetime not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime LastSyncDate { get; set; }

        /// <summary>
        /// The property name differs from the mapped column: LastSyncDateUTC reads and writes
        /// ModifiedDateUTC.
        /// </summary>
        [Column(Name = "ModifiedDateUTC", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset LastSyncDateUTC { get; set; }

    }

    public class DataSyncMonitorEntity
    {
        public int Code { get; set; }
        
        public string DeviceName { get; set; }
        
        public string Area { get; set; }

        public string DeviceId { get; set; }

        public DateTime LastSyncDate { get; set; }        
    }

    public static class DataSyncMonitorHelper
    {
        /// <summary>
        /// This extension method copies each row field by field. DeviceName is set to an empty
        /// string because the table has no such column. A null list makes Select throw
        /// ArgumentNullException.
        /// </summary>
        public static List<DataSyncMonitorEntity> ParseList(this List<DataSyncMonitor> deviceList)
        {
            return deviceList.Select(ditem => new DataSyncMonitorEntity() { Area = ditem.Area, Code = ditem.Code, DeviceId = ditem.DeviceId, DeviceName = string.Empty, LastSyncDate = ditem.LastSyncDate }).ToList();
        }
    }

    class DataSyncMonitorPredicate
    {
        public static System.Linq.Expressions.Expression<Func<DataSyncMonitor, bool>> isScope(string scope)
        {
            // Both sides are trimmed and lower-cased, so a scope of " POS " matches a stored Area
            // of "pos".
            return (System.Linq.Expressions.Expression<Func<DataSyncMonitor, bool>>)((i) => i.Area.Trim().ToLower() == scope.Trim().ToLower());
        }

        public static System.Linq.Expressions.Expression<Func<DataSyncMonitor, bool>> isDeviceId(string deviceidentification)
        {
            // Only case is ignored here, not surrounding spaces, so "ABC " does not match "abc".
            return (System.Linq.Expressions.Expression<Func<DataSyncMonitor, bool>>)((o) => o.DeviceId.ToLower() == deviceidentification.ToLower());
        }

        public static System.Linq.Expressions.Expression<Func<DataSyncMonitor, bool>> isDateBetween(DateTime startdate,DateTime enddate)
        {
            // The range is inclusive at both ends, so a row synced exactly at enddate is returned.
            return (System.Linq.Expressions.Expression<Func<DataSyncMonitor, bool>>)((l) => l.LastSyncDate >= startdate && l.LastSyncDate <= enddate);
        }
    }
}
