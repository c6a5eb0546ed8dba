/*
 * Maps the Advertisement table for LINQ to SQL; SalesDataManager queries it, and ToAdvertisements
 * turns rows into entity objects. Columns without a Name map to the column with the same name. Id
 * and CreateDate have no setters, so their values only come from the database through their
 * Storage fields.
 */
using System;
using System.Data.Linq.Mapping;

namespace ValsaVex.Internal.Sales.Data
{
    [Table(Name = "Advertisement")]
    public class Advertisement
    {
        protected Guid id;
        protected String title;
        protected String imageUrl;
        protected String url;
        protected String categoryCode;
        protected String companyCode;
        /// <summary>
        /// Int16 limits the stored count to 32767.
        /// </summary>
        protected Int16 hitCounter;
        protected DateTime createDate;
        protected DateTime? updateDate;

        /// <summary>
        /// The key is generated by the database, so code cannot assign it; after insert, LINQ to
        /// SQL fills id from the database value.
        /// </summary>
        [Column(IsPrimaryKey = true, Storage = "id", IsDbGenerated = true)]
        public Guid Id
        {
            get { return id; }
        }

        [Column]
        public String Title
        {
            get { return title; }
            set { title = value; }
        }

        [Column]
        public String ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }

        [Column]
        public String Url
        {
            get { return url; }
            set { url = value; }
        }

        [Column]
        public String CategoryCode
        {
            get { return categoryCode; }
            set { categoryCode = value; }
        }

        [Column]
        public String CompanyCode
        {
            get { return companyCode; }
            set { companyCode = value; }
        }

        [Column]
        public Int16 HitCounter
        {
            get { return hitCounter; }
            set { hitCounter = value; }
        }

        [Column(IsDbGenerated = true, Storage = "createDate")]
        public DateTime CreateDate
        {
            get { return createDate; }
        }

        /// <summary>
        /// CanBeNull allows rows with no update date, and those read back as null.
        /// </summary>
        [Column(CanBeNull=true)]
        public DateTime? UpdateDate
        {
            get { return updateDate; }
            set { updateDate = value; }
        }
        
    }
}
