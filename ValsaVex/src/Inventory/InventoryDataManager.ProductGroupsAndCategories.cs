/*
 * Looks up catalogue reference rows (type lists, property categories, product groups, suppliers
 * and level-zero categories) in ClientContext, checks incoming names against them, and merges
 * incoming product groups and level-zero categories into the database. Lookups return the matching
 * row or null. The name validators trim each name, look it up, and build one formatted resource
 * message for each name with no match. One product group is created together with a log entry
 * inside a single TransactionScope. The two list merges treat id zero as an insert and a positive
 * id as an update, and settle each update by comparing ModifiedDate values.
 */
using System;
using System.Linq;
using System.Transactions;
using System.Collections.Generic;

using ValsaVex.Db;
using ValsaVex.TextResource;
using ValsaVex.Maintenance.Data;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Inventory.Data;
using ValsaVex.CardFile.Data;
using ValsaVex.Security;
using ValsaVex.Security.Data;

using ClassFrameworkEnt = ValsaVex.Inventory.Entity;

using LogActivitiesHelper = ValsaVex.LogActivities.LogActivityExtension;

namespace ValsaVex.Inventory
{
    public partial class InventoryDataManager : DataManager
    {
        /// <summary>
        /// Returns one message per unknown type name; an empty list gives an empty result. A null
        /// list or a null element throws, because Select and Trim run on it. For example, with
        /// ["Food ", "Toys"] where only "Food" is stored, the result holds one message formatted
        /// with "Toys".
        /// </summary>
        public IList<string> ValidateCategoryTypeText(List<string> categorytypenamelist)
        {
            return categorytypenamelist.Select(vcattypeitem => vcattypeitem.Trim())
               .Select(vCurrentTypeIterator => new { vCurrentTypeIterator, itemTypeExists = GetCategoryTypeName(vCurrentTypeIterator) })
                .Select(a => new { a, isTypeValid = (a.itemTypeExists != null) })
                .Where(a => !a.isTypeValid)
                .Select(a => string.Format(apilibcommon.categoryinvalidtype, a.a.vCurrentTypeIterator)).ToList();
        }

        public List<AccTypeList> ValidateCatalogueProductTypeNameSafeToRename(int recordnumber, string typename)
        {
            // A null result means no other row already uses the name, so null signals that the
            // rename can go ahead; an empty match list is turned into null for that reason.
            List<AccTypeList> validateIteme = ValidateCatalogueTypeRenameByRecordIdandTypeName(recordnumber, typename);
            return validateIteme != null && validateIteme.Count > 0 ? validateIteme : null;
        }

        public List<AccTypeList> ValidateCatalogueTypeRenameByRecordIdandTypeName(int recordnumber, string typeName)
        {
            // Leaves out the row being renamed, so keeping its own name is not a clash; the names
            // are compared after ToLower, so renaming id 5 to "Food" matches id 7 holding "FOOD".
            return ClientContext.AccTypeLists.Where(pr => pr.Id != recordnumber && pr.Type.ToLower() == typeName.ToLower()).ToList();
        }       

        public PropertyCategory GetPropertyCategoryNameName(string name)
        {
            // SingleOrDefault throws if the predicate matches more than one category row.
            return ClientContext.PropertyCategory.Where(PropertyCategoryPredicate.IsCategoryNameExists(name)).SingleOrDefault();
        }

        public bool ValidateProductPropertyByName(string propertyName)
        {
            return ClientContext.PropertyCategory.Where(PropertyCategoryPredicate.IsCategoryNameExists(propertyName)).Any();
        }

        public bool ValidateProductPropertyCode(int code)
        {
            // Only checks that a row exists; the row itself is not loaded.
            return ClientContext.PropertyCategory.Where(PropertyCategoryPredicate.IsIdIn(code)).Any();
        }

        public IList<string> ValidateCatalogueGroupNames(List<string> cataloguegroupnames)
        {
            // A null list returns null here, unlike ValidateCategoryTypeText, which throws on
            // null.
            if (cataloguegroupnames == null)
            {
                return null;
            }

            // Each trimmed name goes through GetProductGroupNameExists, so a name stored on two
            // group rows throws instead of counting as valid.
            return cataloguegroupnames.Select(vgroupitem => vgroupitem.Trim())
                .Select(vCurrentIteratorGroupName => new { vCurrentIteratorGroupName, itemGroupNameExists = GetProductGroupNameExists(vCurrentIteratorGroupName) })
                .Select(a => new { a, isGroupValid = (a.itemGroupNameExists != null) })
                .Where(a => !a.isGroupValid)
                .Select(a => string.Format(apilibcommon.categoryproductgroupnameinvalid, a.a.vCurrentIteratorGroupName)).ToList();
        }

