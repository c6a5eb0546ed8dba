/*
 * Validates and imports rows of a column-mapped file into the PlanTemplateImport table, then
 * reconciles the commission, bonus and rebate amounts held on PlanTemplates against those imported
 * rows. Validate and Import both run ClearAttribute3InvalidData before using the rows. Import
 * writes each row by CODE, stores ATTRIBUTE1 multiplied by 1.1, and gives rows marked "Complex
 * Data" their own matching rules. RemValueNeedUpdateInPlanTemplate either applies the imported
 * amounts to each plan or only records them as pending in the UpdatingAmount fields, which Update
 * later applies. Every method opens its own CpContext from the login code and materialises results
 * with ToList before that context is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Tool.Import;
using System.Text.RegularExpressions;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using ValsaVex.Db;
using System.Data;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Data.Linq.Mapping;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.PlanTemplateImport
{
    /// <summary>
    /// Fills in the validation and import steps that BaseImportHelper calls, and adds static
    /// queries and updates over the PlanTemplateImport and PlanTemplates tables.
    /// </summary>
    public class PlanTemplateImportHelper : BaseImportHelper
    {
        /// <summary>
        /// Number styles shared by the Byte and Decimal parsing in ParseValue. They allow
        /// surrounding whitespace, a leading or trailing sign, a decimal point, thousands
        /// separators and a currency symbol, but no exponent. No format provider is passed, so the
        /// current culture decides the symbols; under en-US " $1,234.50 " parses to 1234.50.
        /// </summary>
        private const NumberStyles ImportNumberStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol;

        /// <summary>
        /// Reads the file with its header and then runs the checks in order: required headers,
        /// equal column counts per line, ATTRIBUTE3 cleanup, then field lengths. Every path that
        /// reaches the end returns true, so any failure has to come out of the base-class checks.
        /// </summary>
        protected override bool Validate(String loginCode, string filePath, List<ColumnMapping> columnMapping)
        {
            this.filePath = filePath;

            List<string[]> allLinesFromImportFile = GetAllLinesFromImportFileWithHeader(filePath);

            // Compares only the friendly names of the columns marked required with the header row
            // of the file.
            CheckHeaderHasAllRequiredField(columnMapping.Where(x => x.ColumnRequired).Select(x => x.FriendlyName), GetImportFileHeader(filePath));

            CheckAllLinesHasSameColumnCount(allLinesFromImportFile);

            // ATTRIBUTE3 is cleaned before the length check, so a long non-numeric value that
            // becomes "0" is not reported as too long.
            allLinesFromImportFile = ClearAttribute3InvalidData(allLinesFromImportFile, columnMapping);

            // Measures the cleaned rows, so the lengths checked match what Import will later store
            // for ATTRIBUTE3.
            CheckAllLinesColumnValueLengthExceed(allLinesFromImportFile, columnMapping);

            return true;
        }


        /// <summary>
        /// Sets the ATTRIBUTE3 cell to "0" in any row whose value is not made up only of digits.
        /// The string arrays are changed in place and the same list is returned. When the list is
        /// null or empty, or no mapping has the friendly name "ATTRIBUTE3", the input is returned
        /// untouched. withColumnHeader tells the method to skip row 0.
        /// </summary>
        public List<string[]> ClearAttribute3InvalidData(List<string[]> allLinesFromImportFile, List<ColumnMapping> columnMapping, bool withColumnHeader = true)
        {
            // Only ASCII digits match, and the empty string matches as well. So "" and "24" are
            // kept, while "24 months", "-1" and "1.5" all become "0".
            string regexString = @"^[0-9]*$";
            if (allLinesFromImportFile != null && allLinesFromImportFile.Count() > 0)
            {
                // The lookup uses the friendly name with an exact, case-sensitive match. If
                // several mappings share that name, the first one wins.
                ColumnMapping attribute3Mapping = columnMapping.Where(x => x.FriendlyName == "ATTRIBUTE3").FirstOrDefault();
                if (attribute3Mapping != null)
                {
                    int attribute3Index = attribute3Mapping.ColumnIndex;

                    // Starting at 1 keeps the header cell out of the rewrite when the list still
                    // holds the header row.
                    for (int i = withColumnHeader ? 1 : 0; i < allLinesFromImportFile.Count(); i++)
                    {
                        // Regex.IsMatch throws ArgumentNullException on a null input, so every row
                        // must have a cell at attribute3Index.
                        if (!Regex.IsMatch(allLinesFromImportFile[i][attribute3Index], regexString))
                        {
                            allLinesFromImportFile[i][attribute3Index] = "0";
                        }
                    }
                }
            }

            return allLinesFromImportFile;
        }


        /// <summary>
        /// Writes the file's rows to the database with one context and a single SubmitChanges at
        /// the end, then makes a second pass over "Complex Data" rows using fresh contexts. An
        /// error in one row is printed and that row is skipped, so the remaining rows are still
        /// processed.
        /// </summary>
        protected override void Import(String loginCode, string filePath, List<ColumnMapping> columnMapping, string excutedUserID, DateTime endDate)
        {
            using (CpContext dbContext = DbFactory.Instance.CreateDataContext<CpContext>(loginCode))
            {
                // Loads the whole table into memory so that every file row is matched by CODE in
                // LINQ to Objects rather than by a query per row.
                List<PlanTemplateImport> allPlanTemplates = dbContext.PlanTemplateImport.ToList();

                List<string[]> allLinesFromImportFile = GetAllLinesFromImportFileWithoutHeader(filePath);

                // The header is already removed here, so withColumnHeader is false and row 0 is
                // cleaned as data.
                allLinesFromImportFile = ClearAttribute3InvalidData(allLinesFromImportFile, columnMapping, false);

                // Single throws unless exactly one mapping has the field name CODE in any letter
                // case. The whole import stops before any row is read in that case.
                int primaryKeyIndex = columnMapping.Where(x => x.FieldName.Equals("CODE", StringComparison.OrdinalIgnoreCase)).Single().ColumnIndex;
                // This snapshot is taken before any change in this run. It is therefore compared
                // with values that are already stored, which already include the ×1.1 factor.
                List<PlanTemplateImport> allcomplexdata = GetExpiredComplexDataStructure(loginCode, endDate);

                foreach (string[] lineValue in allLinesFromImportFile)
                {
                    try
                    {
                        // Matches the file's CODE against stored codes ignoring case. If two
                        // stored rows share a code, SingleOrDefault throws and the catch below
                        // skips this file row.
                        PlanTemplateImport planTemplate = allPlanTemplates.Where(x => x.CODE.Equals(lineValue[primaryKeyIndex], StringComparison.OrdinalIgnoreCase)).SingleOrDefault();
                        bool isSubmit = false;
                        // A code not yet stored starts a new entity that is active from now. Only
                        // for such new rows may the primary-key columns be written below.
                        if (planTemplate == null)
                        {
                            planTemplate = new PlanTemplateImport();
                            //add createdate
                            planTemplate.CreateDate = DateTime.Now;
                            planTemplate.Actived = true;
                            isSubmit = true;
                        }


                        foreach (ColumnMapping messageColumnMapping in columnMapping)
                        {
                            // Primary-key columns of an existing row are not overwritten, so its
                            // CODE keeps the stored spelling even when the file differs in letter
                            // case.
                            if (!messageColumnMapping.IsPrimaryKey || isSubmit)
                            {
                                // Finds the property by FieldName ignoring case and sets the
                                // parsed cell value. An unknown field name gives a null
                                // PropertyInfo, and a bad value makes ParseValue throw; both end
                                // in the catch, after earlier columns of an existing, tracked row
                                // have already been changed.
                                planTemplate.GetType().GetProperty(messageColumnMapping.FieldName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance)
                                    .SetValue(planTemplate, ParseValue(lineValue[messageColumnMapping.ColumnIndex], messageColumnMapping.ColumnType), null);
                            }
                        }

                        if (planTemplate != null)
                        {
                            // "Complex Data" rows are reactivated with a fresh CreateDate only
                            // when no stored complex row has the same fields; every other row is
                            // reactivated on each import.
                            if (planTemplate.ATTRIBUTE2 == "Complex Data")
                            {
                                // ATTRIBUTE1 on this entity is still the raw file value, while
                                // stored values are already scaled. The value is scaled the same
                                // way before comparing; for example, a file value of 10 is matched
                                // against a stored 11.00. ATTRIBUTE6, ATTRIBUTE7, CODE and MEANING
                                // play no part in the match.
                                int complexactived = allcomplexdata.Where(i => i.DESCRIPTION == planTemplate.DESCRIPTION
                                               && i.ATTRIBUTE1 == Math.Round((planTemplate.ATTRIBUTE1 * 1.1M), 2)
                                               && i.ATTRIBUTE2 == planTemplate.ATTRIBUTE2
                                               && i.ATTRIBUTE3 == planTemplate.ATTRIBUTE3
                                               && i.ATTRIBUTE4 == planTemplate.ATTRIBUTE4
                                               && i.ATTRIBUTE5 == planTemplate.ATTRIBUTE5
                                               && i.TAG == planTemplate.TAG
                                               && i.ATTRIBUTE8 == planTemplate.ATTRIBUTE8
                                               && i.ATTRIBUTE9 == planTemplate.ATTRIBUTE9).Count();
                                // A count of zero means the snapshot has no identical complex row,
                                // so this one is treated as new and active.
                                if (complexactived == 0)
                                {
                                    planTemplate.CreateDate = DateTime.Now;
                                    planTemplate.Actived = true;
                                    isSubmit = true;
                                }    
                                
                            }
                            else
                            {
                                planTemplate.CreateDate = DateTime.Now;
                                planTemplate.Actived = true;
                                isSubmit = true;
                            }
                        }
                       
                        planTemplate.LastModifiedDate = DateTime.Now;
                        planTemplate.LastModifiedUser = excutedUserID;
                        // Stored ATTRIBUTE1 is the file value times 1.1, rounded to two places
                        // with Math.Round's default rounding to even. For example, 9.99 gives
                        // 10.989, which is stored as 10.99, and 2.25 gives 2.475, which is stored
                        // as 2.48. This runs once per file row, because ATTRIBUTE1 was just
                        // replaced from the file.
                        planTemplate.ATTRIBUTE1 = Math.Round((planTemplate.ATTRIBUTE1 * 1.1m), 2);
                        // An ID of 0 marks an entity that is not yet stored. Existing rows are
                        // already tracked by the context, so they need no call to be saved.
                        if (planTemplate.ID == 0)
                        {
                            dbContext.PlanTemplateImport.InsertOnSubmit(planTemplate);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Row errors are only written to the console, and nothing reports them to
                        // the caller.
                        Console.WriteLine("Error " + ex.Message.ToString());
                    }
                }

                // All inserts and changes from the loop are written in one call. A database error
                // here throws out of Import, unlike the row errors caught above.
                dbContext.SubmitChanges();

            }

            // Runs after the first context is disposed, so the query sees the rows just saved. It
            // takes "Complex Data" rows whose ENDDATE is on or before endDate, or is null.
            List<PlanTemplateImport> allcomplexdataafterinsert1 = GetExpiredComplexDataStructure(loginCode, endDate);
            if (allcomplexdataafterinsert1.Count() > 0) 
            {

                // Rows ending exactly on endDate are loaded but fall into neither this list nor
                // the open-ended one, so they take no part below.
                List<PlanTemplateImport> expireditem = allcomplexdataafterinsert1.Where(a => a.ENDDATE < endDate && a.ENDDATE != null).ToList();

                // Open-ended rows have a null ENDDATE, and only they can receive values from an
                // expired row.
                List<PlanTemplateImport> nullExpirydateitem = allcomplexdataafterinsert1.Where(u => u.ENDDATE == null).ToList();

                if (expireditem.Count() > 0) 
                {
                    foreach (PlanTemplateImport itemcomplexexpired in expireditem)
                    {
                        // Pairs an expired row with open-ended rows by description, tag and the
                        // attributes other than ATTRIBUTE1. When several match, only the first is
                        // updated.
                        var templistsearch = nullExpirydateitem.Where(i => i.DESCRIPTION == itemcomplexexpired.DESCRIPTION
                                          && i.ATTRIBUTE2 == itemcomplexexpired.ATTRIBUTE2
                                          && i.ATTRIBUTE3 == itemcomplexexpired.ATTRIBUTE3
                                          && i.ATTRIBUTE4 == itemcomplexexpired.ATTRIBUTE4
                                          && i.ATTRIBUTE5 == itemcomplexexpired.ATTRIBUTE5
                                          && i.ATTRIBUTE8 == itemcomplexexpired.ATTRIBUTE8
                                          && i.ATTRIBUTE9 == itemcomplexexpired.ATTRIBUTE9
                                          && i.TAG == itemcomplexexpired.TAG).ToList();

                        // An expired row with no open-ended partner is left as it is.
                        if (templistsearch.Count() > 0) 
                        {
                            // Each pair is reloaded by ID in a new context, because the rows in
                            // the lists came from contexts that are already disposed and cannot be
                            // saved through this one.
                            using (CpContext dbContext = DbFactory.Instance.CreateDataContext<CpContext>(loginCode))
                            {
                                // CODE and MEANING are copied from the expired row onto its
                                // open-ended partner and saved at once, one SubmitChanges per
                                // pair.
                                PlanTemplateImport currentitem = dbContext.PlanTemplateImport.Where(o => o.ID == itemcomplexexpired.ID).SingleOrDefault();
                                PlanTemplateImport updateitem = dbContext.PlanTemplateImport.Where(y => y.ID == templistsearch[0].ID).SingleOrDefault();

                                if (currentitem != null) 
                                {
                                    if (updateitem.CODE != currentitem.CODE 
                                        || updateitem.MEANING != currentitem.MEANING
                                        || updateitem.ATTRIBUTE1 != updateitem.ATTRIBUTE1
                                        || updateitem.STARTDATE != updateitem.STARTDATE
                                        || updateitem.ENDDATE != updateitem.ENDDATE)
                                    {
                                        //update   
                                        updateitem.CODE = currentitem.CODE;
                                        updateitem.MEANING = currentitem.MEANING;
                                        updateitem.ATTRIBUTE1 = updateitem.ATTRIBUTE1;
                                        updateitem.STARTDATE = updateitem.STARTDATE;
                                        updateitem.ENDDATE = updateitem.ENDDATE;
                                        dbContext.SubmitChanges();
                                    }
                                    
                                }

                                
                            
                            }
                            
                        }
                        
                    }

                    
                }

                
            }

        }

        /// <summary>
        /// Turns one file cell into the value set on the entity property, choosing by the CLR type
        /// name of the mapped column. Any name not listed returns the raw string.
        /// </summary>
        private object ParseValue(String content, Type type)
        {
            switch (type.Name)
            {
                case "Boolean":
                    // "Y" (case-sensitive) gives true, and otherwise Boolean.Parse is used, which
                    // accepts "true" or "false" in any letter case. So "N" or "y" throws.
                    return content.Equals("Y") ? true : Boolean.Parse(content);
                case "DateTime":
                    // A blank cell gives null, and otherwise the date is parsed with the current
                    // culture.
                    return String.IsNullOrWhiteSpace(content) ? null : (Object)DateTime.Parse(content);
                case "Byte":
                    return String.IsNullOrWhiteSpace(content) ? null : (Object)byte.Parse(content, ImportNumberStyle);
                case "Decimal":
                    // Unlike Byte and DateTime there is no blank check, so an empty cell throws
                    // FormatException and Import skips the row.
                    return Decimal.Parse(content, ImportNumberStyle);
                default:
                    return content;
            }
        }

        /// <summary>
        /// Tells whether the input converts to targetType using the type's TypeDescriptor
        /// converter. Any exception from the conversion gives false.
        /// </summary>
        protected override Boolean IsValidateDataType(String input, Type targetType, String columnFriendlyName)
        {
            // The bool converter does not accept "Y", so "Y" is let through for the ENABLED column
            // only, matching how ParseValue reads booleans.
            if (columnFriendlyName.Equals("ENABLED") && input.Equals("Y") && targetType.Equals(typeof(bool)))
            {
                return true;
            }
            try
            {
                TypeDescriptor.GetConverter(targetType).ConvertFromString(input);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Returns the active, non-excluded import rows in effect on targetDate. That means
        /// STARTDATE is on or before the date and ENDDATE is on or after it, or is null.
        /// </summary>
        static List<PlanTemplateImport> GetPlanTemplateImportByDate(String loginCode, DateTime targetDate)
        {
            // The date filter runs in memory on the list from GetPlanTemplateImportList, so the
            // whole filtered table is loaded first.
            var list = GetPlanTemplateImportList(loginCode)
                .Where(x => (x.ENDDATE >= targetDate || x.ENDDATE == null) && x.STARTDATE <= targetDate && x.Actived == true)
                .ToList();
            return list;
        }

        /// <summary>
        /// Get all available Complex Data complex structure
        /// </summary>
        static List<PlanTemplateImport> GetExpiredComplexDataStructure(String logincode, DateTime targetDate)
        {
            // Despite the name, this returns complex rows both with a null ENDDATE and with one on
            // or before targetDate, and it does not filter on Actived.
            using (CpContext dbContext = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
            {
                // ToList runs the query before the context is disposed; a deferred query returned
                // from here would fail when enumerated.
                var complexdata = dbContext.PlanTemplateImport.Where(t => (t.ENDDATE <= targetDate || t.ENDDATE == null)).Where(t => t.ATTRIBUTE2 == "Complex Data").ToList();
      
                return complexdata;
            }
        }

        /// <summary>
        /// Loads every PlanTemplates row with a short-lived context, so the result is not tracked
        /// for saving.
        /// </summary>
        private static List<PlanTemplates> GetPlanTemplateList(String loginCode)
        {
            using (CpContext dbContext = DbFactory.Instance.CreateDataContext<CpContext>(loginCode))
            {
                var list = dbContext.PlanTemplates.ToList();
                return list;
            }
        }


        /// <summary>
        /// Keeps only active rows and drops two fixed ATTRIBUTE4 values. This filter is translated
        /// to SQL, so it runs in the database.
        /// </summary>
        private static List<PlanTemplateImport> GetPlanTemplateImportList(String loginCode)
        {
            using (CpContext dbContext = DbFactory.Instance.CreateDataContext<CpContext>(loginCode))
            {
                var list = dbContext.PlanTemplateImport
                    .Where(x => x.Actived)
                    .Where(x => x.ATTRIBUTE4 != "TLS1" && x.ATTRIBUTE4 != "Business Partner 20")
                    .ToList();
                return list;
            }
        }

        /// <summary>
        /// Applies pending amounts chosen by the caller, usually taken from
        /// RemValueNeedUpdateInPlanTemplate run with automaticUpdate false. For each flagged
        /// component it swaps values: the stored amount moves into UpdatingAmount and the item's
        /// UpdatingAmount becomes the stored amount.
        /// </summary>
        public static List<PlanTemplates> Update(String loginCode, List<PlanTemplates> planTemplateUpdateList, string excutedUserID)
        {
            using (CpContext dbContext = DbFactory.Instance.CreateDataContext<CpContext>(loginCode))
            {
                var allPlans = dbContext.PlanTemplates.ToList();

                var updatedPlans = new List<PlanTemplates>();

                foreach (var item in planTemplateUpdateList)
                {
                    // Single throws when a code is missing or duplicated. SubmitChanges is then
                    // never reached, so none of the items are saved.
                    var plan = allPlans.Where(x => x.Code == item.Code).Single();

                    // Example: a stored Commission of 50 and an item CommissionUpdatingAmount of
                    // 60 leave Commission at 60 and CommissionUpdatingAmount at 50, so the
                    // previous value stays visible.
                    if (item.CommissionModified)
                    {
                        plan.CommissionUpdatingAmount = plan.Commission;
                        plan.Commission = item.CommissionUpdatingAmount;
                        plan.CommissionModified = true;

                    }

                    if (item.Bonus1Modified)
                    {
                        plan.Bonus1UpdatingAmount = plan.Bonus1;
                        plan.Bonus1 = item.Bonus1UpdatingAmount;
                        plan.Bonus1Modified = true;

                    }

                    if (item.Bonus2Modified)
                    {
                        plan.Bonus2UpdatingAmount = plan.Bonus2;
                        plan.Bonus2 = item.Bonus2UpdatingAmount;
                        plan.Bonus2Modified = true;

                    }

                    if (item.RebateModified)
                    {
                        plan.RebateUpdatingAmount = plan.REBATE;
                        plan.REBATE = item.RebateUpdatingAmount;
                        plan.RebateModified = true;

                    }



                    // The modified date and user are stamped on every listed plan, even when none
                    // of its four flags is set.
                    plan.DateModified = DateTime.Now;
                    plan.UpdatedBy = excutedUserID;

                    updatedPlans.Add(plan);
                }

                dbContext.SubmitChanges();
                return updatedPlans;
            }
        }


        /// <summary>
        /// Hides import rows by clearing Actived rather than deleting them.
        /// GetPlanTemplateImportList then leaves them out of the reconciliation and the tag report.
        /// </summary>
        public static List<PlanTemplateImport> Hide(String loginCode, List<int> hideList, string excutedUserID)
        {
            using (CpContext dbContext = DbFactory.Instance.CreateDataContext<CpContext>(loginCode))
            {
                var allPlans = dbContext.PlanTemplateImport.ToList();

                var updatedPlans = new List<PlanTemplateImport>();

                foreach (var item in hideList)
                {
                    // Single throws for an ID that is not in the table, and then no row in the
                    // list is hidden.
                    var plan = allPlans.Where(x => x.ID == item).Single();

                    plan.Actived = false;

                    plan.LastModifiedUser = excutedUserID;

                    updatedPlans.Add(plan);
                }

                dbContext.SubmitChanges();
                return updatedPlans;
            }
        }

        /// <summary>
        /// Lists import rows in effect on targetDate whose TAG and CODE are both absent from every
        /// Id column of PlanTemplates, leaving out "Complex Data" rows. It can then sort and filter
        /// the result.
        /// </summary>
        public static List<PlanTemplateImport> TagNotExistInPlanTemplate(String loginCode, DateTime targetDate, String sortBy = "", String order = "", String filterBy = "", String filter = "")
        {
            var listPlanImport = GetPlanTemplateImportByDate(loginCode, targetDate);
            var listPlan = GetPlanTemplateList(loginCode);

            // Gathers all four Id columns into one distinct set. A row counts as referenced when
            // either its TAG or its CODE appears in any of them.
            IEnumerable<String> checkListItems = listPlan.Select(x => x.CommissionId).Union(listPlan.Select(x => x.Bonus1Id)).Union(listPlan.Select(x => x.Bonus2Id)).Union(listPlan.Select(x => x.RebateId)).Distinct();

            var query = listPlanImport.Where(y => !checkListItems.Contains(y.TAG) && !checkListItems.Contains(y.CODE)).Where(y => y.ATTRIBUTE2 != "Complex Data").ToList();

            // Only STARTDATE and ENDDATE, in any letter case, change the order, and any other
            // sortBy keeps the list order.
            switch (sortBy.ToUpper())
            {
                case "STARTDATE":
                    // Only the exact text "ACE", in any letter case, sorts ascending, and every
                    // other order value, empty included, sorts descending.
                    if (order.ToUpper().Equals("ACE"))
                    {
                        query = query.OrderBy(x => x.STARTDATE).ToList();
                    }
                    else
                    {
                        query = query.OrderByDescending(x => x.STARTDATE).ToList();
                    }
                    break;
                case "ENDDATE":
                    if (order.ToUpper().Equals("ACE"))
                    {
                        query = query.OrderBy(x => x.ENDDATE).ToList();
                    }
                    else
                    {
                        query = query.OrderByDescending(x => x.ENDDATE).ToList();
                    }
                    break;
                default:
                    break;
            }


            // The filter uses a case-sensitive substring match. An empty filter keeps every row
            // with a non-null value in that column.
            switch (filterBy.ToUpper())
            {
                case "ATTRIBUTE2":
                    query = query.Where(x => x.ATTRIBUTE2.Contains(filter)).ToList();
                    break;
                case "ATTRIBUTE5":
                    query = query.Where(x => x.ATTRIBUTE5.Contains(filter)).ToList();
                    break;
                default:
                    break;
            }
            return query;
        }

        /// <summary>
        /// Compares each plan's Commission, Bonus1, Bonus2 and REBATE with the newest matching
        /// import row in effect on endDate. When automaticUpdate is true, it applies the new value,
        /// keeps the old one in UpdatingAmount and saves. When it is false, it only puts the
        /// proposed value in UpdatingAmount and saves nothing. The plans returned are those with
        /// any Modified flag set.
        /// </summary>
        public static List<PlanTemplates> RemValueNeedUpdateInPlanTemplate(String loginCode, DateTime endDate, Boolean automaticUpdate = true, String excutedUserID = "auto")
        {


            // The import rows are loaded once and searched in memory for every plan and component.
            var allPlanTemplateImport = GetPlanTemplateImportByDate(loginCode, endDate);

            var updatedPlanTemplate = new List<PlanTemplates>();

            using (CpContext dbContext = DbFactory.Instance.CreateDataContext<CpContext>(loginCode))
            {

                // Loaded through the context that is saved at the end, so changes made in
                // automatic mode are tracked.
                var allPlans = dbContext.PlanTemplates.ToList();

                foreach (var objPlanTemplate in allPlans)
                {
                    PlanTemplateImport planTemplateImport;
                    // Get Latest updated Commission amount
                    if (!String.IsNullOrWhiteSpace(objPlanTemplate.CommissionId))
                    {
                        // The literal Id "NULL" means the amount should be zero. A non-zero amount
                        // is zeroed in automatic mode, or 0 is proposed otherwise.
                        if (objPlanTemplate.CommissionId.Equals("NULL"))
                        {
                            // A null Commission also passes this test, because null != 0 is true
                            // for a nullable value, so null is treated as non-zero here.
                            if (objPlanTemplate.Commission != 0)
                            {

                                if (automaticUpdate)
                                {
                                    objPlanTemplate.CommissionUpdatingAmount = objPlanTemplate.Commission;
                                    objPlanTemplate.Commission = 0;
                                }
                                else
                                {
                                    objPlanTemplate.CommissionUpdatingAmount = 0;
                                }

                                objPlanTemplate.CommissionModified = true;

                            }
                        }
                        else
                        {
                            // The commission import must also match the plan's contract period as
                            // text, with a blank ATTRIBUTE3 or "Uncontracted VAS" read as "0". For
                            // example, ContractPeriod 24 matches ATTRIBUTE3 "24", and
                            // ContractPeriod 0 matches a blank one. The newest STARTDATE wins.
                            planTemplateImport = allPlanTemplateImport
                                .Where(x => x.TAG.Equals(objPlanTemplate.CommissionId))
                                .Where(x => x.ATTRIBUTE2 != "Complex Data")
                                .Where(x => objPlanTemplate.ContractPeriod.ToString().Equals(String.IsNullOrWhiteSpace(x.ATTRIBUTE3) || x.ATTRIBUTE3.Equals("Uncontracted VAS") ? "0" : x.ATTRIBUTE3))
                                .OrderByDescending(x => x.STARTDATE)
                                .FirstOrDefault();

                            if (planTemplateImport == null)
                            {
                                //We usually don't have 36 months commission on plan template file, so treat matching with null or empty is a match.
                                planTemplateImport = allPlanTemplateImport
                                .Where(x => x.TAG.Equals(objPlanTemplate.CommissionId) && x.CODE.Equals(objPlanTemplate.CommissionId))
                                .Where(x => x.ATTRIBUTE2 != "Complex Data")
                                .OrderByDescending(x => x.STARTDATE)
                                .FirstOrDefault();
                            }

                            // A match only counts as a change when ATTRIBUTE1, which Import stored
                            // as file value times 1.1, differs from the current amount.
                            if (planTemplateImport != null)
                            {
                                if (objPlanTemplate.Commission != planTemplateImport.ATTRIBUTE1)
                                {
                                    if (automaticUpdate)
                                    {
                                        objPlanTemplate.CommissionUpdatingAmount = objPlanTemplate.Commission;
                                        objPlanTemplate.Commission = planTemplateImport.ATTRIBUTE1;
                                    }
                                    else
                                    {
                                        objPlanTemplate.CommissionUpdatingAmount = planTemplateImport.ATTRIBUTE1;
                                    }

                                    objPlanTemplate.CommissionModified = true;

                                }
                            }
                            else if ((objPlanTemplate.Commission != 0 || objPlanTemplate.Commission == null))
                            {
                                // With no matching import, a commission that is non-zero or null
                                // is zeroed in automatic mode. In manual mode nothing is proposed.
                                if (automaticUpdate)
                                {
                                    objPlanTemplate.CommissionUpdatingAmount = objPlanTemplate.Commission;
                                    objPlanTemplate.Commission = 0;
                                    objPlanTemplate.CommissionModified = true;

                                }
                            }
                        }
                    }

                    // This lookup runs for every plan, whatever CommissionId held above. It
                    // matches "Complex Data" rows by CODE instead of TAG, and when found with a
                    // different amount it overrides any commission chosen above.
                    planTemplateImport = allPlanTemplateImport
                            .Where(x => x.CODE.Equals(objPlanTemplate.CommissionId))
                            .Where(x => x.ATTRIBUTE2.ToString().Equals("Complex Data"))
                            .OrderByDescending(x => x.STARTDATE)
                            .FirstOrDefault();

                    // In automatic mode this overwrites CommissionUpdatingAmount, so it holds the
                    // value from just before this step, not the one from before the run.
                    if (planTemplateImport != null && objPlanTemplate.Commission != planTemplateImport.ATTRIBUTE1)
                    {
                        if (automaticUpdate)
                        {
                            objPlanTemplate.CommissionUpdatingAmount = objPlanTemplate.Commission;
                            objPlanTemplate.Commission = planTemplateImport.ATTRIBUTE1;
                        }
                        else
                        {
                            objPlanTemplate.CommissionUpdatingAmount = planTemplateImport.ATTRIBUTE1;
                        }

                        objPlanTemplate.CommissionModified = true;

                    }

                    // Bonus1 follows the commission rules but matches by TAG only, with no
                    // contract-period test, no CODE fallback and no complex-data step.
                    if (!String.IsNullOrWhiteSpace(objPlanTemplate.Bonus1Id))
                    {
                        if (objPlanTemplate.Bonus1Id.Equals("NULL"))
                        {
                            if (objPlanTemplate.Bonus1 != 0)
                            {

                                if (automaticUpdate)
                                {
                                    objPlanTemplate.Bonus1UpdatingAmount = objPlanTemplate.Bonus1;
                                    objPlanTemplate.Bonus1 = 0;
                                }
                                else
                                {
                                    objPlanTemplate.Bonus1UpdatingAmount = 0;
                                }

                                objPlanTemplate.Bonus1Modified = true;

                            }
                        }
                        else
                        {
                            // The newest STARTDATE among non-complex rows whose TAG equals
                            // Bonus1Id, compared case-sensitively, is taken.
                            planTemplateImport = allPlanTemplateImport
                                .Where(x => x.TAG.Equals(objPlanTemplate.Bonus1Id))
                                .Where(x => x.ATTRIBUTE2 != "Complex Data")
                                .OrderByDescending(x => x.STARTDATE)
                                .FirstOrDefault();

                            if (planTemplateImport != null)
                            {
                                if (objPlanTemplate.Bonus1 != planTemplateImport.ATTRIBUTE1)
                                {
                                    if (automaticUpdate)
                                    {
                                        objPlanTemplate.Bonus1UpdatingAmount = objPlanTemplate.Bonus1;
                                        objPlanTemplate.Bonus1 = planTemplateImport.ATTRIBUTE1;
                                    }
                                    else
                                    {
                                        objPlanTemplate.Bonus1UpdatingAmount = planTemplateImport.ATTRIBUTE1;
                                    }

                                    objPlanTemplate.Bonus1Modified = true;

                                }
                            }
                            else if ((objPlanTemplate.Bonus1 != 0 || objPlanTemplate.Bonus1 == null))
                            {
                                if (automaticUpdate)
                                {
                                    objPlanTemplate.Bonus1UpdatingAmount = objPlanTemplate.Bonus1;
                                    objPlanTemplate.Bonus1 = 0;
                                    objPlanTemplate.Bonus1Modified = true;

                                }
                            }
                        }

                    }

                    // Bonus2 follows the Bonus1 rules. The one difference is that when no import
                    // matches, manual mode also proposes 0 in Bonus2UpdatingAmount.
                    if (!String.IsNullOrWhiteSpace(objPlanTemplate.Bonus2Id))
                    {
                        // "NULL" sets Bonus2Modified in both modes, just as the other components
                        // do.
                        if (objPlanTemplate.Bonus2Id.Equals("NULL"))
                        {
                            if (objPlanTemplate.Bonus2 != 0)
                            {

                                if (automaticUpdate)
                                {
                                    objPlanTemplate.Bonus2UpdatingAmount = objPlanTemplate.Bonus2;
                                    objPlanTemplate.Bonus2 = 0;
                                    objPlanTemplate.Bonus2Modified = true;

                                }
                                else
                                {
                                    objPlanTemplate.Bonus2UpdatingAmount = 0;
                                }

                                objPlanTemplate.Bonus2Modified = true;
                            }

                        }
                        else
                        {
                            // The newest non-complex row whose TAG equals Bonus2Id is taken.
                            planTemplateImport = allPlanTemplateImport
                                .Where(x => x.TAG.Equals(objPlanTemplate.Bonus2Id))
                                .Where(x => x.ATTRIBUTE2 != "Complex Data")
                                .OrderByDescending(x => x.STARTDATE)
                                .FirstOrDefault();

                            if (planTemplateImport != null)
                            {
                                if (objPlanTemplate.Bonus2 != planTemplateImport.ATTRIBUTE1)
                                {
                                    if (automaticUpdate)
                                    {
                                        objPlanTemplate.Bonus2UpdatingAmount = objPlanTemplate.Bonus2;
                                        objPlanTemplate.Bonus2 = planTemplateImport.ATTRIBUTE1;

                                        objPlanTemplate.Bonus2Modified = true;

                                    }
                                    else
                                    {
                                        objPlanTemplate.Bonus2UpdatingAmount = planTemplateImport.ATTRIBUTE1;

                                        objPlanTemplate.Bonus2Modified = true;

                                    }

                                }
                            }
                            else if ((objPlanTemplate.Bonus2 != 0 || objPlanTemplate.Bonus2 == null))
                            {
                                if (automaticUpdate)
                                {
                                    objPlanTemplate.Bonus2UpdatingAmount = objPlanTemplate.Bonus2;
                                    objPlanTemplate.Bonus2 = 0;
                                    objPlanTemplate.Bonus2Modified = true;

                                }
                                else
                                {
                                    // In manual mode 0 is proposed, but Bonus2Modified is not set
                                    // here, so this plan is only returned if another flag is
                                    // already set.
                                    objPlanTemplate.Bonus2UpdatingAmount = 0;
                                }
                            }
                        }

                    }

                    // REBATE follows the Bonus1 rules: match by TAG, zero it in automatic mode
                    // when nothing matches, and propose nothing in manual mode.
                    if (!String.IsNullOrWhiteSpace(objPlanTemplate.RebateId))
                    {
                        if (objPlanTemplate.RebateId.Equals("NULL"))
                        {
                            if (objPlanTemplate.REBATE != 0)
                            {

                                if (automaticUpdate)
                                {
                                    objPlanTemplate.RebateUpdatingAmount = objPlanTemplate.REBATE;
                                    objPlanTemplate.REBATE = 0;
                                }
                                else
                                {
                                    objPlanTemplate.RebateUpdatingAmount = 0;
                                }

                                objPlanTemplate.RebateModified = true;

                            }
                        }
                        else
                        {
                            planTemplateImport = allPlanTemplateImport
                                .Where(x => x.TAG.Equals(objPlanTemplate.RebateId))
                                .Where(x => x.ATTRIBUTE2 != "Complex Data")
                                .OrderByDescending(x => x.STARTDATE)
                                .FirstOrDefault();

                            if (planTemplateImport != null)
                            {
                                if (objPlanTemplate.REBATE != planTemplateImport.ATTRIBUTE1)
                                {
                                    if (automaticUpdate)
                                    {
                                        objPlanTemplate.RebateUpdatingAmount = objPlanTemplate.REBATE;
                                        objPlanTemplate.REBATE = planTemplateImport.ATTRIBUTE1;
                                    }
                                    else
                                    {
                                        objPlanTemplate.RebateUpdatingAmount = planTemplateImport.ATTRIBUTE1;
                                    }

                                    objPlanTemplate.RebateModified = true;
                                }
                            }
                            else if ((objPlanTemplate.REBATE != 0 || objPlanTemplate.REBATE == null))
                            {
                                if (automaticUpdate)
                                {
                                    objPlanTemplate.RebateUpdatingAmount = objPlanTemplate.REBATE;
                                    objPlanTemplate.REBATE = 0;
                                    objPlanTemplate.RebateModified = true;

                                }
                            }
                        }
                    }

                    // The flags are read from the loaded rows and never cleared here. A plan whose
                    // flag was stored earlier, for example by Update, is returned again even when
                    // nothing changed in this run.
                    if (objPlanTemplate.CommissionModified
                        || objPlanTemplate.Bonus1Modified
                        || objPlanTemplate.Bonus2Modified
                        || objPlanTemplate.RebateModified)
                    {
                        if (automaticUpdate)
                        {
                            objPlanTemplate.UpdatedBy = excutedUserID;
                            objPlanTemplate.DateModified = DateTime.Now;
                        }

                        updatedPlanTemplate.Add(objPlanTemplate);
                    }
                }
                // Manual mode saves nothing, and the returned entities carry the proposed amounts
                // only in memory, detached once the context is disposed.
                if (automaticUpdate)
                {
                    dbContext.SubmitChanges();
                }
            }
            // The caller gets the plans with any component flagged, in table order. Update can
            // take them back and apply them by Code.
            return updatedPlanTemplate;
        }
    }


}
