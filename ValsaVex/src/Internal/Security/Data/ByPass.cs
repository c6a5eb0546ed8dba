/*
 * Maps the ByPass table of login accounts used by AuthManager.Authenticate and ByPassPredicate.
 * Password holds the value that login compares with the encrypted password.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.Internal.Security.Data
{
    [Table(Name = "ByPass")]
    public class ByPass
    {
        private int id;
        private string username;
        private string password;
        private bool isActive;
       
        /// <summary>
        /// The database generates the key, and LINQ to SQL reads it back into id after insert.
        /// </summary>
        [Column(Name = "ID", Storage = "id", IsDbGenerated = true, IsPrimaryKey = true)]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        [Column(Name = "PSUser", Storage = "username")]
        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        [Column(Name = "PSPassword", Storage = "password")]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        [Column(Name = "Active", Storage = "isActive")]
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        [Column(Name = "psusertype", DbType = "nvarchar(100) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string UserType { get; set; }

        /// <summary>
        /// The database default newid() fills UserID on insert. Because the column is marked
        /// generated, LINQ to SQL does not send a value set before insert and replaces it with the
        /// stored one.
        /// </summary>
        [Column(Name = "UserID", DbType = "uniqueidentifier NOT NULL DEFAULT (newid())", IsDbGenerated = true, UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public Guid UserID { get; set; }
    }
}
