/*
 * Wraps AccessLicenseTypeDataManager so that pages can get license types, license menu rows, menu
 * item names and the additional-license check from one object. Each public method passes its
 * argument straight to the matching data-manager query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Licensetype.Data;

namespace ValsaVex.Licensetype
{
    public class AccessLicenseTypeManager
    {
        /// <summary>
        /// Created once in the constructor and used by every method.
        /// </summary>
        AccessLicenseTypeDataManager licensedatamanager;
        public AccessLicenseTypeManager()
        {
            licensedatamanager = new AccessLicenseTypeDataManager();
        }
        public List<AccessLicenseType> getAccessLicenseTypeByLoginCode(string logincode)
        {
            var code1 = licensedatamanager.getAccessLicenseTypeByLogincode(logincode);
            // Both branches give the caller a list it owns: either a copy of the query result or,
            // when no rows match, a new empty list.
            if (code1.Count > 0)
            {
                return code1.AsEnumerable().ToList<AccessLicenseType>();
            }
            else
            {
                return new List<AccessLicenseType>();
            }
        }
        public List<AccessLicenseMenu> getAccessLicenseMenuItems(string accessrole)
        {
            var accessmenu = licensedatamanager.getAccessLicenseMenuByAccessGroupName(accessrole);
            if (accessmenu.Count > 0)
            {
                return accessmenu.AsEnumerable().ToList<AccessLicenseMenu>();
            }
            else
            {
                return new List<AccessLicenseMenu>();
            }
        }
        public List<string> getAccessLicensemenuItemNames(string accesrole)
        {
            var menuitems = licensedatamanager.getAccessLicenseMenuNamesByAccessGroupName(accesrole);
            // Both branches return the data manager's list itself, whether it is empty or not.
            if (menuitems.Count > 0)
            {
                return menuitems;
            }
            else
            {
                return menuitems;
            }
        }
        public Boolean IsSpecialLicenseAvailable(string logincode)
        {
            return licensedatamanager.CheckIsSpecialLicenseAvailable(logincode);
        }
    }
}
