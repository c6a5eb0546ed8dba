/*
 * LINQ to SQL mapping for the ScreenSecurity table. Each row identifies a screen function and
 * carries its description, ordering, parent and alias references, and applicability data. Every
 * column except the key uses UpdateCheck.Never, so updates skip concurrency comparison for them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace ValsaVex.Security.Data
{
	[Table(Name = "ScreenSecurity")]
	public class ScreenSecurity
	{
        /// <summary>
        /// The database generates the key on insert, and LINQ to SQL copies it back into Id after
        /// SubmitChanges.
        /// </summary>
        [Column(Name = "ID", IsPrimaryKey = true, DbType = "int IDENTITY(1,1) NOT NULL",IsDbGenerated = true)]
        public int Id { get; set; }
		
        /// <summary>
        /// The property name differs from the column name. Queries written in C# use ScreenFrom,
        /// while the SQL uses ScreenForm.
        /// </summary>
        [Column(Name = "ScreenForm", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string ScreenFrom { get; set; }

        [Column(Name = "Function", DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)] 
        public int Function { get; set; }

        [Column(Name = "Description", DbType = "nvarchar (100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Description { get; set; }

        [Column(Name = "MigrateFrom", DbType = "nvarchar (20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string MigrateFrom { get; set; }

        [Column(Name = "DisableDisplay", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool? DisableDisplay { get; set; } //do not display 

        /// <summary>
        /// OrderingID, ParentFunc and AliasFunc are NOT NULL ints, so a new row without explicit
        /// values stores 0 in them.
        /// </summary>
        [Column(Name = "OrderingID", DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int OrderingID { get; set; }

        [Column(Name = "ParentPage", DbType = "nvarchar (50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ParentPage { get; set; }

        [Column(Name = "ParentFunc", DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int ParentFunc { get; set; }

        [Column(Name = "AliasPage", DbType = "nvarchar (50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string AliasPage { get; set; }

        [Column(Name = "AliasFunc", DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int AliasFunc { get; set; }

        /// <summary>
        /// This free-text column holds up to 1024 characters and may be null.
        /// </summary>
        [Column(Name = "NotAppliesTo", DbType = "nvarchar (1024) NULL", UpdateCheck = UpdateCheck.Never)]
        public string NotAppliesTo { get; set; }

        [Column(Name = "Test", DbType = "bit NULL", UpdateCheck = UpdateCheck.Never)]
        public bool? Test { get; set; }

        [Column(Name = "secNumber", DbType = "nvarchar (50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string secNumber { get; set; }

        [Column(Name = "dateAdded", DbType = "datetime NULL", UpdateCheck = UpdateCheck.Never)]
        public DateTime? dateAdded { get; set; }

        [Column(Name = "resource", DbType = "nvarchar (100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string resource { get; set; }

        [Column(Name = "LoginCode", DbType = "nvarchar (50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode { get; set; }

        /// <summary>
        /// This is the only non-Unicode string column here, limited to 10 characters.
        /// </summary>
        [Column(Name = "IndustryCode", DbType = "varchar (10) NULL", UpdateCheck = UpdateCheck.Never)]
        public string IndustryCode { get; set; }
	}
}
