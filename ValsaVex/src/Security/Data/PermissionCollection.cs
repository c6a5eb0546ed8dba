/*
 * Tree model for permissions. A collection describes one screen function and holds items, and each
 * item can hold nested sub-items of the same type.
 */
using System;
using System.Collections.Generic;
namespace ValsaVex.Security.Data {
    public class PermissionCollection {
        public string PermissionDescription { get; set; }
        public string PermissionName { get; set; }
        public string ScreenFrom { get; set; }
        public int FunctionCode { get; set; }
        public string Section { get; set; }
        public DateTime? CreatedDate { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// The constructor does not create this list, so it stays null until a caller assigns it.
        /// </summary>
        public List<PermissionCollectionItem> PermissionItems { get; set; }
    }

    public class PermissionCollectionItem {
        public string PermissionItemName { get; set; }
        public string PermissionScreenFrom { get; set; }
        public int PermissionFunction { get; set; }
        public string PermissionSectionNumber { get; set; }
        public string PermissionResourceName { get; set; }
        public bool IsEnabled { get; set; }
        public List<PermissionCollectionItem> PermissionLeaveSubItems { get; set; }



        /// <summary>
        /// The child list starts empty, so callers can add sub-items or iterate them without a null
        /// check.
        /// </summary>
        public PermissionCollectionItem() {
            this.PermissionLeaveSubItems =  new List<PermissionCollectionItem>();
        }
    }//!class 
}//!namespace
