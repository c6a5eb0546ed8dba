using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.Internal.Online 
{
	/// <summary>
	/// Implementation of OnlinePayment.cs
	/// </summary>
	[Table(Name = "tblOnlinePayment")]
	public class OnlinePayment
	{
        /// <summary>
        /// id of online payment
        /// </summary>
        [Column(Name = "Id", DbType = "int identity(1,1) not null primary key", IsDbGenerated = true, IsPrimaryKey = true)]
		public int Id { get; set; }
        /// <summary>
        /// Payment Descripton
        /// </summary>
        [Column(Name = "PaymentDescription", DbType = "nvarchar(max) not null", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string PaymentDescription { get; set; }
        /// <summary>
        /// AmountPaid of online payment
        /// </summary>
        [Column(Name = "AmountPaid", DbType = "decimal(19,6) null", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public decimal AmountPaid { get; set; }
        /// <summary>
        /// PaymentDate of online payment
        /// </summary>
        [Column(Name = "PaymentDate", DbType = "datetime not null", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public DateTime PaymentDate { get; set; }
        /// <summary>
        /// ItemDescription of online payment
        /// </summary>
        [Column(Name = "ItemDescriptionOnline", DbType = "nvarchar(max) not null", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string ItemDescription { get; set; }
        /// <summary>
        /// UserName of online payment
        /// </summary>
        [Column(Name = "UserPaid", DbType = "nvarchar(max) not null", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string UserName { get; set; }
        /// <summary>
        /// LoginCode of online payment
        /// </summary>
        [Column(Name = "LoginCode", DbType = "nvarchar(max) not null", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string LoginCode { get; set; }
        /// <summary>
        /// CreatedDate of online payment
        /// </summary>
        [Column(Name = "CreatedDate", DbType = "datetime not null default(getdate())", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// next payment due
        /// </summary>
        [Column(Name = "NexPaymentDue",DbType="datetime null", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public DateTime? NexPaymentDue { get; set; }
        
        
    }
}
