/*
 * Plain holder pairing a branch's code and name with its licence type and current user count.
 */
using System.Data.Linq.Mapping;
namespace ValsaVex.Security.Data
{
    public class   BranchUsage
    {
        
        public string BranchCode { get; set; }

       
        public string BranchName { get; set; }

      
        public string LicenseType { get; set; }


        public int NoCurrentUsers   { get; set; }
    }


   
}
