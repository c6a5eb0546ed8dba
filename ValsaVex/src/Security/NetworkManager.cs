/*
 * Decides network access for logins. One method checks whether a user group has any rows for a
 * fixed restriction page name. The other checks whether an IP falls inside any stored allowed
 * range, and treats a missing or empty range list as no restriction at all.
 */
namespace ValsaVex.Security
{
    /// <summary>
    /// Manages network rights
    /// </summary>
    public class NetworkManager
    {

        private const string NetworkRestrictAccessPageName = "NewtorkAddRestrict";

        private SecurityDataManager dataManager;

        public NetworkManager()
        {
            dataManager = new SecurityDataManager();
        }


        /// <summary>
        /// This function is used to get network settings
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool IsNetworkRestricted(string groupName)
        {
            // Any non-empty result for the group under this page name counts as restricted; the
            // rows' contents are not inspected.
            var Details = this.dataManager.GetUserAccess(groupName, NetworkRestrictAccessPageName, 0);
            if (Details !=null && Details.Count>0)
            {
                return true;
            }
            return false;
        }

         /// <summary>
        /// This function is used to get Check ip address and get details is allowes for login
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public bool IsIpAllowed(string ip)
        {
            var allowedNetworkAddresses = this.dataManager.GetAllAllowedNetworkAddresses();
            // With no ranges configured, every address is allowed.
            if (allowedNetworkAddresses==null || allowedNetworkAddresses.Count==0)
            {
                return true;
            }
            foreach(var range in allowedNetworkAddresses)
            {
                // Both bounds are inclusive, compared after IpToLong. An address equal to
                // IpStartRange or IpEndRange passes.
                if(ip.IpToLong() >= range.IpStartRange.IpToLong() && ip.IpToLong() <= range.IpEndRange.IpToLong())
                {
                    return true;
                }
            }
            return false;
        }
        
    }
}