        public RefProductGroup GetProductGroupNameExists(string productgroupName)
        {
            // SingleOrDefault returns null when nothing matches and throws when more than one
            // group matches.
            return ClientContext.RefProductGroups.Where(RefProductGroupPredicate.IsGroupExists(productgroupName)).SingleOrDefault();
        }

        public bool ProductGroupNameExists(string productgroupName)
        {
            // True when at least one group matches; unlike GetProductGroupNameExists, this does
            // not throw on duplicates.
            return ClientContext.RefProductGroups.Where(RefProductGroupPredicate.IsGroupExists(productgroupName)).Count() <= 0 ? false : true;
        }

        public Suppliers GetSupplierBySupplierName(string suppliername)
        {
            return ClientContext.Suppliers.Where(SuppliersPredicate.NameIs(suppliername)).SingleOrDefault();
        }

        public AccTypeList GetCategoryTypeName(string categorytypename)
        {
            // FirstOrDefault accepts duplicate type rows and returns the first one, so the type
            // validator never throws on duplicates.
            return ClientContext.AccTypeLists.Where(AccTypeListPredicate.IsTypeExists(categorytypename)).FirstOrDefault();
        }

        public AccCat0 GetCategoryZeroByName(string categoryname)
        {
            return ClientContext.AccCat0.Where(AccCat0Predicate.IsCategoryAvailable(categoryname)).FirstOrDefault();
        }

        public AccCat0 GetCategoryZeroById(int id)
        {
            // Lookup by id uses SingleOrDefault, while lookup by name uses FirstOrDefault and
            // accepts duplicates.
            return ClientContext.AccCat0.Where(AccCat0Predicate.IsCategoryIdAvailable(id)).SingleOrDefault();
        }

        public ClassFrameworkEnt.RefProductGroup CreateProductGroupData(ClassFrameworkEnt.RefProductGroup productrefgroupdata)
        {
            var _db = ClientContext;

            // The group insert and the log insert share this scope and are committed only when
            // Complete is reached.
            using (var _TransactionScope = new TransactionScope())
            {
                try
                {
                    // BmpLogo, GiftCardEnabled and ReconcileIndicator are not set from the input,
                    // so the returned copy shows whatever the saved row holds for them.
                    var refproductgroup_data = new RefProductGroup()
                    {
                        ProdGroup = productrefgroupdata.ProdGroup,
                        Cat0 = productrefgroupdata.Cat0,
                        SpeedButtonRegion = productrefgroupdata.SpeedButtonRegion,
                        AccountRef = productrefgroupdata.AccountRef,
                        Colour = productrefgroupdata.Colour,
                        GST = productrefgroupdata.GST,
                        MinQty = productrefgroupdata.MinQty,
                        EpayEnabled = productrefgroupdata.EpayEnabled,
                        EpayGiftCardEnabled = productrefgroupdata.EpayGiftCardEnabled,
                        IsBundle = productrefgroupdata.IsBundle,
                        ModifiedDate = DateTime.Now,
                        CreatedDate = DateTime.Now,
                        ModifiedDateUTC = DateTime.UtcNow
                    };

                    _db.RefProductGroups.InsertOnSubmit(refproductgroup_data);

                    // Submitting before the log is built means the log details and the returned
                    // copy are read from the row after it is saved.
                    _db.SubmitChanges();

                    LogAction _security_id = LogAction.Create;

                    string _security_desc = LogActivitiesHelper.ProductRefGroupLogDetails(refproductgroup_data);

                    // Branch, screen, user and super-user values come from instance state; a null
                    // or whitespace-only value is logged as an empty string.
                    string _branch_code = (!string.IsNullOrWhiteSpace(branchcode)) ? branchcode : "";

                    string _frm_name = ((!string.IsNullOrWhiteSpace(screenname))) ? screenname : string.Empty;

                    // The same detail text serves as both the log description and the reason text.
                    string _sup_reason_name = _security_desc;

                    GlobalEnumerationSettings.GlobalReasonType _reason_type = GlobalEnumerationSettings.GlobalReasonType.Reason;

                    string _employee_name = (!string.IsNullOrWhiteSpace(username)) ? username : string.Empty;

                    string _supuser_name = (!string.IsNullOrWhiteSpace(superuserid)) ? superuserid : string.Empty;

                    LogFile objLogFile = LogActivitiesHelper.LogEntryAction(_security_id, _frm_name, _sup_reason_name, _reason_type, _employee_name, _branch_code, _supuser_name);

                    // When no log entry is produced, the group is still committed without one.
                    if (objLogFile != null)
                    {
                        _db.LogFiles.InsertOnSubmit(objLogFile);

                        _db.SubmitChanges();
                    }

                    _TransactionScope.Complete();

                    return new ClassFrameworkEnt.RefProductGroup()
                    {
                       GroupId = refproductgroup_data.GroupId,
                       AccountRef = refproductgroup_data.AccountRef,
                       BmpLogo = refproductgroup_data.BmpLogo,
                       Cat0 = refproductgroup_data.Cat0,
                       Colour = refproductgroup_data.Colour,
                       CreatedDate = refproductgroup_data.CreatedDate,
                       EpayEnabled = refproductgroup_data.EpayEnabled,
                       EpayGiftCardEnabled = refproductgroup_data.EpayGiftCardEnabled,
                       GiftCardEnabled = refproductgroup_data.GiftCardEnabled,
                       GST = refproductgroup_data.GST,
                       IsBundle = refproductgroup_data.IsBundle,
                       MinQty = refproductgroup_data.MinQty,
                       ModifiedDate = refproductgroup_data.ModifiedDate,
                       ProdGroup = refproductgroup_data.ProdGroup,
                       ReconcileIndicator = refproductgroup_data.ReconcileIndicator,
                       SpeedButtonRegion = refproductgroup_data.SpeedButtonRegion
                    };

                }
                catch (Exception)
                {
                    // Disposing without Complete rolls back both inserts. Any failure comes back
                    // as null, so callers cannot tell which step failed.
                    _TransactionScope?.Dispose();
                    return null;
                }
            }

        }

