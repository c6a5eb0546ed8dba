using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using ValsaVex.Db;
using ValsaVex.Maintenance.Data;
using ValsaVex.Reports.Data;

namespace ValsaVex.Tool
{
    /// <summary>
    /// Static helper with no fields; every method opens its own CsvReader or data context and
    /// disposes it before returning.
    /// </summary>
    public class OneZeroPlanTemplateImportHelper
    {
        /// <summary>
        /// Describes one CSV column. FieldName, FriendlyName, DbColumnLength and IsPrimaryKey come
        /// from ReportFields, and DbColumnLength is nullable, since the import reads its .Value.
        /// </summary>
        private class ColumnMapping : ReportFields
        {
            /// <summary>
            /// Selects the parse branch in both validation and import; the mapping list uses only
            /// String, Decimal, Byte and Single.
            /// </summary>
            public DbType DbType { get; set; }
            /// <summary>
            /// Zero-based position of this column in the CSV, filled in while the header row is
            /// read; until then it holds the default 0.
            /// </summary>
            public int ColunmnIndex { get; set; }
        }

        /// <summary>
        /// Builds a new list on every call, so ColunmnIndex values set during one method's header
        /// pass never carry into another call. The one entry with IsPrimaryKey set is Item
        /// Description, mapped to PlanType. It is the row key used for the blank-key and duplicate
        /// checks and for matching stored templates.
        /// </summary>
        private static List<ColumnMapping> GetColumnMappingList()
        {
            return new List<ColumnMapping>
            {
                //Must Required Field
                //Plan Description
                new ColumnMapping
                {
                    // FriendlyName must appear with this exact spelling in the CSV header, and
                    // DbColumnLength bounds the string cells checked in ValidateImportFile.
                    FieldName = "PlanType", FriendlyName = "Item Description",
                    DbType = DbType.String, DbColumnLength = 87, IsPrimaryKey = true
                },
                //Family
                new ColumnMapping
                {
                    FieldName = "Carrier", FriendlyName = "ConnectionFamily",
                    DbType = DbType.String, DbColumnLength = 50
                   
                },
                //Incentive
                new ColumnMapping
                {
                    FieldName = "COMMISSION", FriendlyName = "Incentive",
                    DbType = DbType.Decimal
                },
                //Duration
                new ColumnMapping
                {
                    FieldName = "ContractPeriod", FriendlyName = "Duration",
                    DbType = DbType.Byte
                },
                new ColumnMapping
                {
                    FieldName = "PlanCat", FriendlyName = "ConnectionType",
                    DbType = DbType.String, DbColumnLength = 10
                },
                new ColumnMapping
                {
                    FieldName = "PlnType", FriendlyName = "Product",
                    DbType = DbType.String, DbColumnLength = 55
                },
                new ColumnMapping
                {
                    FieldName = "NetworkType", FriendlyName = "Customer Type",
                    DbType = DbType.String, DbColumnLength = 20
                },
                new ColumnMapping
                {
                    FieldName = "PlanValue", FriendlyName = "PRP5",
                    DbType = DbType.Single
                },
                new ColumnMapping
                {
                    FieldName = "PlanTemplateCode", FriendlyName = "Item Code",
                    DbType = DbType.String, DbColumnLength = 20
                }
            };
        }

        /// <summary>
        /// Returns (true, empty) when every required name occurs among the header cells. Otherwise
        /// it returns (false, the missing names joined by commas in required-list order). Except
        /// uses the default ordinal, case-sensitive string equality, so a header cell "item code"
        /// does not satisfy "Item Code" here, even though the later position lookup ignores case.
        /// Example: a header without PRP5 and Item Code yields (false, "PRP5,Item Code").
        /// </summary>
        private static Tuple<bool,string> CheckRequiredField(IEnumerable<string> requiredFieldList,IEnumerable<string> existedFieldList)
        {
            var returnVal = new Tuple<bool,string>(false,string.Empty);
            // Deferred and distinct: each missing name is yielded once, and the query is evaluated
            // by both Count and Join below.
            var returnFieldList = requiredFieldList.Except(existedFieldList);

            if (returnFieldList.Count() == 0)
            {
                returnVal = Tuple.Create(true, string.Empty);
            }
            else
            {
                returnVal = Tuple.Create(false, String.Join(",", returnFieldList)); 
            }

            return returnVal;
        }


