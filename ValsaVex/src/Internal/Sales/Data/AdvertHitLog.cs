/*
 * Maps one row of the AdvertHitLog table, which records a hit on an advertisement from an IP
 * address and, when known, the company. SalesDataManager.IncrementAdHitCounter creates these rows
 * and sets only the advertisement id, IP and company code.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.Internal.Sales.Data
{
    [Table(Name = "AdvertHitLog")]
    public class AdvertHitLog
    {
        protected Int32 id;
        protected Guid advertisementId;
        protected String ipAddress;
        protected String companyCode;
        protected DateTime createDate;

        [Column(Name = "Id", Storage = "id", IsPrimaryKey = true, IsDbGenerated = true)]
        public Int32 Id 
        {
            get { return id; }
            set { id = value; }
        }

        [Column(Name = "AdvertisementId", Storage = "advertisementId")]
        public Guid AdvertisementId
        {
            get { return advertisementId; }
            set { advertisementId = value; }
        }

        [Column(Name = "IpAddress", Storage = "ipAddress")]
        public String IpAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }

        [Column(Name = "CompanyCode", Storage = "companyCode")]
        public String CompanyCode
        {
            get { return companyCode; }
            set { companyCode = value; }
        }

        /// <summary>
        /// There is no setter. The database default fills the date, and because the column is
        /// marked generated, LINQ to SQL writes it into createDate through the Storage field after
        /// insert.
        /// </summary>
        [Column(Name = "CreateDate", Storage = "createDate", IsDbGenerated = true, DbType = "datetime NOT NULL DEFAULT(getdate())")]
        public DateTime CreateDate
        {
            get { return createDate; }
        }
        
    }
}
