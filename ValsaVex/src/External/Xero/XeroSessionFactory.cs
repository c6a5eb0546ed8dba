using System.Security.Cryptography.X509Certificates;
using Xero.Api.Core;
using System.Security.Cryptography;
using Xero.Api.Core.Model.Status;
using ValsaVex.Internal;
using ValsaVex.External.Xero.Data;

namespace ValsaVex.External.Xero
{
    /// <summary>
    /// Holds the group name and user agent for a Xero session. The constructor only stores them and
    /// creates an AccountManager; nothing here contacts Xero.
    /// </summary>
    public class XeroSessionFactory
    {
        private AccountManager accountManager;
        
        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the user agent.
        /// </summary>
        /// <value>
        /// The user agent.
        /// </value>
        public string UserAgent { get; set; }

        public XeroSessionFactory(string groupName, string userAgent)
        {
            GroupName = groupName;

            UserAgent = userAgent;

            accountManager = new AccountManager();
        }
    }
}
