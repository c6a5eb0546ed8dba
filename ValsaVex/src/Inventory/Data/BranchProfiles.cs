/*
 * LINQ to SQL mapping of the BranchProfile table onto BranchProfiles objects.
 */
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Linq.Expressions;

namespace ValsaVex.Inventory.Data
{	
    [Table(Name = "BranchProfile")]
    public class BranchProfiles
    {
        
        /// <summary>
        /// The database assigns this key on insert, and the key is left out of update concurrency
        /// checks.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, IsPrimaryKey = true, IsDbGenerated=true, DbType="int NOT NULL")]
        public int BranchProfileID 
        {
            get;
            set;
        }

        [Column] 
        public string BranchProfileType 
        {
            get;
            set;
        }
    }
}
