/*
 * Maps rows of tblWebApiRequestResponseLog, each recording one web API call. A row holds the
 * request's source, content, route and headers next to the response's body, status and headers.
 * Each half has its own timestamp.
 */
namespace ValsaVex.Security.Data
{
    using System;
    using System.Data.Linq.Mapping;

    [Table(Name = "tblWebApiRequestResponseLog")]
    public class WebApiRequestResponseLog
    {
        /// <summary>
        /// The database assigns this key on insert, and LINQ to SQL reads it back after submit.
        /// </summary>
        [Column(Name = "ApiLogEntryId", DbType = "int identity(1,1) primary key not null", IsDbGenerated = true, IsPrimaryKey = true)]
        public long ApiLogEntryId { get; set; }

        /// <summary>
        /// This is the only text column declared not null. The other text columns accept null.
        /// </summary>
        [Column(Name = "Application", DbType = "nvarchar(max) not null default('')", UpdateCheck = UpdateCheck.Never)]
        public string Application { get; set; }

        [Column(Name = "User", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string User { get; set; }

        [Column(Name = "Machine", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string Machine { get; set; }

        [Column(Name = "RequestIpAddress", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string RequestIpAddress { get; set; }

        [Column(Name = "RequestContentType", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string RequestContentType { get; set; }

        [Column(Name = "RequestContentBody", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string RequestContentBody { get; set; }

        [Column(Name = "RequestUri", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string RequestUri { get; set; }

        [Column(Name = "RequestMethod", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string RequestMethod { get; set; }

        [Column(Name = "RequestRouteTemplate", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string RequestRouteTemplate { get; set; }

        [Column(Name = "RequestRouteData", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string RequestRouteData { get; set; }

        [Column(Name = "RequestHeaders", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string RequestHeaders { get; set; }

        /// <summary>
        /// The nullable timestamps and status code allow a row to hold only one half of the
        /// exchange, with the other half left null.
        /// </summary>
        [Column(Name = "RequestTimestamp", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public DateTime? RequestTimestamp { get; set; }

        [Column(Name = "ResponseContentType", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string ResponseContentType { get; set; }

        [Column(Name = "ResponseContentBody", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string ResponseContentBody { get; set; }

        [Column(Name = "ResponseStatusCode", DbType = "int null", UpdateCheck = UpdateCheck.Never)]
        public int? ResponseStatusCode { get; set; }

        [Column(Name = "ResponseHeaders", DbType = "nvarchar(max) null default('')", UpdateCheck = UpdateCheck.Never)]
        public string ResponseHeaders { get; set; }

        [Column(Name = "ResponseTimestamp", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public DateTime? ResponseTimestamp { get; set; }
    }
}
