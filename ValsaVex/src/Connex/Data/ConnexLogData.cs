/*
 * One log entry: an optional time plus type, title, description, module and receipt strings that
 * default to empty.
 */
using System;

namespace ValsaVex.Connex.Data
{
    public class ConnexLogData
    {
        public DateTime? LogTime;
        public string LogType = "";
        public string Title = "";
        public string Description = "";
        public string ModuleName = "";
        public string ReceiptData = "";
    }
}