        /// <summary>
        /// Reads the file once and collects per-row problems. It then throws for the first
        /// non-empty category in this order: rows with a different cell count, rows with a blank
        /// key, duplicate keys, strings longer than their DbColumnLength, and values that fail to
        /// parse. Only that category is reported, even if later ones also have entries. The method
        /// returns true only when nothing is found; it never returns false.
        /// </summary>
        public static bool ValidateImportFile(string filePath)
        {
            var columnMappingList = GetColumnMappingList();
            var totalFieldCount = 0;
            // Holds row numbers as given by CsvReader.RowIndex, the same numbering in which this
            // method treats row 1 as the header.
            var missedDataRowIndex = new List<long>(50);
            var missedPrimaryKeyRowIndex = new List<long>(50);
            var primaryKeyColumnIndex = 0;
            var primaryKeyList = new List<string>(50);
            // Keyed by row number, and each value lists the FriendlyName of every failing column
            // in that row, so one row appears once however many of its columns fail.
            var exceedLengthDict = new Dictionary<long, List<string>>(0);
            var incorrectDatatypeDict = new Dictionary<long, List<string>>(0);
            // Checked before the file is opened, because the data-row pass reads each row's key
            // through the key column's position.
            if (columnMappingList.Where(x => x.IsPrimaryKey).Count() == 0)
            {
                throw new ApplicationException(String.Format("primary key can't find in mapping file"));
            }
            using (var csvReader = new CsvReader(filePath))
            {


                foreach (var values in csvReader.RowEnumerator)
                {
                    //Read ColumnMapping In First Row
                    if (csvReader.RowIndex == 1)
                    {
                        // Header row: all FriendlyName values must be present before any column
                        // position is recorded.
                        var csvFileHasField = CheckRequiredField(columnMappingList.Select(field => field.FriendlyName), values);
                        if (!csvFileHasField.Item1)
                        {
                            throw new ApplicationException(String.Format("Required Field:{0} Missing",csvFileHasField.Item2));
                        }

                        // Every data row must later have exactly this many cells, which is what
                        // keeps the ColunmnIndex reads below within the array.
                        totalFieldCount = values.Length;
                        for (var i = 0; i < values.Length; i++)
                        {
                            // Blank header cells are skipped. Matching ignores case, and if two
                            // header cells match the same mapping, the later position wins because
                            // the loop overwrites ColunmnIndex.
                            if (!String.IsNullOrWhiteSpace(values[i]))
                            {
                                var fieldMapping = columnMappingList.Where(x => x.FriendlyName.Equals(values[i], StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                                if (fieldMapping != null)
                                {
                                    fieldMapping.ColunmnIndex = i;
                                    if (fieldMapping.IsPrimaryKey)
                                    {
                                        primaryKeyColumnIndex = i;
                                    }
                                }
                            }
                        }
                    }
                    else //Data Row
                    {
                        // A row with more or fewer cells than the header is recorded and skipped,
                        // so none of its other checks run.
                        if (values.Length != totalFieldCount)
                        {
                            missedDataRowIndex.Add(csvReader.RowIndex);
                            continue;
                        }

                        // A blank key rejects the row before its other cells are checked, and the
                        // key is not added to primaryKeyList.
                        if (String.IsNullOrWhiteSpace(values[primaryKeyColumnIndex]))
                        {
                            missedPrimaryKeyRowIndex.Add(csvReader.RowIndex);
                            continue;
                        }

                        // Keys are kept exactly as written, so the duplicate check below is
                        // case-sensitive: A1 and a1 count as different keys here.
                        primaryKeyList.Add(values[primaryKeyColumnIndex]);

                        foreach (var field in columnMappingList)
                        {
                            // PlanCat gets no length check because ImportFile shortens over-long
                            // values before storing them.
                            if(field.FieldName.Equals("PlanCat"))
                            {
                                continue;
                            }

                            // Blank Duration cells are allowed because ImportFile replaces them
                            // with 0; other blank numeric cells fail their TryParse below.
                            if (field.FieldName.Equals("ContractPeriod") && String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                            {
                                continue;
                            }

                            // Same rule for PRP5 (PlanValue), whose Single parse would otherwise
                            // reject the blank.
                            if (field.FieldName.Equals("PlanValue") && String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                            {
                                continue;
                            }

                            // TryParse uses each type's default number styles and the current
                            // culture. For Decimal and Byte, those styles are a subset of the ones
                            // ImportFile passes to Parse, so a cell accepted here also parses
                            // there.
                            switch (field.DbType)
                            {
                                case DbType.Decimal:
                                    decimal convertDecimal = 0;
                                    // A blank Incentive cell, or one carrying a currency symbol,
                                    // fails this parse and is reported under its row.
                                    if (!decimal.TryParse(values[field.ColunmnIndex], out convertDecimal))
                                    {
                                        if (!incorrectDatatypeDict.ContainsKey(csvReader.RowIndex))
                                        {
                                            incorrectDatatypeDict.Add(csvReader.RowIndex,new List<string>(0));
                                        }

                                        incorrectDatatypeDict[csvReader.RowIndex].Add(field.FriendlyName);
                                    }
                                    break;
                                
                                case DbType.Byte:
                                    byte convertByte = 0;
                                    // Byte accepts whole numbers from 0 to 255: 24 passes, while
                                    // 24.5, -1 or 300 are reported.
                                    if (!Byte.TryParse(values[field.ColunmnIndex], out convertByte))
                                    {
                                        if (!incorrectDatatypeDict.ContainsKey(csvReader.RowIndex))
                                        {
                                            incorrectDatatypeDict.Add(csvReader.RowIndex, new List<string>(0));
                                        }

                                        incorrectDatatypeDict[csvReader.RowIndex].Add(field.FriendlyName);
                                    }
                                    break;

                                case DbType.Single:
                                    float converFloat = 0;
                                    // Any text Single.TryParse accepts in the current culture
                                    // passes, including negative values.
                                    if (!Single.TryParse(values[field.ColunmnIndex], out converFloat))
                                    {
                                        if (!incorrectDatatypeDict.ContainsKey(csvReader.RowIndex))
                                        {
                                            incorrectDatatypeDict.Add(csvReader.RowIndex, new List<string>(0));
                                        }

                                        incorrectDatatypeDict[csvReader.RowIndex].Add(field.FriendlyName);
                                    }
                                    break;

                                //string
                                case DbType.String:
                                // Every String mapping sets DbColumnLength, so each string cell is
                                // compared with a real limit. The length is measured before
                                // ImportFile shortens NetworkType. Example: a 90-character Item
                                // Description exceeds 87 and is reported.
                                default:
                                    if (values[field.ColunmnIndex].Length > field.DbColumnLength)
                                    {
                                        if (!exceedLengthDict.ContainsKey(csvReader.RowIndex))
                                        {
                                            exceedLengthDict.Add(csvReader.RowIndex, new List<string>(0));
                                        }
                                        exceedLengthDict[csvReader.RowIndex].Add(field.FriendlyName);
                                    }
                                    break;
                            }
                        }
                    }
                }

                if (missedDataRowIndex.Count > 0)
                {
                    // Row numbers are joined with commas, for example Row:4,9 missed some data.
                    throw new ApplicationException(String.Format("Row:{0} missed some data", String.Join(",", missedDataRowIndex)));
                }
                if (missedPrimaryKeyRowIndex.Count > 0)
                {
                    throw new ApplicationException(String.Format("Row:{0} primary key can't be empty.", String.Join(",", missedPrimaryKeyRowIndex)));
                }

                // Groups the kept keys by exact text; a key seen three times is listed once.
                var duplicatePrimaryKeyList = primaryKeyList.GroupBy(x => x).Where(g => g.Count() > 1).Select(g => g.Key);
                if (duplicatePrimaryKeyList.Count() > 0)
                {
                    // The message names the key column by its FriendlyName and puts each
                    // duplicated key on its own line.
                    throw new ApplicationException(String.Format("duplicate [{0}] found: \n{1}\n", columnMappingList.Where(x => x.IsPrimaryKey).FirstOrDefault().FriendlyName,String.Join("\n",duplicatePrimaryKeyList)));
                }

                // Builds one line per row, for example Row [7] column [Item Code,Product]'s length
                // exceed the db setting.
                if (exceedLengthDict.Count > 0)
                {
                    var errorMsg = String.Empty;
                    foreach (var keyPair in exceedLengthDict)
                    {
                        errorMsg += String.Format("Row [{0}] column [{1}]'s length exceed the db setting.\n", keyPair.Key, String.Join(",", keyPair.Value));
                    }
                    throw new ApplicationException(errorMsg);
                }

                if (incorrectDatatypeDict.Count > 0)
                {
                    // Built the same way as the length message, with one line per row naming the
                    // columns that failed to parse.
                    var errorMsg = String.Empty;
                    foreach (var keyPair in incorrectDatatypeDict)
                    {
                        errorMsg += String.Format("Row [{0}] column [{1}]'s data type is incorrect.\n", keyPair.Key, String.Join(",", keyPair.Value));
                    }
                    throw new ApplicationException(errorMsg);
                }
            }
            return true;
        }


        /// <summary>
        /// Loads every stored PlanTemplates row, then walks the CSV. A data row whose key matches
        /// stored templates updates all of them in place; otherwise a new PlanTemplates is inserted
        /// and added to the returned list. Matched templates are not returned, so the result holds
        /// only inserts. Nothing is written until the single SubmitChanges at the end, so an
        /// exception before it leaves the context disposed without a submit. When
        /// lastModifyDatePropertName is given, that property (found by name, ignoring case) is set
        /// on every touched template.
        /// </summary>
        public static List<PlanTemplates> ImportFile(string filePath, string loginCode, string lastModifyDatePropertName = null)
        {
            var returnList = new List<PlanTemplates>();

                // loginCode selects the data context through DbFactory, and the same context
                // serves the whole import.
                using (var context = DbFactory.Instance.CreateDataContext<CpContext>(loginCode))
                {
                    // Loaded once into memory, so templates inserted earlier in this same file are
                    // not in the list, and a later row with the same key does not match them.
                    var existingImportList = context.PlanTemplates.ToList();
                    var columnMappingList = GetColumnMappingList();
                    var primaryKeyColumnIndex = 0;
                    using (var csvReader = new CsvReader(filePath))
                    {
                        foreach (var values in csvReader.RowEnumerator)
                        {
                            if (csvReader.RowIndex == 1)
                            {
                                // Unlike ValidateImportFile, this header pass neither checks for
                                // required names nor skips blank cells. A mapping whose header is
                                // absent keeps ColunmnIndex 0 and reads the first column.
                                for (var i = 0; i < values.Length; i++)
                                {
                                    var fieldMapping = columnMappingList.Where(x => x.FriendlyName.Equals(values[i], StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                                    if (fieldMapping != null)
                                    {
                                        fieldMapping.ColunmnIndex = i;
                                        if (fieldMapping.IsPrimaryKey)
                                        {
                                            primaryKeyColumnIndex = i;
                                        }
                                    }
                                }
                            }
                            else //Data Row
                            {
                                // Matches on the key column. The stored PlanType is trimmed but
                                // the CSV value is not, and case is ignored, so a stored "Plan A "
                                // matches a cell "plan a" but a cell " Plan A" does not.
                                var findResult = existingImportList.Where(x => x.PlanType.Trim().Equals(values[primaryKeyColumnIndex], StringComparison.OrdinalIgnoreCase)).ToList();

                                if (findResult.Count > 0)
                                {
                                    foreach (var foundItem in findResult)
                                    {
                                        if (!string.IsNullOrEmpty(lastModifyDatePropertName))
                                        {
                                            PropertyInfo pinfoLastModifyDate = foundItem.GetType().GetProperty(lastModifyDatePropertName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                                            // The round trip through a short-date string drops the
                                            // time of day: a call at 14:35 stores 00:00 of the
                                            // same day.
                                            pinfoLastModifyDate.SetValue(foundItem, Convert.ToDateTime(DateTime.Now.ToShortDateString()), null);
                                        }
                                        // Each mapping's cell is first normalised in the values
                                        // array, so the parse switch below reads the adjusted
                                        // text. No field reads another field's cell, so these
                                        // writes do not disturb later fields.
                                        foreach (var field in columnMappingList)
                                        {
                                            // An over-long PlanCat is abbreviated by keeping the
                                            // first three characters of each space-separated word,
                                            // then cutting the result to DbColumnLength. Example:
                                            // Postpaid Business Data Only (27 characters, over 10)
                                            // becomes PosBusDatOnl, whose 12 characters are cut to
                                            // PosBusDatO. Prepaid Voice Plan becomes PreVoiPla and
                                            // needs no cut.
                                            if (field.FieldName.Equals("PlanCat"))
                                            {
                                                if(values[field.ColunmnIndex].Length > field.DbColumnLength)
                                                {
                                                    var convertPlanCategoryString = new StringBuilder();
                                                    foreach (var planCat in values[field.ColunmnIndex].Split(' '))
                                                    {
                                                        if (planCat.Length > 3)
                                                        {
                                                            convertPlanCategoryString.Append(planCat.Substring(0, 3));
                                                        }
                                                        else
                                                        {
                                                            convertPlanCategoryString.Append(planCat);
                                                        }
                                                    }

                                                    if (convertPlanCategoryString.Length > field.DbColumnLength)
                                                    {
                                                        // Keeps the first DbColumnLength characters: with 12
                                                        // characters and a limit of 10, 12 - 10 = 2
                                                        // characters are removed from index 10.
                                                        convertPlanCategoryString.Remove(field.DbColumnLength.Value, convertPlanCategoryString.Length - field.DbColumnLength.Value);
                                                    }

                                                    values[field.ColunmnIndex] = convertPlanCategoryString.ToString();
                                                }
                                            }

                                            // NetworkType keeps only the text before the first
                                            // slash, capped at ten characters: Residential/SME
                                            // becomes Residentia and Consumer/Business becomes
                                            // Consumer, while an empty cell stays empty.
                                            if (field.FieldName.Equals("NetworkType"))
                                            {
                                                var originalValue = values[field.ColunmnIndex];
                                                var splitArr = originalValue.Split('/');
                                                if (originalValue.Length > 0)
                                                {
                                                    if (splitArr[0].Length > 10)
                                                    {
                                                        values[field.ColunmnIndex] = splitArr[0].Substring(0, 10);
                                                    }
                                                    else
                                                    {
                                                        values[field.ColunmnIndex] = splitArr[0];
                                                    }
                                                }
                                            }

                                            // Blank Duration and PRP5 become 0 so that the Byte
                                            // and Single parses below succeed.
                                            if (field.FieldName.Equals("ContractPeriod") && String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                                            {
                                                values[field.ColunmnIndex] = "0";
                                            }

                                            if (field.FieldName.Equals("PlanValue") && String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                                            {
                                                values[field.ColunmnIndex] = "0";
                                            }

                                            // Holds the boxed result assigned later by reflection,
                                            // so its runtime type must be assignable to the target
                                            // property's type.
                                            object convertObject;
                                            switch (field.DbType)
                                            {
                                                case DbType.Boolean:
                                                    convertObject = Boolean.Parse(values[field.ColunmnIndex]);
                                                    break;

                                                case DbType.DateTime:
                                                    // Blank dates become today's date at midnight; other
                                                    // dates are parsed and likewise stripped of their
                                                    // time.
                                                    if (String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                                                    {
                                                        convertObject = Convert.ToDateTime(DateTime.Now.ToShortDateString());
                                                    }
                                                    else
                                                    {
                                                        convertObject = Convert.ToDateTime(DateTime.Parse(values[field.ColunmnIndex]).ToShortDateString());
                                                    }

                                                    break;

                                                case DbType.Decimal:
                                                    // Accepts surrounding blanks, a sign at either end,
                                                    // a decimal point, thousands separators and the
                                                    // culture's currency symbol, for example "$1,200.50"
                                                    // in a culture that uses $.
                                                    convertObject = Decimal.Parse(values[field.ColunmnIndex], NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
                                                           NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
                                                    // Incentive is stored 10 percent above the file
                                                    // value: 200 becomes 220.0.
                                                    if (field.FieldName.Equals("COMMISSION"))
                                                    {
                                                        convertObject = (decimal)convertObject * 1.1m;
                                                    }
                                                    break;

                                                case DbType.Byte:
                                                    // Second guard for blanks; the substitution above
                                                    // has already turned a blank Duration into "0".
                                                    if (String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                                                    {
                                                        convertObject = (byte)0;
                                                    }
                                                    else
                                                    {
                                                        convertObject = Byte.Parse(values[field.ColunmnIndex], NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
                                                           NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
                                                    }

                                                    break;

                                                case DbType.Single:
                                                    if (String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                                                    {
                                                        convertObject = (Single)0;
                                                    }
                                                    else
                                                    {
                                                        convertObject = Single.Parse(values[field.ColunmnIndex], NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
                                                           NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
                                                    }

                                                    break;

                                                case DbType.String:
                                                default:
                                                    convertObject = values[field.ColunmnIndex];
                                                    break;
                                            }

                                            // FieldName must name a public instance property of
                                            // PlanTemplates (case ignored), and the boxed value
                                            // from the switch must fit that property's type.
                                            PropertyInfo pinfo = foundItem.GetType().GetProperty(field.FieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                                            pinfo.SetValue(foundItem, convertObject, null);
                                        }
                                    }
                                    // Matched rows skip the insert branch; the context tracks the
                                    // updated templates and the final SubmitChanges saves them.
                                    continue;
                                }
                                else
                                {
                                    // The new entity is queued for insert before its properties
                                    // are filled, and the values set afterwards are what
                                    // SubmitChanges writes.
                                    var planTemplate = new PlanTemplates();
                                    try
                                    {
                                        context.PlanTemplates.InsertOnSubmit(planTemplate);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure to queue is only written to the console; the
                                        // method still fills the entity and returns it.
                                        Console.WriteLine(ex.Message);
                                    }

                                    try
                                    {
                                    // Any exception while filling fields, such as a parse failure,
                                    // is rethrown below as an ApplicationException carrying only
                                    // the original message. That ends the whole import before
                                    // SubmitChanges.
                                    if (!string.IsNullOrEmpty(lastModifyDatePropertName))
                                    {
                                        PropertyInfo pinfoLastModifyDate = planTemplate.GetType().GetProperty(lastModifyDatePropertName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                                        pinfoLastModifyDate.SetValue(planTemplate, Convert.ToDateTime(DateTime.Now.ToShortDateString()), null);
                                    }

                                    foreach (var field in columnMappingList)
                                    {
                                        // Same PlanCat abbreviation as in the update branch: three
                                        // characters per word, then a cut to DbColumnLength.
                                        if (field.FieldName.Equals("PlanCat"))
                                        {
                                            if (values[field.ColunmnIndex].Length > field.DbColumnLength)
                                            {
                                                var convertPlanCategoryString = new StringBuilder();
                                                foreach (var planCat in values[field.ColunmnIndex].Split(' '))
                                                {
                                                    try
                                                    {
                                                        if (planCat.Length > 3)
                                                        {
                                                            try
                                                            {
                                                                convertPlanCategoryString.Append(planCat.Substring(0, 3));
                                                            }
                                                            catch (Exception ndex)
                                                            {
                                                                Console.WriteLine(ndex.Message);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            convertPlanCategoryString.Append(planCat);
                                                        }
                                                    }
                                                  
                                                    catch (Exception ex)
                                                    {
                                                        throw new ApplicationException("Error Occured : " + ex.Message);
                                                    }
                                                    
                                                }

                                                if (convertPlanCategoryString.Length > field.DbColumnLength)
                                                {
                                                    try
                                                    {
                                                        convertPlanCategoryString.Remove(field.DbColumnLength.Value, convertPlanCategoryString.Length - field.DbColumnLength.Value);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Console.WriteLine(ex.Message);
                                                    }
                                                }

                                                values[field.ColunmnIndex] = convertPlanCategoryString.ToString();
                                            }
                                        }

                                        // Same first-segment, ten-character rule for NetworkType
                                        // as in the update branch.
                                        if (field.FieldName.Equals("NetworkType"))
                                        {
                                            var originalValue = values[field.ColunmnIndex];
                                            var splitArr = originalValue.Split('/');
                                            if (originalValue.Length > 0)
                                            {
                                                if (splitArr[0].Length > 10)
                                                {
                                                    try
                                                    {
                                                        values[field.ColunmnIndex] = splitArr[0].Substring(0, 10);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Console.WriteLine(ex.Message);
                                                    }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        values[field.ColunmnIndex] = splitArr[0];
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Console.WriteLine(ex.Message);
                                                    }
                                                }
                                               
                                            }
                                        }

                                        if (field.FieldName.Equals("ContractPeriod") && String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                                        {
                                            values[field.ColunmnIndex] = "0";
                                        }

                                        if (field.FieldName.Equals("PlanValue") && String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                                        {
                                            values[field.ColunmnIndex] = "0";
                                        }

                                        object convertObject;
                                        switch (field.DbType)
                                        {
                                            case DbType.Boolean:
                                                convertObject = Boolean.Parse(values[field.ColunmnIndex]);
                                                break;

                                            case DbType.DateTime:
                                                if (String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                                                {
                                                    convertObject = Convert.ToDateTime(DateTime.Now.ToShortDateString());
                                                }
                                                else
                                                {
                                                    convertObject = Convert.ToDateTime(DateTime.Parse(values[field.ColunmnIndex]).ToShortDateString());
                                                }

                                                break;

                                            case DbType.Decimal:
                                                convertObject = Decimal.Parse(values[field.ColunmnIndex], NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
                                                       NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
                                                if (field.FieldName.Equals("COMMISSION"))
                                                {
                                                    convertObject = (decimal)convertObject * 1.1m;
                                                }
                                                break;

                                            case DbType.Byte:
                                                if (String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                                                {
                                                    convertObject = (byte)0;
                                                }
                                                else
                                                {
                                                    convertObject = Byte.Parse(values[field.ColunmnIndex], NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
                                                       NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
                                                }

                                                break;

                                            case DbType.Single:
                                                if (String.IsNullOrWhiteSpace(values[field.ColunmnIndex]))
                                                {
                                                    convertObject = (Single)0;
                                                }
                                                else
                                                {
                                                    convertObject = Single.Parse(values[field.ColunmnIndex], NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
                                                       NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
                                                }

                                                break;

                                            case DbType.String:
                                            default:
                                                convertObject = values[field.ColunmnIndex];
                                                break;
                                        }

                                
                                        PropertyInfo pinfo = planTemplate.GetType().GetProperty(field.FieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                                        pinfo.SetValue(planTemplate, convertObject, null);
                                    }
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new ApplicationException("Error Occured : " + ex.Message);
                                    }

                                    try
                                    {
                                        returnList.Add(planTemplate);
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new ApplicationException("Error Occured : " + ex.Message);
                                    }
                                }
                            }
                        }
                    }

                    // A single submit writes every queued insert together with the changes made to
                    // matched templates.
                    context.SubmitChanges();
                }

            return returnList;
        }

        /// <summary>
        /// For each uploaded template, updates the PlanLists row whose Plan equals its PlanType, or
        /// inserts one. It copies value, carrier, category, product, term and network type and
        /// stamps import as the user. Then, for each lookup table, it queues every distinct
        /// uploaded value the table does not already hold, and all changes go out in one
        /// SubmitChanges at the end.
        /// </summary>
        public static void CreateDataForPlanTemplateRelationshipTable(List<PlanTemplates> uploadList, string loginCode)
        {
            using (var context = DbFactory.Instance.CreateDataContext<CpContext>(loginCode))
            {
                // Loaded into memory, so the Plan match below is an exact, case-sensitive .NET
                // string comparison rather than a database comparison.
                var existingPlanList = context.PlanLists.ToList();
                foreach (var uploadItem in uploadList)
                {
                    var foundItem = existingPlanList.Where(x => x.Plan == uploadItem.PlanType).FirstOrDefault();
                    if (foundItem != null)
                    {
                        foundItem.AirTimeMin = uploadItem.PlanValue;
                        foundItem.Carrier = uploadItem.Carrier;
                        foundItem.PlanCat = uploadItem.PlanCat;
                        foundItem.PlanType = uploadItem.PlnType;
                        // ContractPeriod is rendered as text and parsed as a signed byte: 24
                        // becomes 24, but a period above 127 makes SByte.Parse throw
                        // OverflowException.
                        foundItem.Term = (Int16?)SByte.Parse(uploadItem.ContractPeriod.ToString());
                        foundItem.NetworkType = uploadItem.NetworkType;
                        foundItem.DateModified = DateTime.Now;
                        foundItem.UpdatedBy = "import";
                    }
                    else
                    {
                        // New rows get fixed defaults: not a contract, zero air-time percent and
                        // profit margin, and not discontinued.
                        foundItem = new PlanLists();
                        foundItem.Plan = uploadItem.PlanType;
                        foundItem.AirTimeMin = uploadItem.PlanValue;
                        foundItem.Carrier = uploadItem.Carrier;
                        foundItem.PlanCat = uploadItem.PlanCat;
                        foundItem.PlanType = uploadItem.PlnType;
                        foundItem.Term = (Int16?)SByte.Parse(uploadItem.ContractPeriod.ToString());
                        foundItem.NetworkType = uploadItem.NetworkType;
                        foundItem.Contract = false;
                        foundItem.AirTimePct = 0;
                        foundItem.Discontinued = false;
                        foundItem.ProfitMargin = 0;
                        foundItem.DateCreated = DateTime.Now;
                        foundItem.DateModified = DateTime.Now;
                        foundItem.CreatedBy = "import";
                        foundItem.UpdatedBy = "import";
                        context.PlanLists.InsertOnSubmit(foundItem);
                        // Adding the new row to the in-memory list lets a later upload item with
                        // the same PlanType update it instead of inserting a second row.
                        existingPlanList.Add(foundItem);
                    }
                }


                //PlanTerm
                var existingContractPeriod = uploadList.Select(x => Convert.ToSByte(x.ContractPeriod)).Distinct().Except(context.PlanTerm.Select(x => x.Term).Distinct());
                // The query above yields each uploaded term absent from PlanTerm once; it is
                // evaluated lazily, here and again by the loop. Convert.ToSByte throws for a
                // period above 127.
                if (existingContractPeriod.Count() > 0)
                {
                    foreach (var contractPeriod in existingContractPeriod)
                    {
                        var planTerm = new PlanTerm();
                        planTerm.Term = contractPeriod;
                        context.PlanTerm.InsertOnSubmit(planTerm);
                    }
                }

                //PlanType
                var existingPlanType = uploadList.Select(x => x.PlnType).Distinct().Except(context.PlanType.Select(x => x.PlanType).Distinct());
                // Products (PlnType) missing from PlanType are queued. Except runs in memory over
                // the fetched values, so the comparison is exact and case-sensitive.
                if (existingPlanType.Count() > 0)
                {
                    foreach (var planType in existingPlanType)
                    {
                        var planTypeObj = new PlanTypes();
                        planTypeObj.PlanType = planType;
                        context.PlanType.InsertOnSubmit(planTypeObj);
                    }
                }

                //PlanValue
                var existingPlanValue = uploadList.Select(x => x.PlanValue ?? 0).Distinct().Except(context.PlanValue.Select(x => x.PlanValue ?? 0).Distinct()).ToList();
                // A missing PRP5 counts as 0 on both sides, so an upload without a value adds a 0
                // row only when no stored row holds 0 or null.
                if (existingPlanValue.Count() > 0)
                {
                    foreach (var planValue in existingPlanValue)
                    {
                        var planValueObj = new PlanValues();
                        planValueObj.PlanValue = planValue;
                        context.PlanValue.InsertOnSubmit(planValueObj);
                    }
                }


                //Plan Category
                var existingPlanCategory = uploadList.Select(x => x.PlanCat).Distinct().Except(context.PlanCats.Select(x => x.Category).Distinct());
                // Categories are compared as stored strings without a blank filter; each new
                // category starts with zero pre-expiry days.
                if (existingPlanCategory.Count() > 0)
                {
                    foreach (var planCategory in existingPlanCategory)
                    {
                        var planCategoryObj = new PlanCat();
                        planCategoryObj.Category = planCategory;
                        planCategoryObj.PreExpiryDays = 0;
                        context.PlanCats.InsertOnSubmit(planCategoryObj);
                    }
                }

                //Carriers
                var existingCarriers = uploadList.Where(x => !String.IsNullOrWhiteSpace(x.Carrier)).Select(x => x.Carrier).Distinct().Except(context.Carriers.Select(x => x.Name).Distinct());
                // Blank carrier names are left out; each new carrier starts active, with zero rep
                // commission and the debtor flag off.
                if (existingCarriers.Count() > 0)
                {
                    foreach (var carrier in existingCarriers)
                    {
                        var carriers = new Carriers();
                        carriers.Name = carrier;
                        carriers.Discontinued = false;
                        carriers.RepCommPerc = 0;
                        carriers.DebtorInd = false;
                        carriers.CreatedDate = DateTime.Now;
                        context.Carriers.InsertOnSubmit(carriers);
                    }
                }

                //NetworkType
                var existingNetworkType = uploadList.Where(x => !String.IsNullOrWhiteSpace(x.NetworkType)).Select(x => x.NetworkType).Distinct().Except(context.NetworkType.Select(x => x.Type).Distinct());
                // Blank network types are left out before the comparison with NetworkType.Type.
                if (existingNetworkType.Count() > 0)
                {
                    foreach (var networkType in existingNetworkType)
                    {
                        var network = new NetworkType();
                        network.Type = networkType;
                        context.NetworkType.InsertOnSubmit(network);
                    }
                }


                //CarrierNetwork
                var existingCarrierNetwork = uploadList.Select(x => new { x.Carrier, x.NetworkType }).Except(context.CarrierNetwork.Select(x => new { x.Carrier, x.NetworkType }).Distinct());
                // The anonymous objects compare by both Carrier and NetworkType, so a pair is
                // queued when that exact combination is missing, even if each value already exists
                // alone. Repeated pairs in the upload collapse to one, and blank values are not
                // filtered here.
                if (existingCarrierNetwork.Count() > 0)
                {
                    foreach (var carrierNetwork in existingCarrierNetwork)
                    {
                        var network = new CarrierNetwork();
                        network.Carrier = carrierNetwork.Carrier;
                        network.NetworkType = carrierNetwork.NetworkType;
                        context.CarrierNetwork.InsertOnSubmit(network);
                    }
                }

                // All PlanLists upserts and lookup inserts queued in this call are written
                // together here.
                context.SubmitChanges();
            }
        }
    }
}
