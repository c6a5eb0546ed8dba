/*
 * Maps tblXeroTimeSheetCategories rows, each linking a timesheet category to a Xero earnings rate
 * ID and name for a group. Rows are saved or deleted through DataManager's ClientContext.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.External.XeroNew.Data
{
    [Table(Name = "tblXeroTimeSheetCategories")]
    public class XeroTimeSheetCategories : DataManager
    {
        [Column(Name = "ID", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int ID { get; set; }
        [Column(Name = "TSCat", DbType = "nvarchar(60)", UpdateCheck = UpdateCheck.Never)]
        public string TimeSheetCategory { get; set; }
        /// <summary>
        /// Unlike the ID and category, the rate and group columns keep LINQ to SQL's default update
        /// check, so an update compares their original values.
        /// </summary>
        [Column(Name = "xeroEarningsRateID", DbType = "nvarchar(100) NULL")]
        public string EarningsRateID { get; set; }
        [Column(Name = "xeroEarningsRateName", DbType = "nvarchar(1000) null")]
        public string EarningsRateName { get; set; }
        [Column(Name = "xeroGroupName", DbType = "nvarchar(500) NULL")]
        public string GroupName { get; set; }

        public void Save()
        {
            var context = ClientContext;
            // An ID of 0 means the row has no database identity yet, so it is queued for insert.
            // Otherwise SubmitChanges writes whatever changes the context is tracking.
            if (ID == 0)
            {
                context.XeroTimeSheetCategories.InsertOnSubmit(this);
            }
            context.SubmitChanges();
        }

        public void Delete()
        {
            var context = ClientContext;
            context.XeroTimeSheetCategories.DeleteOnSubmit(this);
            context.SubmitChanges();
        }
    }
}
