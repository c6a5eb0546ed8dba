/*
 * Plain timesheet object with no mapping attributes, so no data context loads or saves it
 * directly. It mirrors the columns of the mapped TimeSheet in ValsaVex.Timesheet.Data and adds
 * Status and TimeWorked, which have no column there. Any copy between the two types must set those
 * two separately. TimeSheetManager returns it from the scan, dashlet and summary calls.
 */
using System;

namespace ValsaVex.Timesheet.Entity
{
    public class TimeSheet
    {
        public int ID { get; set; }
        /// <summary>
        /// The date and times are nullable, so an entry may lack a start or end time, and callers
        /// must check HasValue before using them.
        /// </summary>
        public DateTime? TSDate { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// Lunch is a plain short, so a missing value reads as 0.
        /// </summary>
        public short Lunch { get; set; }

        public bool Verified { get; set; }

        public DateTime? VerifiedDate { get; set; }
        public string VerifiedBy { get; set; }


        public string Branch { get; set; }
        public string Employee { get; set; }
        public string TSCat { get; set; }
        public int? TSCatID { get; set; }
        public int? EmpID { get; set; }
        /// <summary>
        /// PayRate and TotAmt use decimal to match the money columns, so amounts keep exact cents.
        /// </summary>
        public decimal? PayRate { get; set; }
        public decimal? TotAmt { get; set; }
        public bool? isExtracted { get; set; }
        //status value of the entry: either invalid or inconsistent, that needs to be verified
        public string Status { get; set; }

        //additional notes of the entry
        public string Notes { get; set; }
        public string InGeoAddress { set; get; }
        /// <summary>
        /// Gets or sets the out geo address.
        /// </summary>
        /// <value>
        /// The out geo address.
        /// </value>
        public string OutGeoAddress { set; get; }
        /// <summary>
        /// Gets or sets the in latitude.
        /// </summary>
        /// <value>
        /// The in latitude.
        /// </value>
        public float InLatitude { get; set; }
        /// <summary>
        /// Gets or sets the in longitude.
        /// </summary>
        /// <value>
        /// The in longitude.
        /// </value>
        public float InLongitude { get; set; }
        /// <summary>
        /// Gets or sets the out latitude.
        /// </summary>
        /// <value>
        /// The out latitude.
        /// </value>
        public float OutLatitude { get; set; }
        /// <summary>
        /// Gets or sets the out longitude.
        /// </summary>
        /// <value>
        /// The out longitude.
        /// </value>
        public float OutLongitude { get; set; }
        // ExtraFields: OutImgLocation
        public string OutImageLocation { set; get; }
        // ExtraFields: InImgLocation
        public string InImageLocation { set; get; }
        //to get the Time worekd working hours for current duration
        public double? TimeWorked { get; set; }
        // Timesheet: Insert reference type to timesheet
        /// <summary>
        /// Gets the type of the reference.
        /// </summary>
        /// <value>
        /// The type of the reference.
        /// </value>
        public string ReferenceType { get; set; }
    }
}
