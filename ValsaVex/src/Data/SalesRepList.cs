/*
 * Maps one row of the SALESREPlist table to a SalesRepList object with LINQ to SQL, covering
 * address, contact, display settings, till numbering, invoice text and credential columns, plus a
 * deferred link to the matching BranchProfiles row. The ToBranch extension converts a loaded row
 * into a Branch by running the shared GetBranch projection from SalesRepListsSelector over a
 * one-item in-memory query. An object already in memory and a database query therefore produce
 * Branch values through the same field mapping.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ValsaVex.Inventory.Data;
using System.Collections.Generic;

namespace ValsaVex.Data
{
    [Table(Name = "SALESREPlist")]
    public class SalesRepList
    {
        /// <summary>
        /// Storage field for the BranchProfile association; LINQ to SQL fills it directly and loads
        /// the related entity when Entity is first read, if deferred loading is enabled on the data
        /// context.
        /// </summary>
        private EntityRef<BranchProfiles> branchProfile;

        [Column(DbType = "nvarchar(100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Address { get; set; }

        [Column(Name = "BranchLogoUploadListID", DbType = "int NULL", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public int? BranchLogoUploadListId { get; set; }

        [Column(Name = "BranchProfileID", DbType = "int NULL", UpdateCheck = UpdateCheck.Never)]
        public int? BranchProfileId { get; set; }
        
        /// <summary>
        /// Database-generated key: it is not sent on insert, and LINQ to SQL reads the generated
        /// value back into the property after SubmitChanges. GetBranch exposes it as Branch.Id.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Code { get; set; }

        [Column(DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string DealerCode { get; set; }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool Discontinued { get; set; }

        [Column(DbType = "bit NULL", UpdateCheck = UpdateCheck.Never)]
        public bool DpsEnabled { get; set; }

        /// <summary>
        /// GetBranch copies this into Branch.DateFormat, and TmDif into Branch.TimeDifference.
        /// </summary>
        [Column(DbType = "nvarchar(15) NULL", UpdateCheck = UpdateCheck.Never)]
        public string DtFmt { get; set; }

        [Column(Name = "NAME", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Name { get; set; }

        [Column(DbType = "nvarchar(12) NULL", UpdateCheck = UpdateCheck.Never)]
        public string PCode { get; set; }

        [Column(DbType = "varchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string PrintType { get; set; }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool SaleScrDispSalesRepInd { get; set; }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool SaleScrExtendInd { get; set; }

        [Column(DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Suburb { get; set; }

        [Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int TmDif { get; set; }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool TouchScreenModeInd { get; set; }

        [Column(Name = "xeroGroupName", DbType = "nvarchar(MAX) NULL", UpdateCheck = UpdateCheck.Never)]
        public string XeroGroupName { get; set; }

        [Column(Name = "IsSpeedButtonImageEnabled", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool IsSpeedButtonImageEnabled { get; set; }

        [Column(Name = "xeroEmployeeID", DbType = "nvarchar(MAX) NULL", UpdateCheck = UpdateCheck.Never)]
        public string XeroEmployeeID { get; set; }

        [Column(Name = "SalesTax", DbType = "MONEY DEFAULT(0) NOT NULL",UpdateCheck = UpdateCheck.Never)]
        public decimal SalesTax { get; set; }
        
        /// <summary>
        /// The property is named DefaultBranch but maps to the bit column DefaultBranchCode.
        /// </summary>
        [Column(Name = "DefaultBranchCode", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool DefaultBranch { get; set; }

        /// <summary>
        /// The column names lat and long map to Latitude and Longitude; both are not-null floats,
        /// held as double.
        /// </summary>
        [Column(Name = "lat", DbType = "float NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public double Latitude { get; set; }

        [Column(Name = "long", DbType = "float NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public double Longitude { get; set; }
        
        [Column(Name = "SMSUser", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SmsUser { get; set; }

        [Column(Name = "SMSPassword", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SmsPassword { get; set; }

        [Column(Name ="HPhone",DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string HPhone { get; set; }

        [Column(Name ="Mobile",DbType = "nvarchar(15) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Mobile { get; set; }

        [Column(Name ="Email",DbType = "nvarchar(100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Email { get; set; }

        [Column(Name ="Fax",DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Fax { get; set; }


        [Column(Name = "Contact", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Contact { get; set; }

        
        /// <summary>
        /// The default in DbType is part of the column definition used by
        /// DataContext.CreateDatabase; because the column is not IsDbGenerated, an insert sends
        /// this property's own value.
        /// </summary>
        [Column(Name="CreateDate",DbType="datetime not null default(getdate())",UpdateCheck=UpdateCheck.Never)]
        public DateTime CreateDate { get; set; }

        [Column(Name="ModifiedDate",DbType="datetime not null default(getdate())",UpdateCheck=UpdateCheck.Never)]
        public DateTime ModifiedDate { get; set; }

        [Column(Name="modifieddateutc",DbType="datetimeoffset(7) not null default(GETUTCDATE())",UpdateCheck=UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }

        [Column(Name="TillCount",DbType="int not null default(0)",UpdateCheck=UpdateCheck.Never)]
        public int TillCount { get; set; }

        /// <summary>
        /// Starts as an empty string, so a newly built object already has a value for the not-null
        /// TillPrefix column.
        /// </summary>
        [Column(Name="TillPrefix",DbType="nvarchar(50) not null default('')",UpdateCheck=UpdateCheck.Never)]
        public string TillPrefix { get; set; } = "";

        /// <summary>
        /// Both skin colour columns hold at most six characters.
        /// </summary>
        [Column(Name = "SkinBGColour", DbType = "nvarchar(6) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SkinBGColour { get; set; }

        [Column(Name = "SkinTextColour", DbType = "nvarchar(6) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SkinTextColour { get; set; }

        /// <summary>
        /// With no Name or DbType, the three Epay columns take the property names as column names
        /// and a type inferred from string.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public string EpayTerminalId { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string EpayUsername { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string EpayPassword { get; set; }

        [Column(Name = "DisplayOnInvoice1", DbType = "nvarchar(100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string DisplayOnInvoice1 { get; set; }

        [Column(Name = "DisplayOnInvoice2", DbType = "nvarchar(100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string DisplayOnInvoice2 { get; set; }

        [Column(Name = "DisplayOnInvoice3", DbType = "nvarchar(100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string DisplayOnInvoice3 { get; set; }
        
        /// <summary>
        /// Joins this row's BranchProfileId to BranchProfileID on BranchProfiles; the getter and
        /// setter go through the branchProfile EntityRef named in Storage.
        /// </summary>
        [System.Data.Linq.Mapping.Association(ThisKey = "BranchProfileId", OtherKey = "BranchProfileID", Storage = "branchProfile")]
        public BranchProfiles BranchProfile { get { return this.branchProfile.Entity; } set { this.branchProfile.Entity = value; } }
    }
    public static class SalesRepListExtensionMethods
    {
        /// <summary>
        /// Returns null for null input. Otherwise it wraps the row in a one-item list, applies the
        /// GetBranch expression through AsQueryable, and takes the single result, which always
        /// exists for one input.
        /// </summary>
        public static Branch ToBranch(this SalesRepList data)
        {
            if (data == null)
            {
                return null;
            }
            return new List<SalesRepList>() { data }
                .AsQueryable()
                .Select(SalesRepListsSelector.GetBranch())
                .SingleOrDefault();
        }
    }
}
