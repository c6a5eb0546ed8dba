/*
 * Converts ScreenSecurity records into ScreenSecurityData, then selects the entries that sit under
 * one parent page and function for the current client. ParseScreenSecurityList runs first and
 * copies each record field by field; its result is the list the two search methods filter. Both
 * searches read the client connection name from DbFactory, keep entries whose LoginCode is null or
 * matches that name, and sort by section number, then description. Each method returns null rather
 * than an empty list when nothing qualifies, so callers must check for null.
 */
namespace ValsaVex.Security
{
    using System.Collections.Generic;
    using System.Linq;
    using ValsaVex.Db;
    using ValsaVex.Publicmodels.PublicModelInformation;
    using ValsaVex.Security.Data;

    /// <summary>
    /// 用户权限助手
    /// </summary>
    public static class UserPermissionHelper
    {
        /// <summary>
        /// 获取当前用户的权限列表
        /// </summary>
        /// <param name="screensecuritylist">权限列表</param>
        /// <returns>当前用户的权限列表</returns>
        public static IList<ScreenSecurityData> ParseScreenSecurityList(this List<ScreenSecurity> screensecuritylist)
        {
            var screensecuritydata = new List<ScreenSecurityData>();
            // A null or empty input gives null, not an empty list.
            if (screensecuritylist != null && screensecuritylist.Count > 0)
            {
                // Maps each ScreenSecurity to one ScreenSecurityData, renaming fields along the
                // way (Id to ScreenID, Function to ScreenFunction, secNumber to
                // ScreenSectionNumber and so on); the count stays the same.
                screensecuritydata.AddRange(screensecuritylist.Select(sul => new ScreenSecurityData
                                                                          {
                                                                              CreatedDate = sul.dateAdded,
                                                                              IndustryCode = sul.IndustryCode,
                                                                              LoginCode = sul.LoginCode,                                                                             
                                                                              ScreenDescription = sul.Description,
                                                                              ScreenFrom = sul.ScreenFrom,
                                                                              ScreenFunction = sul.Function,
                                                                              ScreenID = sul.Id,
                                                                              ScreenParentFunction = sul.ParentFunc,
                                                                              ScreenParentPage = sul.ParentPage,
                                                                              ScreenResource = sul.resource,
                                                                              ScreenSectionNumber = sul.secNumber,
                                                                              ScreenDisableDisplay=sul.DisableDisplay,
                                                                              ScreenAliasFunc = sul.AliasFunc,
                                                                              ScreenAliasPage = sul.AliasPage
                                                                          }));
                return screensecuritydata;
            }

            return null;
        }

        /// <summary>
        /// 搜索当前用户权限清单
        /// </summary>
        /// <param name="screenpermissionlist">用户权限清单</param>
        /// <param name="parentpagename">父页面名稱</param>
        /// <param name="parentfunctioncode">父功能码</param>
        /// <returns>当前用户权限清单</returns>
        public static List<ScreenSecurityData> SearchPermissionList(this IList<ScreenSecurityData> screenpermissionlist, string parentpagename, int parentfunctioncode)
        {
            // The client connection name stands in as the current client's code; it must be
            // non-null whenever an entry with a matching page and function has a non-null
            // LoginCode, because ToLower is called on it.
            var currentClientCode = DbFactory.Instance.ClientConnectionName;

            // Page names compare case-insensitively through ToLower, and entries with no parent
            // page are dropped; a null LoginCode means the entry applies to every client. Example:
            // with parentpagename "Main" and code 3, an entry with ScreenParentPage "MAIN",
            // ScreenParentFunction 3 and LoginCode null is kept.
            var parentscreensecuritylist = screenpermissionlist
                .Where(o => o.ScreenParentPage != null && o.ScreenParentPage.ToLower() == parentpagename.ToLower())
                .Where(o => o.ScreenParentFunction == parentfunctioncode)
                .Where(o => o.LoginCode == null || o.LoginCode.ToLower() == currentClientCode.ToLower())
                .OrderBy(o => o.ScreenSectionNumber)
                .ThenBy(o => o.ScreenDescription)
                .Distinct().ToList();

            // ToList never returns null, so this only tests the count; zero matches become null.
            if (parentscreensecuritylist != null && parentscreensecuritylist.Count > 0)
            {
                return parentscreensecuritylist;
            }

            return null;
        }

        /// <summary>
        /// 搜索当前用户权限子级清单
        /// </summary>
        /// <param name="screenpermissionlist">用户权限清单</param>
        /// <param name="parentpagename">父页面名稱</param>
        /// <param name="parentfunction">父机能代码</param>
        /// <returns>当前用户权限清单</returns>
        public static List<ScreenSecurityData> SearchPermissionSubLeafeList(this IList<ScreenSecurityData> screenpermissionlist, string parentpagename, int parentfunction)
        {
            var currentClientCode = DbFactory.Instance.ClientConnectionName;

            // Applies the same filters as SearchPermissionList in a different order, which selects
            // the same entries, but with no Distinct, so entries that Distinct would merge all
            // stay in the result.
            var subLeafsScreenSecurityList = screenpermissionlist
                .Where(o => o.ScreenParentPage != null && o.ScreenParentPage.ToLower() == parentpagename.ToLower())
                .Where(o => o.LoginCode == null || o.LoginCode.ToLower() == currentClientCode.ToLower())                
                .Where(o => o.ScreenParentFunction == parentfunction)
                .OrderBy(o => o.ScreenSectionNumber)
                .ThenBy(o => o.ScreenDescription)
                .ToList();

            if (subLeafsScreenSecurityList != null && subLeafsScreenSecurityList.Count > 0)
            {
                return subLeafsScreenSecurityList;
            }

            return null;
        }
    }
}