        public IList<RefProductGroup> CatalogueGroupListModifyAdd(List<ValsaVex.Inventory.Data.RefProductGroup> proposedlistforgroups)
        {

            // Only a null list throws; an empty list falls through and returns null.
            if (proposedlistforgroups == null)
            {
                throw new ArgumentNullException(apilibcommon.inventorygroupnameempty);
            }

            var _returntransaction = new List<RefProductGroup>();

            var _db = ClientContext;

            // This snapshot of all groups is loaded once and used only to check whether an
            // incoming GroupId exists.
            var _allExistingItems = _db.RefProductGroups.ToList();

            // Items are split by GroupId: positive ids are updated and zero ids are inserted.
            // Negative ids fall into neither list and are ignored.
            var _lsitecteditemforupdate = proposedlistforgroups.Where(o => o.GroupId > 0).ToList();

            var _lsitecteditemforinsert = proposedlistforgroups.Where(o => o.GroupId == 0).ToList();

            #region UPDATE PROCESS

            foreach (var voldItemforUpdate in _lsitecteditemforupdate)
            {
                //CHECK IF EXIST IN DATA TABLE
                if (_allExistingItems.Count(i => i.GroupId == voldItemforUpdate.GroupId) > 0)
                {
                    var _vUpdatedObjtoSave = _db.RefProductGroups.FirstOrDefault(m => m.GroupId == voldItemforUpdate.GroupId);
                    if (_vUpdatedObjtoSave != null)
                    {
                        // Trimmed so that stored names with trailing spaces still match their type
                        // rows; a null stored name throws here.
                        string _productgroupname = _vUpdatedObjtoSave.ProdGroup.Trim();
                        // This matches type rows case-insensitively against the stored name and
                        // rewrites them to the trimmed incoming name when the incoming row is newer,
                        // otherwise to the trimmed stored name, so they follow the group below.
                        var _listofallAssignedTypes = _db.AccTypeLists.Where(n => n.ProdGroupId.ToLower() == _productgroupname.ToLower()).ToList();
                        if (_listofallAssignedTypes != null && _listofallAssignedTypes.Any())
                        {
                            foreach (var _eachitemtype in _listofallAssignedTypes)
                            {
                                _eachitemtype.ProdGroupId = (voldItemforUpdate.ModifiedDate > _vUpdatedObjtoSave.ModifiedDate ? voldItemforUpdate.ProdGroup : _productgroupname).Trim();
                                _eachitemtype.LastModified = DateTime.Now;
                                // Each type row is saved by its own SubmitChanges call inside the
                                // loop.
                                _db.SubmitChanges();
                            }
                        }

                        // The incoming row wins only when it is newer. If it is older, the stored
                        // ModifiedDate is kept; for example, stored 10:05 and incoming 10:00 leaves
                        // 10:05 with no field changes. Equal dates change nothing.
                        if (voldItemforUpdate.ModifiedDate > _vUpdatedObjtoSave.ModifiedDate)
                        {
                            _vUpdatedObjtoSave.Cat0 = voldItemforUpdate.Cat0;
                            _vUpdatedObjtoSave.Colour = voldItemforUpdate.Colour;
                            _vUpdatedObjtoSave.GST = voldItemforUpdate.GST;
                            _vUpdatedObjtoSave.ProdGroup = voldItemforUpdate.ProdGroup;
                            _vUpdatedObjtoSave.SpeedButtonRegion = voldItemforUpdate.SpeedButtonRegion;
                            _vUpdatedObjtoSave.AccountRef = voldItemforUpdate.AccountRef;
                            _vUpdatedObjtoSave.MinQty = voldItemforUpdate.MinQty;
                            _vUpdatedObjtoSave.IsBundle = voldItemforUpdate.IsBundle;
                            _vUpdatedObjtoSave.ModifiedDate = voldItemforUpdate.ModifiedDate;

                        }
                        // Submitted even when the stored row was newer and nothing changed.
                        _db.SubmitChanges();

                        // The incoming object is added, not the stored row, so the result shows
                        // the incoming values even when the stored ones were kept.
                        _returntransaction.Add(voldItemforUpdate);
                    }
                    // Reached only if the row disappeared between the snapshot and the lookup. A
                    // new row is then inserted with a new id and today's dates, not the incoming
                    // GroupId and ModifiedDate.
                    if (_vUpdatedObjtoSave == null)
                    {
                        RefProductGroup _objToSave = new RefProductGroup()
                        {
                            ProdGroup = voldItemforUpdate.ProdGroup,
                            Cat0 = voldItemforUpdate.Cat0,
                            SpeedButtonRegion = voldItemforUpdate.SpeedButtonRegion,
                            AccountRef = voldItemforUpdate.AccountRef,
                            Colour = voldItemforUpdate.Colour,
                            GST = voldItemforUpdate.GST,
                            MinQty = voldItemforUpdate.MinQty,
                            EpayEnabled = voldItemforUpdate.EpayEnabled,
                            EpayGiftCardEnabled = voldItemforUpdate.EpayGiftCardEnabled,
                            IsBundle = voldItemforUpdate.IsBundle,
                            ModifiedDate = DateTime.Now,
                            CreatedDate = DateTime.Now
                        };
                        _db.RefProductGroups.InsertOnSubmit(_objToSave);
                        _db.SubmitChanges();
                        _returntransaction.Add(_objToSave);
                    }
                }
            }

        #endregion

        #region INSERT PROCESS

            var _listviewModel = new List<RefProductGroup>();

            foreach (var item in _lsitecteditemforinsert)
            {
                // Both dates are set to now and the incoming dates are dropped. No name check is
                // made, so a name that matches an existing group is inserted as a new row.
                _listviewModel.Add(new RefProductGroup()
                {
                    ProdGroup = item.ProdGroup,
                    Cat0 = item.Cat0,
                    SpeedButtonRegion = item.SpeedButtonRegion,
                    AccountRef = item.AccountRef,
                    Colour = item.Colour,
                    GST = item.GST,
                    MinQty = item.MinQty,
                    EpayEnabled = item.EpayEnabled,
                    EpayGiftCardEnabled = item.EpayGiftCardEnabled,
                    IsBundle = item.IsBundle,
                    ModifiedDate = DateTime.Now,
                    CreatedDate = DateTime.Now
                });
            }

            #endregion

            #region INSERT INTO DB PROCESS

            if (_listviewModel.Any())
            {
                //SAVING LIST TO DB
                _db.RefProductGroups.InsertAllOnSubmit(_listviewModel);
                // All new groups are saved with one SubmitChanges call after the updates.
                _db.SubmitChanges();
                _returntransaction.AddRange(_listviewModel);
            }

            #endregion

            // An empty result becomes null, so null means nothing was updated or inserted.
            return _returntransaction.Any() ? _returntransaction : null;
        }

