/*
 * Maps a user account row for LINQ to SQL and lets the object save itself through the
 * ClientContext it inherits from DataManager. Save chooses between insert and update by looking at
 * Id, which the database fills in on insert. Every column except Id is marked UpdateCheck.Never,
 * so updates don't compare old values.
 */
using System;
using System.Data.Linq.Mapping;

namespace ValsaVex.Security.Data
{
     [Table] 
    public class Usr : DataManager
    {
        [Column(UpdateCheck = UpdateCheck.Never, DbType="nvarchar(12) NOT NULL")]
        public string FNa { get; set; }

        /// <summary>
        /// Id keeps the default UpdateCheck, but as the primary key it identifies the row in UPDATE
        /// statements in any case. A value of 0 marks an object that has not been inserted yet.
        /// </summary>
        [Column(IsDbGenerated=true, IsPrimaryKey=true, Name="ID") ]
        public int Id { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, CanBeNull=true, DbType="smalldatetime NULL")]
        public DateTime? LogTime { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType="bit NOT NULL")]
        public bool LogoutUsr { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType="nvarchar(20) NOT NULL")]
        public string Psw { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType="nvarchar(20) NOT NULL")]
        public string Sur { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType="nvarchar(8) NOT NULL")]
        public string UId { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType="nvarchar(20) NULL")]
        public string UTy { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType="tinyint NOT NULL", Name="UseSMS")]
        public byte UseSms { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType="bit not null default(0)" , Name="ImageAvailable")]
        public bool ImageAvailable { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType="datetime NOT NULL default(getdate())", Name="Createddate")]
        public DateTime CreatedDate { get; set; } = DateTime.Now;

        [Column(UpdateCheck = UpdateCheck.Never, DbType="datetime null", Name="LastModified")]
        public DateTime? LastModified { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType="datetimeoffset(7) not null default(GETUTCDATE())", Name="modifieddateutc")]
        public DateTimeOffset ModifiedDateUTC { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType="bit NOT NULL", Name="IsActive")]
        public bool UserActive { get; set; }

        /// <summary>
        /// When Id is 0, the object is queued with InsertOnSubmit before SubmitChanges; for any
        /// other value only SubmitChanges runs. For example, saving a new Usr inserts it and gives
        /// it an Id such as 42, and a second Save then sends only an update.
        /// </summary>
        public void Save()
        {
            if (Id == 0)
                this.ClientContext.Usrs.InsertOnSubmit(this);
            this.ClientContext.SubmitChanges();
        }
    }
}
