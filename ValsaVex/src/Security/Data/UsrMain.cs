/*
 * Maps rows of the Usr table and inserts or updates them through the DataContext inherited from
 * DataManager. Non-key columns use UpdateCheck.Never, so a save does not detect concurrent edits.
 */
namespace ValsaVex.Security.Data {
    using System.Data;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    #region PosDb
    #region Usr (Table)
    [Table(Name="Usr")]
    public class UsrMain : DataManager {
        [Column(Name = "ID", DbType = "int IDENTITY(1,1) NOT NULL", IsPrimaryKey = true, IsDbGenerated = true)]
        public int ID { get; set; }
        [Column(DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode { get; set; }
        [Column(DbType = "nvarchar(12) NOT  NULL", UpdateCheck = UpdateCheck.Never)]
        public string FNa { get; set; }       
        [Column(DbType = "nvarchar(12) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Sur { get; set; }
        [Column(DbType = "nvarchar(8) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string UId { get; set; }
        [Column(DbType = "nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string UTy { get; set; }
        [Column(DbType = "nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Psw { get; set; }
        [Column(DbType="tinyint NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public short UseSMS { get; set; }
        /// <summary>
        /// A non-positive ID marks a new entity, which is queued for insert. After SubmitChanges
        /// the identity value is written back into ID, so a second Save sees ID &gt; 0 and submits
        /// changes without inserting again. An entity with a positive ID is never queued, so only
        /// changes the context already tracks are written.
        /// </summary>
        public void  Save() {
 	        if(ID <= 0) {
                Context.UsrMain.InsertOnSubmit(this);
            }

            Context.SubmitChanges();        
        }

    }

    #endregion
    #endregion
}
