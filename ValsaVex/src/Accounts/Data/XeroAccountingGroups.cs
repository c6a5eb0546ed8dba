/*
 * Maps a row of the tblXeroAccountingGroup table for LINQ to SQL and adds static builders for
 * query expressions. Save inserts the object when its id is still 0, then submits the context's
 * changes. The predicate compares names without regard to case or outer spaces.
 */
using System;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

using ValsaVex.Db;

namespace ValsaVex.Accounts.Data
{
    [Table(Name = "tblXeroAccountingGroup")]
    public class XeroAccountingGroups : DataManager
    {
        /// <summary>
        /// The database assigns this key, so it stays 0 until the first Save submits the insert;
        /// Save relies on that 0 to tell a new row from a stored one.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int XeroGroupId
        {
            get;
            set;
        }

        [Column(Name = "groupName", DbType = "nvarchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string GroupName
        {
            get;
            set;
        }

        [Column(Name = "xeroSession", DbType = "nvarchar(MAX) NULL", UpdateCheck = UpdateCheck.Never)]
        public string XeroSession
        {
            get;
            set;
        }

        [Column(Name = "jobUID", DbType = "nvarchar(MAX) NULL", UpdateCheck = UpdateCheck.Never)]
        public string JobUID
        {
            get;
            set;
        }

        [Column(Name = "categoryUID", DbType = "nvarchar(MAX) NULL", UpdateCheck = UpdateCheck.Never)]
        public string CategoryUID
        {
            get;
            set;
        }

        [Column(Name = "companyUID", DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string CompanyUID
        {
            get;
            set;
        }

        public void Save()
        {
            CpContext db = ClientContext;

            // A row with a nonzero id is not inserted again; SubmitChanges then sends whatever
            // changes the context is tracking.
            if (XeroGroupId == 0)
            {
                db.XeroAccountingGroups.InsertOnSubmit(this);
            }

            db.SubmitChanges();
        }
    }

    public class XeroAccountingGroupsPredicate
    {
        public static Expression<Func<XeroAccountingGroups, bool>> GroupNameIs(string name)
        {
            // Both sides are trimmed and lowercased, so the name "Sales " matches a stored "
            // SALES".
            name = name.TrimAndLower();
            return d => d.GroupName.Trim().ToLower() == name;
        }
    }

    public class XeroAccountingGroupsSelector
    {
        public static Expression<Func<XeroAccountingGroups, string>> GetName()
        {
            return d => d.GroupName;
        }
    }

}
