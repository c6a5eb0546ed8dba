/*
 * Reads and writes maintenance reference tables through ClientContext as part of the
 * MaintenanceDataManager partial class. Supplier product code lookups, except
 * GetSupplierProductInfdrmationBySupplierNameCode, go through GetRefSuppProdCodesQuery, which
 * applies the caller's predicates and then keeps only rows whose PhType joins to a PhTypeLists
 * entry. The remaining methods are single-table reads, counts, inserts and deletes for plan
 * categories, plan templates, booking settings, payment providers, setup and resource data. The
 * freight account and resource readers build their queries inside a CreateNoLockTransaction scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        /// <summary>
        /// Projects the join-filtered rows with the caller's selector, and Distinct then collapses
        /// equal projected values into one entry.
        /// </summary>
        public IList<TEntity> GetFromRefSuppProdCodes<TEntity>(System.Linq.Expressions.Expression<Func<RefSuppProdCodes, TEntity>> selector)
        {
            return GetRefSuppProdCodesQuery().Select(selector).Distinct().ToList();
        }

        /// <summary>
        /// Unlike GetFromRefSuppProdCodes, no Distinct is applied, so the result keeps one entry
        /// per matching row, duplicates included.
        /// </summary>
        public IList<TEntity> GetFromRefSuppProdCodesWithPredicates<TEntity>(System.Linq.Expressions.Expression<Func<RefSuppProdCodes, TEntity>> selector, params System.Linq.Expressions.Expression<Func<RefSuppProdCodes, bool>>[] predicates)
        {
            return GetRefSuppProdCodesQuery(predicates).Select(selector).ToList();
        }

        /// <summary>
        /// Maps each supplier product code to "PhType (Color)", using only codes whose PhType
        /// exists in PhTypeLists.
        /// </summary>
        public IDictionary<string, string> GetNamesFromRefSuppProdCodesBySupProdCodes(IList<string> codes)
        {
            var predicate = RefSuppProdCodes.SupplierProductCodesAre(codes);

            // Sorting by Code only groups equal codes together; it does not fix which of several
            // rows for the same code comes last.
            var tocorrected = GetRefSuppProdCodesQuery(predicate)
                          .Select(d => new
                                      {
                                          Code = d.SupProdCode,
                                          Name = d.PhType,
                                          Color = d.Color
                                      })
                          .OrderBy(d => d.Code)
                          .ToList();

            var result = new Dictionary<string, string>();

            var tocorrectedCount = tocorrected.Count;

            for (var i = 0; i < tocorrectedCount; i++)
            {
                var refSuppProdCode = tocorrected[i];
                // A row with PhType "X" and Color "Red" becomes "X (Red)"; a null Color formats as
                // an empty string, giving "X ()".
                var nameWithColor = string.Format("{0} ({1})", refSuppProdCode.Name, refSuppProdCode.Color);

                // A code can appear in several rows. The later row overwrites the earlier value,
                // so Add never receives a duplicate key and never throws.
                if (result.ContainsKey(refSuppProdCode.Code))
                {
                    result[refSuppProdCode.Code] = nameWithColor;
                    continue;
                }

                result.Add(refSuppProdCode.Code, nameWithColor);
            }

            return result;
        }

        /// <summary>
        /// Get a list of record that matched the given supplier product codes.
        /// </summary>
        /// <param name="codes">A list of supplier product codes</param>
        /// <returns>A list of record identified by the supplier code</returns>
        public IList<RefSuppProdCodes> GetRefSuppProdCodesBySupProdCodes(IList<string> codes)
        {
            // Rows whose PhType has no match in PhTypeLists are excluded by the shared query.
            var predicate = RefSuppProdCodes.SupplierProductCodesAre(codes);
            var query = GetRefSuppProdCodesQuery(predicate);
            return query.ToList();
        }
        public IList<RefSuppProdCodes> GetRefSuppProdCodesByPredicates(params System.Linq.Expressions.Expression<Func<RefSuppProdCodes, bool>>[] predicates)
        {
            return GetRefSuppProdCodesQuery(predicates).ToList();
        }

        /// <summary>
        /// Shared base for the supplier product code lookups above: the predicates are handed to
        /// Where before the PhTypeLists join is applied.
        /// </summary>
        private IQueryable<RefSuppProdCodes> GetRefSuppProdCodesQuery(
            params System.Linq.Expressions.Expression<Func<RefSuppProdCodes, bool>>[] predicates)
        {
            var qRefSuppProdCodes = ClientContext.RefSuppProdCodes.Where(predicates);

            return AlsoExistsInPhTypeList(qRefSuppProdCodes);
        }

        private IQueryable<RefSuppProdCodes> AlsoExistsInPhTypeList(IQueryable<RefSuppProdCodes> query)
        {
            // The inner join drops rows with no PhTypeLists match. A row is repeated once for
            // every PhTypeLists entry that has the same Type.
            var qQueryRefPhTypeList = from d in query
                                      join e in ClientContext.PhTypeLists on d.PhType equals e.Type
                                      where e.Type != null
                                      select d;

            return qQueryRefPhTypeList;
        }

        /// <summary>
        /// Filters by supplier and product code directly, without the PhTypeLists join. It returns
        /// null rather than an empty list when nothing matches, so callers must check for null.
        /// </summary>
        public IList<RefSuppProdCodes> GetSupplierProductInfdrmationBySupplierNameCode(string supplierid, string productcode)
        {
            var qregions = ClientContext;
            var ListofRefSuppProdCodes = new List<RefSuppProdCodes>();

            ListofRefSuppProdCodes =
                qregions.RefSuppProdCodes.Where(RefSuppProdCodes.SupplierNameIs(supplierid)).Where(
                    RefSuppProdCodes.ProductCodeIs(productcode)).ToList();

            if (ListofRefSuppProdCodes.Count > 0)
            {
                return ListofRefSuppProdCodes;
            }
            ListofRefSuppProdCodes = null;
            return ListofRefSuppProdCodes;
        }

        /// <summary>
        /// SingleOrDefault returns null when Miscellaneous is empty and throws if more than one row
        /// exists.
        /// </summary>
        public string GetCat4Name()
        {
            return ClientContext.Miscellaneous.Select(d => d.Cat4Head).SingleOrDefault();
        }

        /// <summary>
        /// FirstOrDefault tolerates several Miscellaneous rows and returns whichever the database
        /// yields first.
        /// </summary>
        public Miscellaneous GetMiscellaneous()
        {
            return ClientContext.Miscellaneous.FirstOrDefault();
        }

        public int CountPlanListsByCategoryName(string name)
        {
            var qPlanList = ClientContext.PlanLists.Where(PlanListsPredicate.CategoryNameIs(name));
            return qPlanList.Count();
        }

        public int DeletePlanCat(int id)
        {
            return ClientContext.PlanCats.DeleteByPrimaryKey(id);
        }

        public List<PlanCategory> GetAllPlanCategories()
        {
            var qPlanCat = ClientContext.PlanCats.Select(ValsaVex.Maintenance.Data.PlanCat.GetPlanCategory());
            return qPlanCat.ToList();
        }

        public PlanCategory GetPlanCategory(int id)
        {
            // Returns null when no category has this id.
            var qPlanCat = ClientContext.PlanCats.Where(PlanCat.IdIs(id))
                .Select(PlanCat.GetPlanCategory()).FirstOrDefault();

            return qPlanCat;
        }

        public PlanCategory GetPlanCategoryByName(string name)
        {
            var qPlanCat = ClientContext.PlanCats.Where(PlanCat.NameIs(name))
                .Select(PlanCat.GetPlanCategory()).FirstOrDefault();

            return qPlanCat;
        }

        public string GetPlanCategoryName(int id)
        {
            // Returns null for an unknown id and throws if the id matches more than one row.
            var qName = ClientContext.PlanCats.Where(PlanCat.IdIs(id)).Select(PlanCat.GetName()).SingleOrDefault();
            return qName;
        }

        /// <summary>
        /// The name is trimmed before storing, so "  Gold " is saved as "Gold"; a null name throws
        /// before anything is inserted. The row is submitted immediately.
        /// </summary>
        public PlanCat InsertPlanCat(string name, int? preExpiryDays = null)
        {
            var obj = new PlanCat()
                          {
                              Category = name.Trim(),
                              PreExpiryDays = preExpiryDays
                          };
            var context = ClientContext;
            context.PlanCats.InsertOnSubmit(obj);
            context.SubmitChanges();
            return obj;
        }

        public PlanTemplates GetPlanTemplateByPlanAndPhoneNames(string planName, string phoneName)
        {
            // SingleOrDefault throws when more than one template matches both the plan and phone
            // names.
            return ClientContext.PlanTemplates.Where(PlanTemplatesPredicate.PlanNameIs(planName)).Where(PlanTemplatesPredicate.PhoneNameIs(phoneName)).SingleOrDefault();
        }

        public List<PlanTemplate> GetPlantemplateByDateModified(DateTime? datemodified)
        {
            // AsEnumerable loads every PlanTemplate row and filters in memory. With a null date,
            // all rows are returned.
            var queryResult = ClientContext.PlanTemplate.AsEnumerable();

            if (datemodified.HasValue)
                queryResult = queryResult.Where(i => i.DateModified >= datemodified.Value);

            return queryResult.ToList();
        }

        public int CountSmsUser(string branchCode)
        {
            // Counts reps in the branch whose SmsUser is non-null and not empty or whitespace; an
            // SmsUser of "  " is not counted.
            var qSalesRep = ClientContext.SalesRepLists
                .Where(SalesRepListsPredicate.BranchCodeIs(branchCode))
                .Where(d => !(d.SmsUser == null || d.SmsUser.Trim().Equals("")));

            return qSalesRep.Count();
        }

        public ValsaVex.PaymentMaintenance.Data.PaymentProviders GetPaymentProviderByID(int id)
        {
            // Throws if more than one provider matches the predicate, and returns null if none
            // does.
            var qPaymentProvider = ClientContext.PaymentProviders.Where(ValsaVex.PaymentMaintenance.Data.PaymentProvidersPredicate.isIdExists(id));

            return qPaymentProvider.SingleOrDefault();
        }

        public bool AddVodaFoneOrderTemplateInfromation(List<JalsarioFlatStructure> _vodafonelist)
        {

            try
            {
                // The using block disposes this context when the block ends.
                using (CpContext qContext = ClientContext)
                {
                    // ExecuteCommand runs the truncate at once, before the insert is submitted. If
                    // the later insert fails, the method returns false and the table may already
                    // be empty.
                    qContext.ExecuteCommand("TRUNCATE TABLE [dbo].[tblPhoneAccessoryOrderImportTemplate]");
                    qContext.SubmitChanges();

                    //add all list of the correct vodafone information
                    qContext.JalsarioFlatStructure.InsertAllOnSubmit(_vodafonelist);

                    qContext.SubmitChanges();
                }
                
            }
            catch
            {
                // Any exception from the truncate or the insert is swallowed and reported only as
                // false.
                return false;
            }
            return true;
        }

        public List<JalsarioFlatStructure> ListOfPhoneItems()
        {
            var qListJalsarioItems = from y in ClientContext.JalsarioFlatStructure select y;
            return qListJalsarioItems.ToList();
        }

        public ValsaVex.Maintenance.Data.EmailTemplate getEmailTemplateByID(int emailtemplateid)
        {
            // Only the template marked as the default for this type is considered; if several
            // qualify, the first is returned.
            var qEmailTemplate = from y in ClientContext.EmailTemplate
                                 where y.TemplateType == emailtemplateid && y.DefaultTemplate == true select y;

            return qEmailTemplate.FirstOrDefault();
        }

        public ValsaVex.Maintenance.Data.BookingSettings getBookingSettingsSingle()
        {
            return ClientContext.BookingSettings.SingleOrDefault();
        }


        public bool UpdateOrInsertBookingSettings(ValsaVex.Maintenance.Data.BookingSettings settingsHolder)
        {

            var qContext = ClientContext;
            try
            {
                // An ID of 0 marks a new record to insert. For any other ID, only SubmitChanges
                // runs, so changes are saved only if this context already tracks the object.
                if (settingsHolder.ID == 0)
                {
                    qContext.BookingSettings.InsertOnSubmit(settingsHolder);
                }


                qContext.SubmitChanges();
                
            }
            catch
            {
                return false;
            }
            return true;
        }

        public IList<PlanTemplates> getListOfRepairPlanPhoneTypeByCarrierRepair(string plantype, string phonetype)
        {
            var qContext = ClientContext;
            var qClickContext = ClientContext;

            // Only templates whose Carrier is the literal "repair" are returned. Both arguments
            // are trimmed, so a null argument throws.
            var qListRepairPlan = from t in qContext.PlanTemplates
                                 where t.Carrier == "repair" && t.PlanType == plantype.Trim() && t.PhType == phonetype.Trim()
                              select t;

            return qListRepairPlan.ToList();
        }

        public Setup GetSetupInfrmation()
        {
            // The identity projection returns the Setup row itself; SingleOrDefault throws if the
            // Setups table has more than one row.
            return ClientContext.Setups.Select(setupinformation => setupinformation).SingleOrDefault();


        }

        public RefAccountRef GetFreightAccountReference()
        {
            RefAccountRef result = null;
            // The freight reference is read inside the no-lock scope, and FirstOrDefault picks one
            // row if several are flagged.
            using (CreateNoLockTransaction())
            {
                result = ClientContext.RefAccountRef
                    .Where(RefAccountRefPredicate.IsFreightReference(true))
                    .FirstOrDefault();
            }

            return result;
        }


        public IList<ValsaVex.Booking.Data.TblResourceHeader> GetResourceHeadermodified(DateTime? modifieddatetime)
        {
            // With no date, every booking header is returned. Otherwise only rows passing
            // BookingPredicate.IsModifiedDateless for that value are returned.
            var hasValue = modifieddatetime.HasValue;
            var qContext = ClientContext;

            IEnumerable<ValsaVex.Booking.Data.TblResourceHeader> qBookResourceHeader = null;
            using (CreateNoLockTransaction())
            {
                if (hasValue)
                {
                    qBookResourceHeader = qContext.BookingHeader.Where(ValsaVex.Booking.Data.BookingPredicate.IsModifiedDateless(modifieddatetime.Value));
                }
                else
                {
                    qBookResourceHeader = qContext.BookingHeader;
                }
            }

            return qBookResourceHeader.ToList();
        }

        /// <summary>
        /// Same as GetResourceHeadermodified, but filters on a DateTimeOffset through
        /// isModifieddateGreaterResourceHeaderUTC.
        /// </summary>
        public IList<ValsaVex.Booking.Data.TblResourceHeader> GetResourceHeadermodifiedUTC(DateTimeOffset? modifieddatetimeutc)
        {
            var hasValue = modifieddatetimeutc.HasValue;
            var qContext = ClientContext;

            IEnumerable<ValsaVex.Booking.Data.TblResourceHeader> qBookResourceHeader = null;
            using (CreateNoLockTransaction())
            {
                if (hasValue)
                {
                    qBookResourceHeader = qContext.BookingHeader.Where(ValsaVex.Booking.Data.BookingPredicate.isModifieddateGreaterResourceHeaderUTC(modifieddatetimeutc.Value));
                }
                else
                {
                    qBookResourceHeader = qContext.BookingHeader;
                }
            }

            return qBookResourceHeader.ToList();
        }


        /// <summary>
        /// With no date, all BookingResource rows are returned. Otherwise the rows are filtered by
        /// isResourceItemModifiedDateLess.
        /// </summary>
        public IList<ValsaVex.Booking.TblResource> GetResourceItemListmodified(DateTime? modifieddatetime)
        {
            var hasValue = modifieddatetime.HasValue;
            var qContext = ClientContext;

            IEnumerable<ValsaVex.Booking.TblResource> qBookingResource = null;
            using (CreateNoLockTransaction())
            {
                if (hasValue)
                {
                    qBookingResource = qContext.BookingResource.Where(ValsaVex.Booking.Data.BookingPredicate.isResourceItemModifiedDateLess(modifieddatetime.Value));
                }
                else
                {
                    qBookingResource = qContext.BookingResource;
                }
            }

            return qBookingResource.ToList(); ;
        }

        /// <summary>
        /// DateTimeOffset counterpart of GetResourceItemListmodified, filtering through
        /// isModifieddateGreaterResourceUTC when a value is given.
        /// </summary>
        public IList<ValsaVex.Booking.TblResource> GetResourceItemListmodifiedUTC(DateTimeOffset? modifieddatetimeutc)
        {
            var hasValue = modifieddatetimeutc.HasValue;
            var qContext = ClientContext;

            IEnumerable<ValsaVex.Booking.TblResource> qBookingResource = null;
            using (CreateNoLockTransaction())
            {
                if (hasValue)
                {
                    qBookingResource = qContext.BookingResource.Where(ValsaVex.Booking.Data.BookingPredicate.isModifieddateGreaterResourceUTC(modifieddatetimeutc.Value));
                }
                else
                {
                    qBookingResource = qContext.BookingResource;
                }
            }

            return qBookingResource.ToList(); ;
        }
    }
}
