/*
 * Maps one row of the PlanTemplateImport table to an object through LINQ to SQL attributes, so a
 * DataContext can query, insert and update these rows without hand-written SQL. Each property is
 * bound to the column named in its Column attribute. The DbType strings give the column's type,
 * length and nullability. The class holds no logic. Every column is marked
 * UpdateCheck.WhenChanged, so on update a column joins the optimistic concurrency check only when
 * its value has been changed.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.PlanTemplateImport
{
	[Table(Name="PlanTemplateImport")]
	public class PlanTemplateImport
    {
        /// <summary>
        /// The database assigns ID on insert and LINQ to SQL reads it back after SubmitChanges, so
        /// a new object starts with ID 0. As primary key, ID is what identifies the row when it is
        /// updated.
        /// </summary>
        [Column(Name = "ID", DbType = "int NOT NULL", IsDbGenerated = true, IsPrimaryKey = true,UpdateCheck = UpdateCheck.WhenChanged)]
        public int ID
        {
            get;
            set;
        }
        [Column(Name = "CODE", DbType = "nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string CODE
        {
            get;
            set;
        }
        [Column(Name = "MEANING", DbType = "nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string MEANING
        {
            get;
            set;
        }
        [Column(Name = "DESCRIPTION", DbType = "nvarchar(250) NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string DESCRIPTION
        {
            get;
            set;
        }
        [Column(Name="TAG",DbType="nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string TAG
        {
            get;
            set;
        }
        [Column(Name="ENABLED",DbType="bit NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public bool ENABLED
        {
            get;
            set;
        }
        /// <summary>
        /// STARTDATE must be set before insert. An unset DateTime is year 1, which lies outside the
        /// SQL datetime range, so the insert fails. The same holds for CreateDate and
        /// LastModifiedDate.
        /// </summary>
        [Column(Name="STARTDATE",DbType="datetime NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public DateTime STARTDATE
        {
            get;
            set;
        }
        /// <summary>
        /// Unlike STARTDATE, ENDDATE maps to a nullable column, so the property is DateTime? and
        /// null is written as NULL.
        /// </summary>
        [Column(Name="ENDDATE",DbType="datetime  NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public DateTime? ENDDATE
        {
            get;
            set;
        }
        /// <summary>
        /// The money column maps to decimal, which keeps amounts exact rather than rounding them as
        /// a float would.
        /// </summary>
        [Column(Name="ATTRIBUTE1",DbType="money NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public decimal ATTRIBUTE1
        {
            get;
            set;
        }
        [Column(Name="ATTRIBUTE2",DbType="nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string ATTRIBUTE2
        {
            get;
            set;
        }
        [Column(Name="ATTRIBUTE3",DbType="nvarchar(20) NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string ATTRIBUTE3
        {
            get;
            set;
        }
        [Column(Name="ATTRIBUTE4",DbType="nvarchar(50) NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string ATTRIBUTE4
        {
            get;
            set;
        }
        [Column(Name="ATTRIBUTE5",DbType="nvarchar(100) NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string ATTRIBUTE5
        {
            get;
            set;
        }
		[Column(Name="ATTRIBUTE8",DbType="nvarchar(100) NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string ATTRIBUTE8
        {
            get;
            set;
        }
		[Column(Name="ATTRIBUTE9",DbType="nvarchar(100) NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string ATTRIBUTE9
        {
            get;
            set;
        }
        [Column(Name="CreateDate",DbType="datetime NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public DateTime CreateDate
        {
            get;
            set;
        }
        [Column(Name="LastModifiedDate",DbType="datetime NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public DateTime LastModifiedDate
        {
            get;
            set;
        }
        [Column(Name="LastModifiedUser",DbType="nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string LastModifiedUser
        {
            get;
            set;
        }
        [Column(Name="Actived",DbType="bit NOT NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public bool Actived
        {
            get;
            set;
        }

    }
}
