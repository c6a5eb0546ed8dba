using System;
using System.Linq;
using ValsaVex.Data;
using ValsaVex.Db;

namespace ValsaVex.External.Epay.Entity
{
    /// <summary>
    /// The gateway login of one branch, read from its branch row (EpayUsername, EpayPassword,
    /// EpayTerminalId). A branch code that is not found leaves all three null.
    /// </summary>
    [Serializable]
    public class EpayConfig
    {
        public EpayConfig()
        {
        }

        public EpayConfig(string branchCode)
        {
            using (var context = DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                var branch = context.SalesRepLists.Where(SalesRepListsPredicate.BranchCodeIs(branchCode)).FirstOrDefault();
                if (branch != null)
                {
                    Username = branch.EpayUsername;
                    Password = branch.EpayPassword;
                    TerminalId = branch.EpayTerminalId;
                }
            }
        }

        public string Username { get; set; }

        public string Password { get; set; }

        public string TerminalId { get; set; }
    }
}
