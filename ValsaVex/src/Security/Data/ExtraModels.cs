/*
 * Maps two SQL Server tables to classes for LINQ to SQL: one holds application-wide setting rows,
 * the other holds online payment provider records with optional surcharge details. Each Column
 * attribute names the database column and carries the DbType text that DataContext.CreateDatabase
 * uses when it builds the schema.
 */
using System.Data.Linq.Mapping;


namespace ValsaVex.Security.Data
{
     [Table (Name="tblApplicationGlobalSettings")]
     public class GloabalApplicationSettings
     {
         /// <summary>
         /// IsDbGenerated makes LINQ to SQL leave Id out of inserts and read the identity value
         /// back after SubmitChanges.
         /// </summary>
         [Column(Name = "Id",
         DbType = "int not null identity(1,1) primary key",
         IsDbGenerated = true)]
         public int Id { get; set; }

         /// <summary>
         /// UpdateCheck.Never keeps this column out of optimistic concurrency checks, so an update
         /// does not fail when another writer changed it first; the same holds for every column
         /// below.
         /// </summary>
         [Column(Name = "Name",
         DbType = "nvarchar(max) not null",
         UpdateCheck = UpdateCheck.Never)]
         public string Name { get; set; }

         [Column(Name = "Description",
         DbType = "nvarchar(max) not null",
         UpdateCheck = UpdateCheck.Never)]
         public string Description { get; set; }


         [Column(Name = "Link",
         DbType = "nvarchar(max) not null",
         UpdateCheck = UpdateCheck.Never)]
         public string Link { get; set; }


         [Column(Name = "PublicUse",
           DbType = "bit not null default(0)",
           UpdateCheck = UpdateCheck.Never)]
         public bool PublicUse { get; set; }

     }

     [Table(Name = "tblOnlinePaymentProviders")]
     public class OnlinePaymentProviders
     {
         /// <summary>
         /// IsPrimaryKey lets the DataContext track and update each provider row by this Id.
         /// </summary>
         [Column(Name = "Id",
            DbType = "int IDENTITY(1,1) NOT NULL",
            IsPrimaryKey = true, IsDbGenerated = true)]
         public int Id { get; set; }

         [Column(Name = "SystemType",
         DbType = "nvarchar(max) not null",
         UpdateCheck = UpdateCheck.Never)]
         public string SystemType { get; set; }

         [Column(Name = "Name",
              DbType = "nvarchar(255) NOT NULL",
              UpdateCheck = UpdateCheck.Never)]
         public string Name { get; set; }

         [Column(Name = "Key1",
              DbType = "nvarchar(max) NOT NULL",
              UpdateCheck = UpdateCheck.Never)]
         public string Key1 { get; set; }

         [Column(Name = "Key2",
              DbType = "nvarchar(max) NULL",
              UpdateCheck = UpdateCheck.Never)]
         public string Key2 { get; set; }

         [Column(Name = "Currency",
              DbType = "nvarchar(50) NULL",
              UpdateCheck = UpdateCheck.Never)]
         public string Currency { get; set; }

         /// <summary>
         /// The nullable bool matches the nullable bit column, so null means no value was stored,
         /// which is distinct from false.
         /// </summary>
         [Column(Name = "IsCompany",
            DbType = "bit NULL",
            UpdateCheck = UpdateCheck.Never)]
         public bool? IsCompany { get; set; }

         [Column(Name = "SurchargeActive",
            DbType = "bit NULL",
            UpdateCheck = UpdateCheck.Never)]
         public bool? SurchargeActive { get; set; }

         [Column(Name = "SurchargeBarcode",
            DbType = "nvarchar(200) NULL",
            UpdateCheck = UpdateCheck.Never)]
         public string SurchargeBarcode { get; set; }

         [Column(Name = "SurchargeType",
            DbType = "nvarchar(50) NULL",
            UpdateCheck = UpdateCheck.Never)]
         public string SurchargeType { get; set; }

         /// <summary>
         /// decimal(19,6) keeps six digits after the point and up to thirteen before it, so 1.5 is
         /// stored as 1.500000.
         /// </summary>
         [Column(Name = "SurchargeRate",
            DbType = "decimal(19,6) NULL",
            UpdateCheck = UpdateCheck.Never)]
         public decimal? SurchargeRate { get; set; }

         /// <summary>
         /// The column is declared not null, so unlike the surcharge fields above it must always
         /// hold a string.
         /// </summary>
         [Column(Name = "AccessUrl",
           DbType = "nvarchar(200) not null default('')",
           UpdateCheck = UpdateCheck.Never)]
           public string AccessUrl { get; set; }
     }
  
}
