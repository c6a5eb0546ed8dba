/*
 * Pairs a CSV primary-key column and check column with their database counterparts, all as plain
 * strings.
 */
namespace ValsaVex.Tool.Import
{
    public class AccTypeListInfo
    {         
        public string csvPrimary { set; get; }       
        public string csvColToCheck { set; get; }      
        public string dbPrimary { set; get; }        
        public string dbColToCheck { set; get; }
    }
}
