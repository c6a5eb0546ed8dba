/*
 * Reads license data by running LINQ filters over the tables exposed by the inherited Context. It
 * looks up license types by login code, and menu rows or menu item names by license group name. It
 * also checks whether a web user has additional licenses left. Each query is turned into an
 * in-memory list before it returns.
 */
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Licensetype.Data;
using ValsaVex.Security.Data;
using ValsaVex.Web;
using ValsaVex.Web.Api;

namespace ValsaVex.Licensetype
{
    class AccessLicenseTypeDataManager : DataManager
    {
        public IList<AccessLicenseType> getAccessLicenseTypeByLogincode(string logincode)
        {
            return Context.AccessLicenseType.Where(n => n.LoginCode == logincode).ToList<AccessLicenseType>();
        }
        public IList<AccessLicenseMenu> getAccessLicenseMenuByAccessGroupName(string accessgroupname)
        {
            return Context.AccessLicenseMenu.Where(a => a.LicenseGroupName == accessgroupname).ToList<AccessLicenseMenu>();
        }
        public List<string> getAccessLicenseMenuNamesByAccessGroupName(string accessgroupname)
        {
            return Context.AccessLicenseMenu.Where(x => x.LicenseGroupName == accessgroupname).Select(a => a.LicenseMenuItem).ToList<string>();
        }
        internal bool CheckIsSpecialLicenseAvailable(string logincode)
        {
            // SingleOrDefault gives null when no web user has this login code, and it throws if
            // more than one does.
            var customeraccount = Context.WebUsers.Where(y => y.LoginCode == logincode).SingleOrDefault();
            if (customeraccount != null)
            {
                int additionallicense_Total = customeraccount.AdditionalLicense;
                int additionallicenseused_Total = customeraccount.AdditionalLicenseUsed;
                if (additionallicense_Total > 0)
                {
                    // The remaining count is the total minus the used count: a total of 5 with 3
                    // used leaves 2 and gives true, while 5 with 5 used leaves 0 and gives false.
                    if ((additionallicense_Total - additionallicenseused_Total) > 0)
                    {
                        return true;                        
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        
    }
}
