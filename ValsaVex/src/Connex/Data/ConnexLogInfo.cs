/*
 * Groups log entries for one login and host with a client key, error text and an optional start
 * and end range; LogInfo starts null.
 */
using System;
using System.Collections.Generic;

namespace ValsaVex.Connex.Data
{
    public class ConnexLogInfo
    {
        public Guid Id = Guid.Empty;
        public bool InfoRequired;
        public string LoginCode = "";
        public string AssignedHostName = "";
        public string ClientKey = "";
        public string ErrMsg = "";
        public DateTime? StartDate;
        public DateTime? EndDate;
        public List<ConnexLogData> LogInfo;
    }
}
