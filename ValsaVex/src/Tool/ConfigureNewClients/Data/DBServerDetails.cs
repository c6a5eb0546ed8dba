/*
 * Plain record of one database server's address, SQL instance, reporting server and folder
 * settings; Id and MyCount start at zero and most strings start empty.
 */
namespace ValsaVex.Tool.ConfigureNewClients.Data
{
    public class DBServerDetails
    {
        public int Id;
        public int MyCount = 0;
        public string SqlDataSource = "";
        public string ServerIp = "";
        public string SqlInstanceName = "";
        public string SqlRptServAdd = "'";
        public string SqlRptClientDir = "";
        public string ServerTempFolder = "";
        public string ServerDbFolder  ="";
        public string DbServerIp = "";
    }
}
