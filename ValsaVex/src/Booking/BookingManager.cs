/*
 * Business-layer front for booking resources: resource headers, and resource items linked to a
 * header by ResourceCatID. Every constructor builds its own BookingDataManager from the same user
 * details it gives the base class, and every method reads or writes through it. Most methods
 * forward unchanged. The list getters turn a null or empty result into a new empty list, so
 * callers can loop without a null check. GetAllResourceAssociation pairs each header with its
 * items by passing the header ID as the category ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Booking.Data;
using ValsaVex.Booking.DataModel;
namespace ValsaVex.Booking
{
    public class BookingManager : BusinessManager
    {
        #region Fields
        /// <summary>
        /// Each constructor creates this, and it is the only route this class uses to reach the
        /// data.
        /// </summary>
        private BookingDataManager bookingdataManager;

        #endregion

        #region ctor
        public BookingManager()
            : base()
        {
            bookingdataManager = new BookingDataManager();
        }

        public BookingManager(User user)
            : base(user)
        {
            bookingdataManager = new BookingDataManager(user.Username);
        }

        /// <summary>
        /// The base gets empty strings for branch code, screen name and super user id, while the
        /// data manager gets only the user name.
        /// </summary>
        public BookingManager(string UserName)
            : base(UserName, "", "", "")
        {
            bookingdataManager = new BookingDataManager(UserName);
        }
        public BookingManager(string username, string branchcode, string screenname, string superuserid)
            : base(username, branchcode, screenname, superuserid)
        {
            bookingdataManager = new BookingDataManager(username, branchcode, screenname, superuserid);

        }
        /// <summary>
        /// The screen name reaches only the base class. The data manager is built from
        /// user.Username alone.
        /// </summary>
        public BookingManager(User user, string screenName)
            : base(user, screenName)
        {
            bookingdataManager = new BookingDataManager(user.Username);
        }
        #endregion

        #region methods
        public List<TblResourceHeader> GetAllResourceHeaders()
        {
            // Headers are ordered by ResourceHeaderName using the default string comparison. A
            // null or empty result becomes a new empty list, so this never returns null.
            var headers = bookingdataManager.GetAllResourceHeaders();
            if (headers != null && headers.Count > 0)
            { return headers.AsEnumerable().OrderBy(m => m.ResourceHeaderName).ToList(); }
            else
            { return new List<TblResourceHeader>(); }
        }
        public List<TblResourceHeader> GetResourceHeaderByName(string resourceheadwername)
        {
            // The matches are copied in the data manager's order and are not sorted.
            var headerbyname = bookingdataManager.GetResourceHeaderByName(resourceheadwername);
            if (headerbyname != null && headerbyname.Count > 0)
            { return headerbyname.AsEnumerable().ToList(); }
            else
            { return new List<TblResourceHeader>(); }
        }
        public TblResourceHeader GetResourceHeaderByHeaderId(int headercode)
        {
            // Returns whatever the data manager gives back, including null when no header has this
            // ID.
            var headerbyId = bookingdataManager.GetResourceHeaderByHeaderId(headercode);
            if (headerbyId != null)
            { return headerbyId; }
            else
            { return null; }
        }
        public List<TblResource> GetAllResourceCategorys()
        {
            var rescourcelist = bookingdataManager.GetAllResourceList();
            if (rescourcelist != null && rescourcelist.Count > 0)
            {
                // Sorting by ResourceCatID groups items under their header. OrderBy is stable, so
                // items in one category keep the order the data manager returned.
                return rescourcelist.AsEnumerable().OrderBy(r => r.ResourceCatID).ToList();
            }
            else
            {
                return new List<TblResource>();
            }
        }
        public List<TblResource> GetResourceByName(string resourcename)
        {
            var resourcebyname = bookingdataManager.GetResourceByName(resourcename);
            if (resourcebyname != null && resourcebyname.Count > 0)
            {
                return resourcebyname.AsEnumerable().ToList();
            }
            else
            {
                return new List<TblResource>();
            }
        }
        public List<TblResource> GetResourceByResourceCatID(int categoryid)
        {
            var resurceListByCatId = bookingdataManager.GetResourceByResourceCategoryID(categoryid);
            if (resurceListByCatId != null && resurceListByCatId.Count > 0)
            {
                return resurceListByCatId.AsEnumerable().ToList();
            }
            else
            {
                return new List<TblResource>();
            }
        }
        public List<TblResource> GetResourceListByResourceHeader(string resourceheadername)
        {
            var _reslist = bookingdataManager.GetResourceListbyHeaderName(resourceheadername);
            if (_reslist != null && _reslist.Count > 0)
            {
                return _reslist.AsEnumerable().ToList();
            }
            else
            {
                return new List<TblResource>();
            }
        }
        public bool ValidateResourceHeaderName(string resourceHeaderName)
        {
            return bookingdataManager.CheckForResourceHeaderName(resourceHeaderName);
        }
        /// <summary>
        /// A non-blank name looks up that item under the header and returns null if it is not
        /// found. A null or blank name returns a placeholder item for the header instead. For
        /// example, header 7 with name "  " gives ResourceCatID 7, ResourceID 0 and empty name and
        /// description, provided header 7 exists with an ID above 0; otherwise the result is null.
        /// </summary>
        public TblResource GetResourceInformationByHeaderIdAndResourceCategoryName(int resourceheaderId, string resourceName)
        {
            var _resheaderid = resourceheaderId;
            // The null test stops Trim from throwing when no name is given; lookups use the
            // trimmed name.
            var _rescategoryname = resourceName == null ? null : resourceName.Trim();
            if (!string.IsNullOrWhiteSpace(resourceName))
            {
                TblResource retVal = bookingdataManager.GetResourceheaderidAndResourceCategoryName(_resheaderid, _rescategoryname);
                if (retVal != null)
                {
                    return retVal;
                }
            }
            else
            {
                var headerdata = bookingdataManager.GetResourceHeaderByHeaderId(_resheaderid);
                // The ID > 0 test means a returned header with ID 0 gives null rather than a
                // placeholder.
                if (headerdata != null && headerdata.ResoruceHeaderID > 0)
                {
                    return new TblResource
                    { ResourceCatID = headerdata.ResoruceHeaderID, ResourceDescription = string.Empty, ResourceID = 0, ResourceName = string.Empty };
                }
            }
            return null;
        }
        /// <summary>
        /// Builds one BookingAssociation per header, in the data manager's order. It calls the data
        /// manager directly, so headers are not sorted by name as they are in
        /// GetAllResourceHeaders.
        /// </summary>
        public List<BookingAssociation> GetAllResourceAssociation()
        {
            var associationList = new List<BookingAssociation>();
            var allresourciesheaderlist = bookingdataManager.GetAllResourceHeaders();
            foreach (var headerresource in allresourciesheaderlist)
            {

                BookingAssociation objassociation = new BookingAssociation();
                // The copy leaves out CreatedDate, LastUpdated and ModifiedDateUTC. The two
                // nullable dates stay null and ModifiedDateUTC keeps its default value.
                objassociation._resourceheader = new TblResourceHeader();
                objassociation._resourceheader.ResoruceHeaderID = headerresource.ResoruceHeaderID;
                objassociation._resourceheader.ResourceHeaderName = headerresource.ResourceHeaderName;
                objassociation._resourceheader.ResourceHeaderDescription = headerresource.ResourceHeaderDescription;
                objassociation._resourceheader.ResourceColour = headerresource.ResourceColour;
                objassociation._resourceheader.ResourceType = headerresource.ResourceType;
                objassociation._resourceheader.DocketPrint = headerresource.DocketPrint;
                // The header ID is used as the category ID, so the items are those whose
                // ResourceCatID equals this header's ID.
                var resource_catlist = GetResourceByResourceCatID(headerresource.ResoruceHeaderID);
                // A header with no items leaves _resourcelist null, not empty, so readers must
                // check for null.
                if (resource_catlist.Count > 0)
                {
                    objassociation._resourcelist = new List<TblResource>();
                    foreach (var resourceitem in resource_catlist)
                    {
                        objassociation._resourcelist.Add(resourceitem);
                    }
                }
                associationList.Add(objassociation);
            }

            return associationList.ToList();
        }
        /// <summary>
        /// Both IDs are passed as strings exactly as given, and the data manager builds the
        /// combined text.
        /// </summary>
        public string GetResourceHeaderTextConcatenatedWithResourceCategoryText(string resourceHeaderId, string resourceCatId)
        {
            return bookingdataManager.GetBookingAssociationByResourceTypeIdAndResourceCategoryId(resourceHeaderId, resourceCatId);
        }
        public TblResourceHeader CreateResourceHeader(TblResourceHeader resourceHeader)
        {
            return bookingdataManager.CreateResourceHeader(resourceHeader);
        }
        /// <summary>
        /// The whole list goes to the data manager in one call, and its single ResourceAssociation
        /// result is returned unchanged.
        /// </summary>
        public ResourceAssociation AddResourceInformationCollection(List<ResourceAssociation> listofresourceasAssociations)
        {
            return bookingdataManager.AddListOfResourceAssociated(listofresourceasAssociations);
        }

        public IList<string> CheckForHeaderResourceList(List<string> listofresourceheaders)
        {
            return bookingdataManager.CheckForResourceHeaderNameList(listofresourceheaders);
        }

        public bool DeleteHeaderAndDetailsForResourceByHeaderName(string headername)
        {
            return bookingdataManager.DeleteResourceHeaderandDetailByHeadereName(headername);
        }

        public bool DeleteResourceItembyHeaderNameandItemName(string resourceheadername, string resourceitemname)
        {
            return bookingdataManager.DeleteResourceItembyHeaderNameandItemName(resourceheadername, resourceitemname);
        }

        public bool ValidateResourceWithHeaderAndItename(string resourceheadername, string resourceitemname)
        {
            return bookingdataManager.CheckForResourceItemByHeaderandItemName(resourceheadername, resourceitemname);
        }
        public TblResourceHeader EditResourceHeaderByOldandnewName(string oldheadername, string newheadername)
        {
            return bookingdataManager.EditResourceHeaderName(oldheadername, newheadername);
        }

        /// <summary>
        /// The name check, and whether the header's own record is ignored, happen in the data
        /// manager; this only forwards the model.
        /// </summary>
        public bool CheckForHeaderResourceByResourceheaderNameIgnoreId(ResourceMainHeader resourceheader)
        {
            return bookingdataManager.CheckForHeaderResourceByResourceheaderNameIgnoreId(resourceheader);
        }

        public bool CheckForHeaderResourceByResourceheaderId(ResourceMainHeader resourceheader)
        {
            return bookingdataManager.CheckForHeaderResourceByResourceheaderId(resourceheader);
        }
        public TblResourceHeader EditResourceHeaderDataModel(ResourceMainHeader resourceheader)
        {
            return bookingdataManager.EditResourceHeaderDataModel(resourceheader);
        }

        /// <summary>
        /// entrytype is passed through as given, and its meaning is decided by the data manager.
        /// </summary>
        public bool DeleteResourceItemsByHeaderId(int headerid, int entrytype)
        {
            return bookingdataManager.DeleteResourceItemsByHeaderId(headerid, entrytype);
        }

        public IList<TblResource> CheckForResourceItemByDetailsCodeList(List<int> listofItemcodes)
        {
            return bookingdataManager.CheckForResourceItemByDetailsCodeList(listofItemcodes);
        }

        public IList<TblResource> CheckForResourceNameIgnoretheidListbyIds(List<int> list)
        {
            return bookingdataManager.CheckForResourceNameIgnoretheidListbyIds(list);
        }

        /// <summary>
        /// Item edits for one header-with-items pair are handed on whole, and the data manager's
        /// result is returned.
        /// </summary>
        public BookingAssociation EditResourceItemListByAssociation(BookingAssociation resourceassociationmodel)
        {
            return bookingdataManager.EditResourceItemListByAssociation(resourceassociationmodel);
        }
        #endregion
    }
}