        public IList<string> ValidateCatalogueZeroNameValidation(List<AccCat0> categorylist)
        {
            var _db = ClientContext;
            var _returnerrorlist = new List<string>();
            // Descriptions are lowercased on both sides for a case-insensitive match; a null
            // Description in the input throws.
            List<string> nameList = categorylist.Select(u => u.Description.ToLower()).ToList();
            var _lsitecteditemallreadyexist = _db.AccCat0.Where(k => nameList.Contains(k.Description.ToLower())).ToList();
            // ToList always gives a list, so the method returns the stored descriptions in their
            // stored casing, or an empty list when none match.
            if (_lsitecteditemallreadyexist != null)
            {
                foreach (var item in _lsitecteditemallreadyexist)
                {
                    _returnerrorlist.Add(item.Description);
                }
                return _returnerrorlist;
            }
            return null;
        }

        public IList<AccCat0> ModifyAddCategoryZeroList(List<AccCat0> categoryZeroList)
        {
            var _db = ClientContext;

            var _returntransaction = new List<AccCat0>();

            // Id zero is inserted and a positive id is updated further down; negative ids are
            // ignored.
            var _lsitecteditemforInsert = categoryZeroList.Where(u => u.ID == 0).ToList();

            var _allExistingItems = _db.AccCat0.ToList();

            //INSERT
            var _listviewModel_ForInsert = new List<AccCat0>();

            foreach (var vaddItem in _lsitecteditemforInsert)
            {
                // The match is exact and case-sensitive against the snapshot, so "Food" is
                // inserted when only "food" is stored. The snapshot is not refreshed, so two equal
                // new names in the input are both inserted.
                if (_allExistingItems.Exists(i => i.Description == vaddItem.Description) == false)
                {
                    _listviewModel_ForInsert.Add(new AccCat0()
                    {
                        Description = vaddItem.Description,
                        DateCreated = DateTime.Now,
                        ModifiedDate = DateTime.Now
                    });
                }
                else
                {
                    // For a name that already exists, only its ModifiedDate is moved to now; the
                    // row is returned as if it had been saved.
                    var refItem = _db.AccCat0.Where(AccCat0Predicate.IsCategoryAvailable(vaddItem.Description)).FirstOrDefault();
                    if (refItem != null)
                    {
                        refItem.ModifiedDate = DateTime.Now;
                        _db.SubmitChanges();
                        _returntransaction.Add(refItem);
                    }
                }
            }

            if (_listviewModel_ForInsert.Any())
            {
                _db.AccCat0.InsertAllOnSubmit(_listviewModel_ForInsert);
                // New categories are submitted together before any update is handled.
                _db.SubmitChanges();
                _returntransaction.AddRange(_listviewModel_ForInsert);
            }

            //UPDATE
            var _lsitecteditemforUpdate = categoryZeroList.Where(u => u.ID > 0).ToList();

            foreach (var voldItemforUpdate in _lsitecteditemforUpdate)
            {
                //CHECK AVAILABILITY IF IT IS REALLY EXISTS
                var vrefitemtocompare = _db.AccCat0.Where(AccCat0Predicate.IsCategoryIdAvailable(voldItemforUpdate.ID)).FirstOrDefault();
                if (vrefitemtocompare != null)
                {
                    // When the stored row is newer, the description is kept and only ModifiedDate
                    // moves to now. For example, stored 10:05 with incoming 10:00 keeps the stored
                    // name.
                    if (vrefitemtocompare.ModifiedDate > voldItemforUpdate.ModifiedDate)
                    {
                        vrefitemtocompare.Description = vrefitemtocompare.Description;
                        vrefitemtocompare.ModifiedDate = DateTime.Now;
                    }

                    // This runs after the check above may already have set the date to now, so it
                    // passes only for an incoming date later than that. Equal dates change
                    // nothing.
                    if (vrefitemtocompare.ModifiedDate < voldItemforUpdate.ModifiedDate)
                    {
                        vrefitemtocompare.Description = voldItemforUpdate.Description;
                        vrefitemtocompare.ModifiedDate = DateTime.Now;
                    }
                    // Submitted even when neither branch changed the row.
                    _db.SubmitChanges();
                    _returntransaction.Add(vrefitemtocompare);
                }

                // An id that is not found is inserted as a new row with a new id, using the
                // incoming description and today's dates.
                if (vrefitemtocompare == null)
                {
                    AccCat0 _objInsertToSave = new AccCat0()
                    {
                        Description = voldItemforUpdate.Description,
                        DateCreated = DateTime.Now,
                        ModifiedDate = DateTime.Now
                    };
                    _db.AccCat0.InsertOnSubmit(_objInsertToSave);
                    _db.SubmitChanges();
                    _returntransaction.Add(_objInsertToSave);
                }
            }

            // Returns null instead of an empty list when nothing was inserted, touched or updated.
            return _returntransaction.Any() ? _returntransaction : null;
        }       

    }
}
