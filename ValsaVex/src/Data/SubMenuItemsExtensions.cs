/*
 * Converts SubMenuItems rows into Menu objects for display, resolving the header text from the
 * global CommonResource resource and rewriting the stored link. Link rewriting strips a popup
 * marker, swaps ".." for "~", and fills placeholder tokens from three session values and the
 * caller's report URL. ToMenu therefore needs a live HttpContext with those session entries set.
 * ToMenus applies ToMenu to each row of a list in order.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ValsaVex.Data;

namespace ValsaVex.Data
{
    public static class SubMenuItemsExtensions
    {
        const string resourceName = "CommonResource";
        const string popupPrefix = "popup:";
        const string doubleDot = "..";
        const string home = "~";

        public static Menu ToMenu(this SubMenuItems data, string reportUrl)
        {
            // A null row yields an empty Menu rather than null, so ToMenus never adds a null
            // entry.
            if (data == null)
            {
                return new Menu();
            }

            // Normalised to empty, so any <REPADD> token is removed from the link.
            if (reportUrl == null)
            {
                reportUrl = string.Empty;
            }

            ExtensionMethods.ThrowIfNull<InvalidOperationException>(HttpContext.Current, "HttpContext.Current is null");

            // We need to ensure all the information for the session item is present in order to execute ToMenu
            ExtensionMethods.ThrowIfNullOrEmpty<InvalidOperationException>(HttpContext.Current.Session[SessionName.PSCode], "Invalid session");
            ExtensionMethods.ThrowIfNullOrEmpty<InvalidOperationException>(HttpContext.Current.Session[SessionName.UniqueUser], "Invalid session");
            ExtensionMethods.ThrowIfNullOrEmpty<InvalidOperationException>(HttpContext.Current.Session[SessionName.PSUser], "Invalid session");

            // The header is used as the resource key; when the lookup gives null or empty text,
            // SubMenuAlt is shown instead.
            string text = (string)HttpContext.GetGlobalResourceObject(resourceName, data.SubMenuHeader);
            string link = data.SubMenuLink;
            string menuText = string.IsNullOrEmpty(text) ? data.SubMenuAlt : text;
            // Checked before the prefix is stripped, since the Replace below removes the marker
            // and the flag would be lost.
            bool isPopup = link.StartsWith(popupPrefix);
            link = link.Replace(popupPrefix, string.Empty);
            // Worked example: with PSCode "A1" in session, "popup:../Sales.aspx?c=<PSCODE>" gives
            // IsPopup true and the link "~/Sales.aspx?c=A1".
            link = link.Replace(doubleDot, home);
            link = link.Replace(LinkFormat.PSCode, (string)HttpContext.Current.Session[SessionName.PSCode]);
            link = link.Replace(LinkFormat.Guid, (string)HttpContext.Current.Session[SessionName.UniqueUser]);
            link = link.Replace(LinkFormat.PSUser, (string)HttpContext.Current.Session[SessionName.PSUser]);
            link = link.Replace(LinkFormat.RepAdd, reportUrl);

            Menu result = new Menu()
            {
                Id = data.SubMenuId,
                ParentId = data.MainMenuId,
                Text = menuText,
                Link = link,
                IsPopup = isPopup
            };

            return result;
        }

        public static List<Menu> ToMenus(this List<SubMenuItems> data, string reportUrl)
        {
            List<Menu> menus = new List<Menu>();

            if (data == null || data.Count == 0)
            {
                return menus;
            }

            for (int i = 0; i < data.Count; i++)
            {
                Menu menu = data[i].ToMenu(reportUrl);
                menus.Add(menu);
            }

            return menus;
        }

        private class SessionName
        {
            public const string PSCode = "PSCode";
            public const string UniqueUser = "UniqueUser";
            public const string PSUser = "PSUser";
        }

        private class LinkFormat
        {
            public const string PSCode = "<PSCODE>";
            public const string Guid = "<GUID>";
            public const string PSUser = "<PSUSER>";
            public const string RepAdd = "<REPADD>";
        }
    }
}
