/*
 * Loads carrier plan templates, phone lists, rebate prices and phone-to-plan pairings from CSV
 * files into the CpContext database, then emails HTML summaries of what changed. The plan template
 * import and the phone matrix import are each split into three methods. A Validate method maps
 * header text to ColumnMappingHelper entries and throws one ApplicationException per problem
 * category. An Import method converts cells by DbType and sets entity properties through
 * reflection. A relationship step adds the lookup rows the new data refers to. The import methods
 * do not repeat the validation checks. New and changed rows gather in a CompleteNotification,
 * which ProcessNotificationRecords turns into tables for the To and CC addresses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Configuration;
using System.Reflection;
using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using ValsaVex.Net;
using ValsaVex.Maintenance.Data;
using ValsaVex.Linq;
using ValsaVex.Tool.Import;
using System.Globalization;
using System.Net.Mail;

namespace ValsaVex.Tool
{
    /// <summary>
    /// All members are static except ProcessRebateSelectedList. The class keeps no instance state.
    /// The only static field is VODAFONELEGACYNAME, which the template import compares carrier
    /// names against.
    /// </summary>
    public class VodafonePlanTemplateHelper
    {
        #region Properties

        /// <summary>
        /// Get the vodafone email notification
        /// this is the to property 
        /// 02/12/2015
        /// </summary>
        public static string VodafoneEmailTo
        {
            get
            {
                // Reads the recipient from app settings on every access, not once. A missing or
                // blank setting, or any exception during the read, falls back to a fixed address.
                // Callers therefore always get a non-empty string to pass to Email.Send.
                string retvalue = string.Empty;
                try
                {
                    retvalue = ConfigurationManager.AppSettings["VodaFoneEmailTo"];
                    if (string.IsNullOrWhiteSpace(retvalue))
                    {
                        retvalue = "dev@vendor.example";
                    }
                }
                catch (Exception exp)
                {
                    retvalue = "dev@vendor.example";
                }
                return retvalue;
            }
        }

        /// <summary>
        /// Get the vodafone email cc on the email notification system
        /// 02/12/2015
        /// </summary>
        public static string VodafoneEmailCC
        {
            get
            {
                // Same rules as the To property: a blank, missing or failing CC setting yields the
                // fixed fallback address, so CC.Add always receives a non-empty value.
                string retvalue = string.Empty;
                try
                {
                    retvalue = ConfigurationManager.AppSettings["VodaFoneEmailCC"];
                    if (string.IsNullOrWhiteSpace(retvalue))
                    {
                        retvalue = "dev@vendor.example";
                    }
                }
                catch (Exception exp)
                {
                    retvalue = "dev@vendor.example";
                }
                return retvalue;
            }
        }

        #endregion

        #region Vodafone Plantemplate

        /// <summary>
        /// Vodafone legacy name for the carrier table and plantemplate table 
        /// </summary>
        public static string VODAFONELEGACYNAME = "Vodafone Legacy";

        /// <summary>
        /// Mapped the files column obejct
        /// </summary>
        /// <returns></returns>
        private static List<ColumnMappingHelper> MappedColumnForPlanTemplate()
        {
            // Each entry ties an entity property (FieldName, looked up by reflection with
            // IgnoreCase) to the CSV header text (FriendlyName), plus the DbType that picks the
            // parser and the maximum length for strings. The list is rebuilt on every call, so
            // ColunmnIndex values filled in from one file's header never leak into another call.
            // Entries without DbColumnLength never fail a length test, because comparing an int
            // with a null int? yields false. The order of the entries matters to
            // ImportVodaFoneTemplate, which rewrites cells column by column in this order.
            List<ColumnMappingHelper> _mappedobject = new List<ColumnMappingHelper>()
            {
                  new ColumnMappingHelper(){ FieldName="NetworkType", FriendlyName="Proposition Type" , DbType=System.Data.DbType.String,DbColumnLength=20}
                ,new ColumnMappingHelper(){ FieldName="PlnType", FriendlyName="Product Grouping" , DbType=System.Data.DbType.String,DbColumnLength=55}
                ,new ColumnMappingHelper(){ FieldName="PlanTemplateCode", FriendlyName="Siebel Product Code" , DbType=System.Data.DbType.String,DbColumnLength=20,IsPrimaryKey=true}
                ,new ColumnMappingHelper(){ FieldName="PlanType", FriendlyName="Description" , DbType=System.Data.DbType.String,DbColumnLength=87}
                ,new ColumnMappingHelper(){ FieldName="ContractPeriod", FriendlyName="Tenure" , DbType=System.Data.DbType.Byte}                
                ,new ColumnMappingHelper(){ FieldName="COMMISSION", FriendlyName="Commission" , DbType=System.Data.DbType.Decimal}
                ,new ColumnMappingHelper(){ FieldName="Carrier", FriendlyName="Carrier" , DbType=System.Data.DbType.String,DbColumnLength=50}
                ,new ColumnMappingHelper(){ FieldName="PlanCat", FriendlyName="Plancat" , DbType=System.Data.DbType.String,DbColumnLength=10}
                ,new ColumnMappingHelper(){ FieldName="PlanValue", FriendlyName="Monthly Access Fee" , DbType=System.Data.DbType.Single}
            };
            return _mappedobject;
        }


        /// <summary>
        /// Mapped the phone columns helper class
        /// 
        /// </summary>
        /// <returns></returns>
        private static List<ColumnMappingHelper> MappedColumnForPhoneList()
        {
            // Device Name is the key column. RRP is the only numeric column, so it is the only one
            // type-checked and parsed as decimal. The three text columns are limited to 50, 50 and
            // 20 characters.
            List<ColumnMappingHelper> _mappedobject = new List<ColumnMappingHelper>()
            {
                 new ColumnMappingHelper(){ FieldName="TYPE", FriendlyName="Device Name" , IsPrimaryKey=true , DbType=System.Data.DbType.String  ,DbColumnLength=50} 
                ,new ColumnMappingHelper(){ FieldName="Manufacturer", FriendlyName="Make" ,DbType=System.Data.DbType.String ,DbColumnLength=50}
                ,new ColumnMappingHelper(){ FieldName="SupProdCode", FriendlyName="Product Code" , DbType=System.Data.DbType.String,DbColumnLength=20}
                ,new ColumnMappingHelper(){ FieldName="RRP", FriendlyName="RRP" , DbType=System.Data.DbType.Decimal}
            };
            return _mappedobject;
        }

        /// <summary>
        /// FieldName and FriendlyName are the same text in this mapping.
        /// ValidateProductTemplateCodeFormat matches headers on FieldName, while
        /// CreatePlanTemplatePhoneAndTemplate matches them on FriendlyName. Both therefore resolve
        /// the same columns.
        /// </summary>
        private static List<ColumnMappingHelper> ProductPlanCodeColumnMapping()
        {
            List<ColumnMappingHelper> _mappedobject = new List<ColumnMappingHelper>()
            {
            new ColumnMappingHelper(){ IsMandatory=true,DbType=System.Data.DbType.String, FieldName="Product Code" , FriendlyName="Product Code" ,DbColumnLength=20}
            , new ColumnMappingHelper(){ IsMandatory=true, DbType=System.Data.DbType.String ,FieldName="Plan Code" , FriendlyName="Plan Code" ,DbColumnLength=20}
            , new ColumnMappingHelper(){ IsMandatory=true, DbType=System.Data.DbType.String ,FieldName="Device Name" , FriendlyName="Device Name" ,DbColumnLength=50}
            };
            return _mappedobject;
        }

        /// <summary>
        /// Validate the import matrix format 
        /// Step 1 Validate the column that needs to be existing
        /// 
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static bool ValidateImportVodaFoneFile(string filePath)
        {
            // Scans the whole file first and keeps every problem, keyed by the reader's RowIndex.
            // Afterwards it throws for the first non-empty category, in this order: missing
            // values, wrong cell count, blank key, over-long text, bad number. It returns true
            // only when nothing was collected and never returns false, so callers can treat
            // completion as success.
            List<ColumnMappingHelper> _mappedobject = MappedColumnForPlanTemplate();
            int _numberofcolumns = 0;
            // Rows whose cell count differs from the header's. Such rows skip every later check,
            // so a short row is reported only here.
            List<long> _rowMissingIndex = new List<long>(50);
            // Rows whose key cell (the column marked IsPrimaryKey) is blank. These rows also skip
            // the per-column checks below.
            List<long> _primaryKeyNullList = new List<long>(50);
            int _primaryKeyColumnIndex = 0;
            List<string> _existedRowsPrimaryKeyValues = new List<string>(50);
            // Per-row lists of FriendlyNames. One row can gather several names in the same
            // dictionary, because every check appends to the row's list after creating it on first
            // use.
            Dictionary<long, List<string>> _rowColumnExceedLengthValues = new Dictionary<long, List<string>>();
            Dictionary<long, List<string>> _rowWrongColumnDataType = new Dictionary<long, List<string>>();
            // Filled through AddLackDate with required columns that are blank. This category is
            // the first one thrown after the scan.
            Dictionary<long, List<string>> _lackDates = new Dictionary<long, List<string>>();
            // The reader is disposed when the scan ends, including when one of the exceptions
            // below is thrown from inside the using block.
            using (CsvReader reader = new CsvReader(filePath))
            {
                // RowIndex from the reader names the row in every error message, so messages count
                // the header as row 1.
                foreach (string[] values in reader.RowEnumerator)
                {
                    #region Header
                    // RowIndex 1 is the header. CheckRequiredField compares names with default
                    // case-sensitive equality, so a header cell "tenure" fails here even though
                    // the index lookup below ignores case.
                    if (reader.RowIndex == 1)
                    {
                        var checkHeader = CheckRequiredField(_mappedobject.Select(x => x.FriendlyName), values);
                        if (!checkHeader.Item1)
                        {
                            // A missing header stops validation at once and names every missing
                            // header, e.g. "Required Field:Tenure,Plancat Missing"; no data row is
                            // examined.
                            throw new ApplicationException(string.Format("Required Field:{0} Missing", checkHeader.Item2));
                        }
                        // The header's cell count becomes the exact count every data row must
                        // have. A data row with 10 cells against a 9-cell header goes to
                        // _rowMissingIndex.
                        _numberofcolumns = values.Length;
                        for (int i = 0; i < values.Length; i++)
                        {
                            // Blank header cells are skipped. If a mapped name appears twice, the
                            // later position wins, because ColunmnIndex is overwritten on each
                            // match.
                            if (!string.IsNullOrWhiteSpace(values[i]))
                            {
                                var _existed = _mappedobject.Where(x => x.FriendlyName.Equals(values[i], StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                                if (_existed != null)
                                {
                                    _existed.ColunmnIndex = i;
                                    if (_existed.IsPrimaryKey)
                                    {
                                        // The key column of this mapping is the one mapped to
                                        // PlanTemplateCode; its position drives the blank-key
                                        // check below.
                                        _primaryKeyColumnIndex = i;
                                    }
                                }
                            }
                        }
                        // The header row itself is not put through the data checks.
                        continue;
                    }
                    #endregion

                    #region Go through for every
                    //Check if the number of columns are equal to row index
                    if (values.Length != _numberofcolumns)
                    {
                        // Every data row must match the header's width exactly; the rest of the
                        // row's checks are skipped.
                        _rowMissingIndex.Add(reader.RowIndex);
                        continue;
                    }

                    //check if the value is empty for the primary key
                    if (string.IsNullOrWhiteSpace(values[_primaryKeyColumnIndex]))
                    {
                        // A blank key means the row cannot be matched to a template, so no other
                        // column is checked for it.
                        _primaryKeyNullList.Add(reader.RowIndex);
                        continue;
                    }
                    else
                    {
                        _existedRowsPrimaryKeyValues.Add(values[_primaryKeyColumnIndex]);
                    }

                    //check if coulmn lengths are exceeding 
                    foreach (var item in _mappedobject)
                    {
                        //27/01/2015 if the plan type column exceed the db length then shorten it
                        if (item.FieldName.Equals("PlanType"))
                        {
                            // Description is shortened instead of being reported. A value longer
                            // than 87 is trimmed and cut to its first 86 characters, then " - " is
                            // appended. The change lives only in this row's values array.
                            // ImportVodaFoneTemplate re-reads the file and builds its own PlanType
                            // text, so nothing from this step reaches the database.
                            if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                            {
                                values[item.ColunmnIndex] = values[item.ColunmnIndex].Trim().Substring(0, item.DbColumnLength.Value - 1) + " - ";
                            }

                            // The blank test runs after any shortening, so only a description that
                            // is empty or whitespace lands in the missing-value list.
                            if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex].ToString()))
                            {
                                AddLackDate(_lackDates, reader.RowIndex, item.FriendlyName);
                            }
                        }

                        //27/07/2015 if this is a plan cat they must have
                        if (item.FieldName.Equals("PlanCat"))
                        {
                            // Plancat, Tenure, Monthly Access Fee and Proposition Type are also
                            // required. A blank one is recorded under its FriendlyName, so the
                            // final message reads like "Row:[5] column [Plancat,Tenure]'s data is
                            // missing or null".
                            if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                            {
                                AddLackDate(_lackDates, reader.RowIndex, item.FriendlyName);
                            }
                        }

                        if (item.FieldName.Equals("ContractPeriod"))
                        {
                            // A blank Tenure also fails byte.TryParse below and is recorded as a
                            // wrong type. The missing-value error is thrown first, so that second
                            // entry does not reach the message.
                            if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                            {
                                AddLackDate(_lackDates, reader.RowIndex, item.FriendlyName);
                            }
                        }

                        if (item.FieldName.Equals("PlanValue"))
                        {
                            if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                            {
                                AddLackDate(_lackDates, reader.RowIndex, item.FriendlyName);
                            }
                        }

                        //check if there are empty values
                        if (item.FieldName.Equals("NetworkType"))
                        {
                            if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                            {
                                AddLackDate(_lackDates, reader.RowIndex, item.FriendlyName);
                            }
                        }

                        // Every mapped column is then checked by DbType, with current-culture
                        // parsing and default number styles. Commission "12.50" passes, while
                        // "$12.50" fails decimal.TryParse and is recorded as a wrong type. Tenure
                        // must be a whole number from 0 to 255 for byte.TryParse to accept it.
                        switch (item.DbType)
                        {
                            case DbType.Decimal:
                                decimal decimalvalue;
                                if (!decimal.TryParse(values[item.ColunmnIndex], out decimalvalue))
                                {
                                    if (!_rowWrongColumnDataType.ContainsKey(reader.RowIndex))
                                    {
                                        _rowWrongColumnDataType.Add(reader.RowIndex, new List<string>());
                                    }
                                    _rowWrongColumnDataType[reader.RowIndex].Add(item.FriendlyName);
                                }
                                break;
                            case DbType.Byte:
                                byte bytevalue = 0;
                                if (!byte.TryParse(values[item.ColunmnIndex], out bytevalue))
                                {
                                    if (!_rowWrongColumnDataType.ContainsKey(reader.RowIndex))
                                    {
                                        _rowWrongColumnDataType.Add(reader.RowIndex, new List<string>());
                                    }
                                    _rowWrongColumnDataType[reader.RowIndex].Add(item.FriendlyName);
                                }
                                break;
                            // Monthly Access Fee must parse as a float; a blank value fails here
                            // as well as in the required check above.
                            case DbType.Single:
                                float floatvalue = 0;
                                if (!float.TryParse(values[item.ColunmnIndex], out floatvalue))
                                {
                                    if (!_rowWrongColumnDataType.ContainsKey(reader.RowIndex))
                                    {
                                        _rowWrongColumnDataType.Add(reader.RowIndex, new List<string>());
                                    }
                                    _rowWrongColumnDataType[reader.RowIndex].Add(item.FriendlyName);
                                }
                                break;
                            // Text columns other than Description and Proposition Type are
                            // length-checked. Description was shortened above. Proposition Type is
                            // cut to 10 characters by ImportVodaFoneTemplate when it is longer
                            // than 20. Example: a 25-character product code against its limit of
                            // 20 is recorded.
                            default:
                                if (!(item.FieldName == "PlanType" || item.FieldName == "NetworkType"))
                                {
                                    if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                                    {
                                        if (!_rowColumnExceedLengthValues.ContainsKey(reader.RowIndex))
                                        {
                                            _rowColumnExceedLengthValues.Add(reader.RowIndex, new List<string>());
                                        }
                                        _rowColumnExceedLengthValues[reader.RowIndex].Add(item.FriendlyName);
                                    }
                                }
                                break;
                        }
                    }
                    #endregion
                }

                //check if there are nulls
                if (_lackDates.Count() > 0)
                {
                    // Missing values win over every other category. All affected rows go into one
                    // exception message, appended back to back with no separator between rows.
                    StringBuilder _message = new StringBuilder();
                    foreach (var item in _lackDates)
                    {
                        _message.AppendFormat("Row:[{0}] column [{1}]'s data is missing or null", item.Key, string.Join(",", item.Value));
                    }
                    throw new ApplicationException(_message.ToString());
                }

                //check if there are missing data
                if (_rowMissingIndex.Count > 0)
                {
                    // Rows with the wrong cell count are joined with commas, e.g. "Row:4,9 missed
                    // some data".
                    throw new ApplicationException(string.Format("Row:{0} missed some data", string.Join(",", _rowMissingIndex)));
                }

                //check if there primary key is missed
                if (_primaryKeyNullList.Count > 0)
                {
                    throw new ApplicationException(string.Format("Row:{0} primary key can't be empty.", string.Join(",", _primaryKeyNullList)));
                }

                //Check if field value exceed the length          
                if (_rowColumnExceedLengthValues.Count > 0)
                {
                    // Unlike the missing-value message, length and type messages end each row's
                    // entry with a newline.
                    string _exceedMessage = string.Empty;
                    foreach (var item in _rowColumnExceedLengthValues)
                    {
                        _exceedMessage += string.Format("Row [{0}] column [{1}]'s length exceed the db setting.\n", item.Key, string.Join(",", item.Value));
                    }
                    throw new ApplicationException(_exceedMessage);
                }

                //check if there is wrong data types;
                if (_rowWrongColumnDataType.Count > 0)
                {
                    string _exceedMessage = string.Empty;
                    foreach (var item in _rowWrongColumnDataType)
                    {
                        _exceedMessage += string.Format("Row [{0}] column [{1}]'s data type is incorrect.\n", item.Key, string.Join(",", item.Value));
                    }
                    throw new ApplicationException(_exceedMessage);
                }



            }
            // Reached only when every problem collection is empty; every other outcome is an
            // exception.
            return true;;
        }

        /// <summary>
        /// Process the rebate file and update the phtypelist pruchase price 
        /// the exe to read the rebate price in and update the price database on every plan
        /// </summary>
        /// <param name="filepathforrebate"></param>
        /// <param name="logincode"></param>
        public static void ProcessRebateSystem(string filepathforrebate, string logincode)
        {
            //Step 1 : Read the file and get a every csv cells.
            //Step 2 : Move the value before this and load it into the ProductCodeHolder class
            //Step 3 : Process the codes
            List<ProductCodeHolder> rebateProductCodePriceList = new List<ProductCodeHolder>();
            // The rebate file is a grid. Column 0 of one row holds the text DBP, and that row
            // carries a price under each column. Every other non-blank cell in columns 1 onward is
            // a product code, priced by the DBP cell of its column. The pairs become
            // ProductCodeHolder items with both values kept as text.
            using (CsvReader reader = new CsvReader(filepathforrebate))
            {
                // Stays 0 when no row has DBP in column 0; the first row then serves as the price
                // row.
                int lineContainsDBPCharacter = 0;
                // The whole file is buffered because the price row can come after the product
                // codes it prices.
                List<string[]> _tempHolder = new List<string[]>();
                foreach (var item in reader.RowEnumerator)
                {
                    _tempHolder.Add(item);
                }

                if (_tempHolder.Count > 0)
                {
                    //Get the header data and isolate the position of the DBP column
                    int fixedNumberOfColumns = _tempHolder[0].Length - 1;
                    // Column 0 is visited in the first pass, so the DBP row is known before any
                    // product cell is read. Every row needs at least as many cells as the first
                    // row, or the indexing throws IndexOutOfRangeException. Example: rows
                    // ["Model","X"], ["DBP","$100"], ["","P1"] yield X and P1, both priced "$100";
                    // the header cell X becomes a product code too.
                    for (int _index = 0; _index <= fixedNumberOfColumns; _index++)
                    {
                        for (int tempdatarowIndex = _tempHolder.Count() - 1, _rowPointer = 0; _rowPointer <= tempdatarowIndex; _rowPointer++)
                        {
                            if (_index == 0)
                            {
                                // The test is exact and case-sensitive. If several rows have DBP,
                                // the last one wins, since each match overwrites the index.
                                if (_tempHolder[_rowPointer][_index].ToString() == "DBP")
                                {
                                    lineContainsDBPCharacter = _rowPointer;
                                }

                            }

                            if (_index > 0)
                            {
                                // Blank cells and the price row's own cells are skipped. The price
                                // text is parsed later, by ProcessRebateList.
                                if (!string.IsNullOrWhiteSpace(_tempHolder[_rowPointer][_index].ToString()) &&
                                    lineContainsDBPCharacter != _rowPointer)
                                {
                                    rebateProductCodePriceList.Add(new ProductCodeHolder
                                        {
                                            ProductCodeTag = _tempHolder[_rowPointer][_index].ToString(),
                                            PriceCodeTag = _tempHolder[lineContainsDBPCharacter][_index].ToString()
                                        }
                                    );
                                }
                            }
                        }
                    }
                }

                // When no product cell was found, neither the start email nor any update happens.
                if (rebateProductCodePriceList.Count() > 0)
                {
                    // The start email gives the login code and the number of product cells read,
                    // before any database change.
                    NormalNotification(string.Format("Vodafone Rebate Product List On Process For {0} (Products Count) {1}", logincode, rebateProductCodePriceList.Count()), "Processing ...!");
                    // The updates run through the static ProcessRebateList, not through the
                    // transactional instance method.
                    ProcessRebateList(rebateProductCodePriceList, logincode);
                }
            }
        }

        /// <summary>
        /// Split the list of product codes into sub lists of 10
        /// </summary>
        /// <param name="rebateProductCodePriceList"></param>
        /// <param name="logincode"></param>
        public static List<ProductCodeHolder>[] getListOfProductCodesForUpdate(List<ProductCodeHolder> rebateProductCodePriceList, string logincode)
        {
            // Returns the sub-lists that PartitionToSize produces for a size of 10.
            return rebateProductCodePriceList.PartitionToSize(10);
        }

        /// <summary>
        /// Instance counterpart of ProcessRebateList. The matching and pricing are the same, but it
        /// works through chunks of 20, wraps each chunk in a TransactionScope and sends one summary
        /// email per chunk.
        /// </summary>
        public void ProcessRebateSelectedList(List<ProductCodeHolder> rebateProductCodePriceList, string logincode)
        {
            List<string> productCodeNotFound = new List<string>();
            List<string> noTemplateFoundForProductCode = new List<string>();
            List<string> rebateChangedList = new List<string>();
            //Step 1 : Make Sure Database alive and running
            using (var cpdummy = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
            {
                using (var transaction = new System.Transactions.TransactionScope())
                { }
            }//Step 1 Done

            using (CpContext db = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
            {
                // Supplier codes and templates are loaded into memory once. Matching runs against
                // these lists, so rows added to those tables during the run are not seen.
                var auRefProd = db.GetTable<RefSuppProdCodes>().ToList();
                var _listofPlanTemplate = db.GetTable<PlanTemplate>().ToList();
                var _currentList = rebateProductCodePriceList.PartitionToSize(20);
                //Step 2 : Process the list sequential
                foreach (var item1 in _currentList)
                {
                    // Each chunk runs inside one ambient transaction that the context's saves
                    // enlist in. An exception that escapes the inner loop leaves the scope without
                    // Complete, so the chunk rolls back and the exception propagates. A
                    // SubmitChanges failure, though, is caught below, and the chunk still
                    // completes.
                    using (TransactionScope tran = new TransactionScope())
                    {    //step 3 : Go through list one by one
                        foreach (var item in item1)
                        {
                            //Step 4 : Get each product row        
                            string ProductCode = item.ProductCodeTag.ToString().Trim(); ;
                            // Prices are parsed with the en-AU culture. A currency symbol,
                            // thousands separators and a decimal point are allowed, but no sign
                            // and no surrounding spaces; a bad cell throws FormatException. The
                            // value is then multiplied by 1.1: "$1,000.00" becomes 1000 and then
                            // 1100.00.
                            decimal PriceCode = decimal.Parse(item.PriceCodeTag, NumberStyles.AllowCurrencySymbol | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, new CultureInfo("en-AU"));
                            PriceCode = PriceCode * 1.1M;

                            string productCode = string.Empty;
                            // A zero price is skipped with no report. Negative prices cannot
                            // arrive, because the parse allows no sign.
                            if (PriceCode > 0)
                            {
                                //Step 5 : Find the RefSupProd data that mapped to the product of the phone name
                                var productCodeExists =
                                 (from i in auRefProd where i.SupProdCode == ProductCode select i).SingleOrDefault();

                                // SingleOrDefault throws InvalidOperationException when two
                                // supplier rows share the code, which ends the chunk without
                                // Complete. A code with no supplier row goes to the not-found
                                // table.
                                if (productCodeExists != null)
                                {
                                    //Step 7 : Get the plantemplate based on the phone name phtype
                                    var phonePlanTemplate = (from i in _listofPlanTemplate where i.PhType == productCodeExists.PhType select i).ToList();

                                    //Step 6 : Seek all the product list that mapped to this product code then get the phtypelist
                                    //and processed it
                                    var getListOfPhoneName = (from i in phonePlanTemplate select i.PhType).Distinct();

                                    // Every template here already has the supplier row's PhType.
                                    // The distinct list therefore holds at most that one name, and
                                    // it is empty when no template matches. Phone purchase prices
                                    // change only for phones that have at least one template.
                                    List<string> listOfPhoneNames = getListOfPhoneName.ToList();
                                    if (listOfPhoneNames.Count() > 0)
                                    {
                                        //Step 6 : Get the phtypelist based on the phtype get each of single variable
                                        var phtypelist = db.PhTypeLists.Where(o => o.Type == listOfPhoneNames[0]).ToList();

                                        //Step 8 : Change the Rebate data in phtypelist
                                        foreach (var itemph in phtypelist)
                                        {
                                            // The same uplifted price is stored as the phone's
                                            // purchase price and, below, as each matched
                                            // template's rebate.
                                            itemph.PurchPrice = PriceCode;
                                            itemph.UpdatedDate = DateTime.Now;
                                        }

                                    }//Step 6 End


                                    //Step 8 : Change the Rebate data in plantemplate
                                    if (phonePlanTemplate != null)
                                    {
                                        // With no matching template the product is reported. The
                                        // loop below then does nothing, and no phone was changed
                                        // above.
                                        if (phonePlanTemplate.Count() == 0)
                                        {
                                            noTemplateFoundForProductCode.Add(string.Format("No Plantemplate Found For Product Code {0} Price : {1}", ProductCode, PriceCode.ToString("0.##")));
                                        }

                                        foreach (var item2 in phonePlanTemplate)
                                        {
                                            // productCode starts empty for each input item, so the
                                            // first matched template adds the one summary line,
                                            // showing that template's old rebate; afterwards
                                            // productCode equals ProductCode for the rest.
                                            // Example: a code with three templates gives one line
                                            // and three updated rebates.
                                            if (string.IsNullOrWhiteSpace(productCode))
                                            {
                                                productCode = ProductCode;
                                                rebateChangedList.Add(string.Format("Rebate value for {0} was {1} , New rebate value is {2} , product code {3}", item2.PhType, item2.REBATE.ToString("0.##"), PriceCode, ProductCode));
                                            }

                                            if (productCode != ProductCode)
                                            {
                                                rebateChangedList.Add(string.Format("Rebate value for {0} was {1} , New rebate value is {2} , product code {3}", item2.PhType, item2.REBATE.ToString("0.##"), PriceCode.ToString(), ProductCode));
                                                productCode = ProductCode;
                                            }

                                            //Change the rebate
                                            item2.REBATE = PriceCode;
                                            item2.DateModified = DateTime.Now;
                                        }

                                        // Saved once per product code. A failure is emailed and
                                        // the loop moves on to the next item in the same chunk.
                                        try
                                        {
                                            //Save the data to the plantemplate and phonelist
                                            db.SubmitChanges();
                                        }
                                        catch (Exception exp)
                                        {
                                            NormalNotification(string.Format("Vodafone Rebate File Process Error cpcontext.SubmitChanges() "), exp.Message);
                                        }

                                    }
                                    else
                                    {
                                        noTemplateFoundForProductCode.Add(string.Format("No Plantemplate Found For Product Code {0} Price : {1}", ProductCode, PriceCode.ToString("0.##")));
                                    }

                                }
                                else
                                {
                                    productCodeNotFound.Add(string.Format("Product Code Not Found {0} Price {1}", ProductCode, PriceCode.ToString("0.##")));
                                }
                            }
                        } //Step 8 : Change the Rebate data in plantemplate
                        // Complete is called after the whole chunk, before the summary email; the
                        // scope commits when it is disposed.
                        tran.Complete();

                        //Step 9 : Notification Send to the corporate users regarding the update changes
                        RebateRelatedNotification(productCodeNotFound, noTemplateFoundForProductCode, rebateChangedList, logincode);

                        // The three report lists are shared by all chunks, so they are cleared
                        // after each chunk's email to keep every summary to its own chunk.
                        productCodeNotFound.Clear();
                        noTemplateFoundForProductCode.Clear();
                        rebateChangedList.Clear();
                    }
                }

            }//Step 3 Done
        }

        /// <summary>
        /// Process the list : make sure the product code is valid 
        /// the database context is validate!
        /// added on 06/01/2015
        /// </summary>
        /// <param name="rebateProductCodePriceList"></param>
        public static void ProcessRebateList(List<ProductCodeHolder> rebateProductCodePriceList, string logincode)
        {
            // Applies the prices gathered by ProcessRebateSystem. For each product code it finds
            // the supplier row, updates the matching phone purchase prices and template rebates,
            // and saves. A summary goes out after each sub-list, with start and completion emails
            // around the run. There is no transaction, so each successful SubmitChanges stands on
            // its own.
            List<string> productCodeNotFound = new List<string>();
            List<string> noTemplateFoundForProductCode = new List<string>();
            List<string> rebateChangedList = new List<string>();
            using (CpContext cp = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
            {
                // Loaded once and tracked by this context, so changes to the loaded templates are
                // saved by the per-code SubmitChanges calls below.
                var auRefProd = cp.GetTable<RefSuppProdCodes>().ToList();
                var _listofPlanTemplate = cp.GetTable<PlanTemplate>().ToList();
                var subList = rebateProductCodePriceList.PartitionToSize(10);

                // Reports the number of sub-lists before any update is made.
                NormalNotification(string.Format("Vodafone Rebate Sub list for ({0}) on process (Number of Sub List Found ) {1}", logincode, subList.Count()), "Processing ...!");
                //Sublist on proccess
                foreach (var item1 in subList)
                {
                    int count = 0;
                    //each items process
                    foreach (var item in item1)
                    {
                        count++;

                        string ProductCode = item.ProductCodeTag.ToString().Trim(); ;
                        // Same en-AU parsing and 1.1 uplift as in ProcessRebateSelectedList:
                        // "$250" becomes 275.00. An unparsable price throws and ends the run
                        // without the completion email.
                        decimal PriceCode = decimal.Parse(item.PriceCodeTag, NumberStyles.AllowCurrencySymbol | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, new CultureInfo("en-AU"));
                        PriceCode = PriceCode * 1.1M;
                        string productCode = string.Empty;
                        if (PriceCode > 0)
                        {
                            //check with product code if the product code is not existed : add it into the Missmatch list
                            var productCodeExists =
                             (from i in auRefProd where i.SupProdCode == ProductCode select i).SingleOrDefault();

                            // Exactly one supplier row may carry the code; SingleOrDefault throws
                            // if two do, which also ends the run.
                            if (productCodeExists != null)
                            {
                                //refer the phtype to this plan template txe base on the phtype!
                                var phonePlanTemplate = (from i in _listofPlanTemplate where i.PhType == productCodeExists.PhType select i).ToList();
                                var getListOfPhoneName = (from i in phonePlanTemplate select i.PhType).Distinct();

                                List<string> listOfPhoneNames = getListOfPhoneName.ToList();
                                // Phone rows are matched on Type equal to the supplier row's
                                // PhType, and only when at least one template has that PhType.
                                if (listOfPhoneNames.Count() > 0)
                                {
                                    //Get the phtypelist update!
                                    var phtypelist = cp.PhTypeLists.Where(o => o.Type == listOfPhoneNames[0]).ToList();
                                    //phone list on update!
                                    foreach (var itemph in phtypelist)
                                    {
                                        itemph.PurchPrice = PriceCode;
                                        itemph.UpdatedDate = DateTime.Now;
                                    }
                                }

                                if (phonePlanTemplate != null)
                                {
                                    if (phonePlanTemplate.Count() == 0)//if there are no plantemplates which link to that product code
                                    {
                                        noTemplateFoundForProductCode.Add(string.Format("No Plantemplate Found For Product Code {0} Price : {1}", ProductCode, PriceCode.ToString("0.##")));
                                    }

                                    //check if there are no existing
                                    foreach (var item2 in phonePlanTemplate)
                                    {
                                        // As in the transactional version, one summary line per
                                        // product code records the first template's old rebate,
                                        // and then every matched template is overwritten.
                                        if (string.IsNullOrWhiteSpace(productCode))
                                        {
                                            productCode = ProductCode;
                                            rebateChangedList.Add(string.Format("Rebate value for {0} was {1} , New rebate value is {2} , product code {3}", item2.PhType, item2.REBATE.ToString("0.##"), PriceCode, ProductCode));
                                        }

                                        if (productCode != ProductCode)
                                        {
                                            rebateChangedList.Add(string.Format("Rebate value for {0} was {1} , New rebate value is {2} , product code {3}", item2.PhType, item2.REBATE.ToString("0.##"), PriceCode.ToString(), ProductCode));
                                            productCode = ProductCode;
                                        }

                                        item2.REBATE = PriceCode;
                                        item2.DateModified = DateTime.Now;
                                    }

                                    // A failed save is emailed and the loop continues with the
                                    // next code on the same context.
                                    try
                                    {
                                        //Save the data to the plantemplate and phonelist
                                        cp.SubmitChanges();
                                    }
                                    catch (Exception exp)
                                    {
                                        NormalNotification(string.Format("Vodafone Rebate File Process Error cpcontext.SubmitChanges() "), exp.Message);
                                    }

                                }
                                else
                                {
                                    //ERROR MATCH
                                    noTemplateFoundForProductCode.Add(string.Format("No Plantemplate Found For Product Code {0} Price : {1}", ProductCode, PriceCode.ToString("0.##")));
                                }

                            }
                            else
                            {
                                //ERROR MATCH
                                productCodeNotFound.Add(string.Format("Product Code Not Found {0} Price {1}", ProductCode, PriceCode.ToString("0.##")));
                            }
                        }
                    }

                    //Notification Send to the corporate users regarding the update changes
                    RebateRelatedNotification(productCodeNotFound, noTemplateFoundForProductCode, rebateChangedList, logincode);

                    // The report lists are reused by every sub-list, so they are cleared after
                    // each summary email.
                    productCodeNotFound.Clear();
                    noTemplateFoundForProductCode.Clear();
                    rebateChangedList.Clear();
                }

            }

            // Sent only when all sub-lists finish without an escaping exception.
            NormalNotification(string.Format("Vodafone Rebate Completed For {0} ", logincode), "Completed ...!");
        }

        /// <summary>
        /// Update the purchase price of every phone list entry with the given phone name
        /// </summary>
        /// <param name="logincode"></param>
        /// <param name="phonename"></param>
        /// <param name="purchaseprice"></param>
        /// <returns></returns>
        public static bool UpdatePhonePurchasePrice(string logincode, string phonename, decimal purchaseprice)
        {
            // Sets the price on every PhTypeList row whose Type equals phonename under the
            // database's own comparison, then saves once. No match still returns true; database
            // errors propagate to the caller.
            using (CpContext cp = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
            {
                var phtypelist = cp.PhTypeLists.Where(o => o.Type == phonename).ToList();
                foreach (var itemph in phtypelist)
                {
                    itemph.PurchPrice = purchaseprice;
                    itemph.UpdatedDate = DateTime.Now;
                }
                cp.SubmitChanges();
            }
            return true;
        }

        /// <summary>
        /// Send email for rebate update
        /// </summary>
        /// <param name="productCodeNotFound"></param>
        /// <param name="noTemplateFoundForProductCode"></param>
        /// <param name="rebateChangedList"></param>
        /// <param name="logincode"></param>
        private static void RebateRelatedNotification(List<string> productCodeNotFound, List<string> noTemplateFoundForProductCode, List<string> rebateChangedList, string logincode)
        {
            // Up to three HTML tables are built, one per non-empty list, with each entry trimmed
            // into its own row. An empty list contributes nothing.
            bool notfoundexit = productCodeNotFound.Count > 0;
            bool notemplateforcode = noTemplateFoundForProductCode.Count > 0;
            bool numberofrebatechanged = rebateChangedList.Count > 0;


            StringBuilder messages1 = new StringBuilder();
            if (notfoundexit)
            {
                messages1.AppendLine("<table border='1'>");
                messages1.AppendLine("<tr bgcolor='#6495ED'><td colspan='4'>Product Code Not Found</td></tr>");
                messages1.AppendLine("<tr><td></td></tr>");
                foreach (var item in productCodeNotFound)
                {
                    messages1.AppendLine("<tr>");
                    messages1.AppendLine("<td>");
                    messages1.AppendLine(item.Trim());
                    messages1.AppendLine("</td>");
                    messages1.AppendLine("</tr>");
                }

                messages1.AppendLine("</table></br>");
            }

            StringBuilder messages2 = new StringBuilder();
            if (notemplateforcode)
            {
                messages2.AppendLine("<table border='1'>");
                messages2.AppendLine("<tr bgcolor='#6495ED'><td colspan='4'>Plantemplate Not Found For Product Code</td></tr>");
                messages2.AppendLine("<tr><td></td></tr>");
                foreach (var item in noTemplateFoundForProductCode)
                {
                    messages2.AppendLine("<tr>");
                    messages2.AppendLine("<td>");
                    messages2.AppendLine(item.Trim());
                    messages2.AppendLine("</td>");
                    messages2.AppendLine("</tr>");
                }

                messages2.AppendLine("</table>");
            }

            StringBuilder messages3 = new StringBuilder();
            if (numberofrebatechanged)
            {
                messages3.AppendLine("<table border='1'>");
                messages3.AppendLine("<tr bgcolor='#6495ED'><td colspan='4'>Rebate Update Summary</td></tr>");
                messages3.AppendLine("<tr><td></td></tr>");
                foreach (var item in rebateChangedList)
                {
                    messages3.AppendLine("<tr>");
                    messages3.AppendLine("<td>");
                    messages3.AppendLine(item.Trim());
                    messages3.AppendLine("</td>");
                    messages3.AppendLine("</tr>");
                }

                messages3.AppendLine("</table></br>");
            }

            // The email is sent on every call, even when all three lists are empty and the body is
            // blank. The server comes from the mail server app setting, and the subject carries
            // the login code in upper case.
            using (Email m = new Email(ConfigurationManager.AppSettings["ExchangeServer"], "no-reply@vendor.example"))
            {
                m.Priority = MailPriority.High;
                m.IsBodyHtml = true;
                m.Subject = "Rebate File Upload Summary For Master Template [" + logincode.ToUpper().ToString() + "]";
                m.Body = messages1.ToString() + messages2.ToString() + messages3.ToString();
                m.CC.Add(VodafoneEmailCC);
                m.Send(VodafoneEmailTo);
            }
        }

        /// <summary>
        /// Import the vodatemplate script into the system
        /// 1.Validate the vodafone plan template 
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="logincode"></param>
        public static List<PlanTemplates> ImportVodaFoneTemplate(string filepath, string logincode, ref CompleteNotification notificationlist)
        {
            // Returns both existing templates whose commission was refreshed and newly created
            // ones, which is the list shape CreateMissingRelationShipsForVodaTemplates takes.
            List<PlanTemplates> _listOfPlanTemplate = new List<PlanTemplates>();
            using (CpContext _context = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
            {
                // All existing templates are loaded once and tracked, so commission edits on them
                // are saved by the single SubmitChanges at the end. Templates created during this
                // run are not added to the list, so a code repeated in the file can create two new
                // templates.
                var _currentPlanTemplateList = _context.GetTable<PlanTemplates>().ToList();

                //get columns mapping
                List<ColumnMappingHelper> _mappedobject = MappedColumnForPlanTemplate();

                //store away the statndped index of the primary primary key
                int primaryKeyColumnIndex = 0;
                using (CsvReader reader = new CsvReader(filepath))
                {
                    foreach (string[] values in reader.RowEnumerator)
                    {
                        #region Header

                        // Header mapping here ignores case and checks nothing. A mapped column
                        // absent from the header keeps the index it was created with.
                        if (reader.RowIndex == 1)
                        {
                            for (int i = 0; i < values.Length; i++)
                            {
                                var _existed = _mappedobject.Where(x => x.FriendlyName.Equals(values[i], StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                                if (_existed != null)
                                {
                                    _existed.ColunmnIndex = i;

                                    if (_existed.IsPrimaryKey)
                                    {
                                        primaryKeyColumnIndex = i;
                                    }
                                }
                            }
                        }

                        #endregion
                        else
                        {
                            #region Row
                            //step 1 : check if their is existing planTemplate
                            //step 2 : if not insert it
                            ColumnMappingHelper planCatColumObject = _mappedobject.Where(y => y.FieldName.Equals("PlanCat")).SingleOrDefault();
                            // These lookups run for every data row; their results do not change
                            // from row to row.
                            ColumnMappingHelper planTermsObject = _mappedobject.Where(u => u.FieldName.Equals("ContractPeriod")).SingleOrDefault();
                            ColumnMappingHelper _carrierColumnObject = _mappedobject.Where(y => y.FieldName.Equals("Carrier")).SingleOrDefault();
                            ColumnMappingHelper _planTemplatePrimaryKey = _mappedobject.Where(u => u.FieldName.Equals("PlanTemplateCode")).SingleOrDefault();

                            // An existing template matches on code (case-insensitive, a null code
                            // treated as empty), on PlanCat compared exactly, and on tenure.
                            // Convert.ToInt16 throws on a blank or non-numeric Tenure, but only
                            // for templates that already passed the first two filters. A PlanCat
                            // longer than 10 characters is compared raw here, while this import
                            // stores it abbreviated, so such a row never matches by this test.
                            var _existedPlanTemplateList = _currentPlanTemplateList.Where(x => (x.PlanTemplateCode == null ? string.Empty : x.PlanTemplateCode).Equals(values[primaryKeyColumnIndex], StringComparison.OrdinalIgnoreCase))
                                .Where(x => x.PlanCat == values[planCatColumObject.ColunmnIndex])
                                .Where(x => x.ContractPeriod == Convert.ToInt16(values[planTermsObject.ColunmnIndex])).ToList();

                            #region IfExistedPlanTempalteList
                            //step 1 if there are exsted plantemplate await it for update!
                            if (_existedPlanTemplateList.Count() > 0)
                            {
                                // For a matched template, every column outside the five exempt
                                // ones is parsed, so a bad cell still throws. Only Commission is
                                // written back; the other converted values are dropped.
                                foreach (var _itemlist in _existedPlanTemplateList)
                                {
                                    foreach (var item in _mappedobject)
                                    {
                                        #region Check For Changes
                                        #region Foreach item.DBtype Check
                                        if (
                                                !item.FieldName.Equals("PlanCat") //column on exempted list
                                            &&
                                                !item.FieldName.Equals("NetworkType") //column on exempted list
                                            &&
                                                !item.FieldName.Equals("ContractPeriod")////column on exempted list
                                            &&
                                                !item.FieldName.Equals("PlanType")//column on exempted list
                                            &&
                                                !item.FieldName.Equals("PlanValue")//column on exempted list
                                        )
                                        {
                                            // Parsing follows the current culture. The number
                                            // styles allow a currency symbol, thousands
                                            // separators, a sign at either end and surrounding
                                            // spaces, so " $1,234.50 " parses to 1234.50.
                                            object valconvervted;
                                            switch (item.DbType)
                                            {
                                                case DbType.Boolean:
                                                    valconvervted = bool.Parse(values[item.ColunmnIndex]);
                                                    break;

                                                case DbType.DateTime:
                                                    if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                                                    {
                                                        valconvervted = Convert.ToDateTime(DateTime.Now.ToShortDateString());
                                                    }
                                                    else
                                                    {
                                                        valconvervted = Convert.ToDateTime(DateTime.Parse(values[item.ColunmnIndex]).ToShortDateString());
                                                    }
                                                    break;
                                                case DbType.Decimal:
                                                    valconvervted = decimal.Parse(values[item.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                                    // Commission from the file is multiplied by 1.1
                                                    // before the comparison below: a file value of 50
                                                    // becomes 55.0.
                                                    if (item.FieldName.Equals("COMMISSION"))
                                                    {
                                                        valconvervted = (decimal)valconvervted * 1.1M;
                                                    }
                                                    break;
                                                case DbType.Byte:
                                                    if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                                                    {
                                                        valconvervted = Convert.ToByte(0);
                                                    }
                                                    else
                                                    {
                                                        valconvervted = byte.Parse(values[item.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                                    }
                                                    break;
                                                case DbType.Single:
                                                    if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                                                    {
                                                        valconvervted = (float)0;
                                                    }
                                                    else
                                                    {
                                                        valconvervted = float.Parse(values[item.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                                    }
                                                    break;
                                                default:
                                                    valconvervted = values[item.ColunmnIndex].Trim();
                                                    break;
                                            }
                                            // The uplifted commission is compared with the stored
                                            // one. Only a difference stamps DateModified and
                                            // UpdatedBy and adds the template to the commission
                                            // report, but the property is set either way. Example:
                                            // stored 55.0 and file 50 give no report.
                                            if (item.FieldName.Equals("COMMISSION"))
                                            {
                                                decimal _commission = _itemlist.Commission;
                                                if ((decimal)valconvervted != _commission)
                                                {
                                                    valconvervted = (decimal)valconvervted;
                                                    _itemlist.DateModified = DateTime.Now;
                                                    _itemlist.UpdatedBy = "ImpVoda";
                                                    notificationlist._refPlantemplateCommissionModified.Add(_itemlist);
                                                }

                                                // GetProperty with IgnoreCase resolves the field
                                                // name COMMISSION to the entity's Commission
                                                // property. A name that matches no property returns
                                                // null, and the SetValue call then throws
                                                // NullReferenceException.
                                                _itemlist.GetType().GetProperty(item.FieldName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance).SetValue(_itemlist, valconvervted, null);
                                            }

                                        }
                                        #endregion
                                        #endregion
                                    }
                                    // Every matched template goes into the returned list, changed
                                    // or not.
                                    _listOfPlanTemplate.Add(_itemlist);
                                }
                            }
                            #endregion
                            else
                            {
                                #region IntilizeNewPlanTemplate
                                // New-template path. A template is created only if none has the
                                // legacy carrier name (case-insensitive) and exactly this code,
                                // whatever its PlanCat or tenure.
                                string PlanCodeCurrentCheck = values[_planTemplatePrimaryKey.ColunmnIndex].ToString();
                                if ((_currentPlanTemplateList.Where(t => t.Carrier.Equals(VODAFONELEGACYNAME, StringComparison.OrdinalIgnoreCase) && t.PlanTemplateCode == PlanCodeCurrentCheck).ToList().Count()) <= 0)
                                {
                                    //step 2 if the existed plantemplate is not defined create a new one!
                                    PlanTemplates _itemlist = new PlanTemplates();
                                    // New templates from this import are always of the SIM-only
                                    // kind, marked by the PhType text "Sim Only".
                                    // CreatePlanTemplatePhoneAndTemplate copies these when it
                                    // builds phone templates.
                                    _itemlist.PhType = "Sim Only";
                                    // Inserted before its fields are set. The context tracks the
                                    // object, so the values assigned below are what the final
                                    // SubmitChanges writes.
                                    _context.PlanTemplates.InsertOnSubmit(_itemlist);
                                    // Cells are rewritten in place in the values array as each
                                    // column is handled, so later columns of the same row see the
                                    // adjusted text. The mapping order is NetworkType, PlnType,
                                    // PlanTemplateCode, PlanType, ContractPeriod, COMMISSION,
                                    // Carrier, PlanCat, PlanValue.
                                    foreach (var item in _mappedobject)
                                    {
                                        if (item.FieldName.Equals("PlanCat"))
                                        {

                                            // A PlanCat longer than 10 characters is reduced to
                                            // the first three letters of each space-separated
                                            // word, then cut to 10. For example, "Business Mobile
                                            // Plan" becomes "BusMobPla". A shorter word, or the
                                            // empty word between two spaces, is kept whole.
                                            if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                                            {
                                                //if the plancat length exceed : then split them all up base on deliminator and replace them with their three
                                                //letter abbribviation
                                                string _tempHolder = string.Empty;
                                                // The split is on single spaces only, so tabs or
                                                // other whitespace stay inside a word.
                                                var _tempValueHolder = values[item.ColunmnIndex].Split(new char[] { ' ' });
                                                for (int arrBreaker = 0; arrBreaker < _tempValueHolder.Length; arrBreaker++)
                                                {
                                                    string splitter = _tempValueHolder[arrBreaker];
                                                    _tempHolder += splitter.Substring(0, Math.Min(3, splitter.Length));
                                                }

                                                // Example: "International Roaming Value Pack Plus"
                                                // gives "IntRoaValPacPlu", 15 characters, which is
                                                // cut to "IntRoaValP".
                                                if (_tempHolder.Length > item.DbColumnLength)
                                                {
                                                    //still ended up being an high length then trim it!
                                                    _tempHolder = _tempHolder.Substring(0, item.DbColumnLength.Value);
                                                }
                                                values[item.ColunmnIndex] = _tempHolder;
                                            }

                                        }

                                        if (item.FieldName.Equals("NetworkType"))
                                        {
                                            // A Proposition Type longer than its limit of 20 is
                                            // cut to its first 10 characters, not 20. A
                                            // 24-character value keeps 10, while values of 11 to
                                            // 20 characters are kept whole.
                                            if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                                            {
                                                //network type length eceed then trim it!
                                                string _temp = values[item.ColunmnIndex];
                                                if (_temp.Length > 0)
                                                {
                                                    values[item.ColunmnIndex] = _temp.Substring(0, 10);
                                                }
                                            }
                                        }

                                        //set the term to 0 when it's empty vodaphone requirement
                                        if (item.FieldName.Equals("ContractPeriod"))
                                        {
                                            // A blank Tenure becomes "0", so the byte conversion
                                            // below stores 0 rather than throwing.
                                            if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                                            {
                                                values[item.ColunmnIndex] = "0";
                                            }
                                        }

                                        //auto gen plantype base on the description and plancat
                                        if (item.FieldName.Equals("PlanType"))
                                        {
                                            // PlanType is built as description + " - " + PlanCat.
                                            // PlanType comes before PlanCat in the mapping order,
                                            // so the PlanCat appended here is the raw cell, before
                                            // the PlanCat step shortens it for storage.
                                            ColumnMappingHelper _plancatColumn = _mappedobject.Where(y => y.FieldName.Equals("PlanCat")).SingleOrDefault();
                                            var _plancatValue = values[_plancatColumn.ColunmnIndex];
                                            var _planValue = values[item.ColunmnIndex];
                                            // With limits of 87 and 10, a description of 77
                                            // characters or more keeps only its first 75. Shorter
                                            // ones are kept whole. Example: "Red 30" with PlanCat
                                            // "Biz" becomes "Red 30 - Biz", and an 80-character
                                            // description with "Biz" becomes its first 75
                                            // characters + " - Biz".
                                            if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                                            {
                                                values[item.ColunmnIndex] = _planValue.Substring(0, item.DbColumnLength.Value - (_plancatColumn.DbColumnLength.Value + 2)) + " - " + _plancatValue;
                                            }
                                            else
                                            {
                                                if ((values[item.ColunmnIndex].Length + _plancatColumn.DbColumnLength) >= item.DbColumnLength)
                                                {
                                                    values[item.ColunmnIndex] = _planValue.Substring(0, item.DbColumnLength.Value - (_plancatColumn.DbColumnLength.Value + 2)) + " - " + _plancatValue;
                                                }
                                                else
                                                {
                                                    values[item.ColunmnIndex] = _planValue + " - " + _plancatValue;
                                                }
                                            }

                                        }

                                        // A blank Monthly Access Fee becomes "0", which the float
                                        // conversion stores as 0.
                                        if ((item.FieldName.Equals("PlanValue")) && string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                                        {
                                            values[item.ColunmnIndex] = "0";
                                        }

                                        // Same parsing rules as the update path, with Commission
                                        // again multiplied by 1.1. Text columns are stored
                                        // untrimmed here, unlike on the update path.
                                        object valConvert;
                                        switch (item.DbType)
                                        {
                                            case DbType.Boolean:
                                                valConvert = bool.Parse(values[item.ColunmnIndex]);
                                                break;
                                            case DbType.DateTime:
                                                if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                                                {
                                                    valConvert = Convert.ToDateTime(DateTime.Now.ToShortDateString());
                                                }
                                                else
                                                {
                                                    valConvert = Convert.ToDateTime(DateTime.Parse(values[item.ColunmnIndex])).ToShortDateString();
                                                }
                                                break;
                                            case DbType.Decimal:
                                                valConvert = decimal.Parse(values[item.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                                if (item.FieldName.Equals("COMMISSION"))
                                                {
                                                    valConvert = (decimal)valConvert * 1.1M;
                                                }
                                                break;
                                            case DbType.Byte:
                                                if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                                                {
                                                    valConvert = Convert.ToByte(0);
                                                }
                                                else
                                                {
                                                    valConvert = byte.Parse(values[item.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                                }
                                                break;
                                            case DbType.Single:
                                                if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                                                {
                                                    valConvert = (float)0;
                                                }
                                                else
                                                {
                                                    valConvert = float.Parse(values[item.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                                }
                                                break;
                                            default:
                                                valConvert = values[item.ColunmnIndex];
                                                break;
                                        }
                                        // Each converted value is written by reflection. A value
                                        // whose runtime type does not fit the property makes
                                        // SetValue throw ArgumentException.
                                        _itemlist.GetType().GetProperty(item.FieldName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance).SetValue(_itemlist, valConvert, null);
                                    }
                                    _listOfPlanTemplate.Add(_itemlist);
                                    // Also listed in the new-template report that
                                    // ProcessNotificationRecords renders.
                                    notificationlist._refplantemplateNewTemplateaddList.Add(_itemlist);
                                }
                                #endregion
                            }
                            #endregion
                        }
                    }
                    // One SubmitChanges saves every insert and commission edit together after the
                    // last row. An exception on any earlier row means nothing from this file is
                    // saved.
                    _context.SubmitChanges();
                }
            }
            return _listOfPlanTemplate;
        }

        /// <summary>
        /// Create the missing carriers , networktype, planvalues , network types
        /// 16/03/15
        /// </summary>
        /// <param name="listofproposedplantemplate"></param>
        /// <param name="logincode"></param>
        /// <returns></returns>
        public static bool CreateMissingRelationShipsForVodaTemplates(List<PlanTemplates> listofproposedplantemplate, string logincode, ref CompleteNotification notification)
        {
            // ret becomes true only after both contexts finish. Any exception propagates instead
            // of producing false.
            bool ret = false;
            using (CpContext _context = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
            {
                #region Create and update Terms
                // Each lookup section works the same way: take the distinct values of the proposed
                // templates, remove those already in the table, then insert and save each missing
                // value on its own and record it in the notification. Tenure goes through
                // Convert.ToSByte, so a value above 127 throws OverflowException.
                var _terms = listofproposedplantemplate.Select(x => Convert.ToSByte(x.ContractPeriod)).Distinct().Except(_context.PlanTerm.Select(x => x.Term).Distinct());
                if (_terms.Count() > 0)
                {
                    foreach (var _item in _terms)
                    {
                        // Each insert is saved immediately, so an exception part-way leaves the
                        // earlier lookup rows saved.
                        PlanTerm _newTerm = new PlanTerm() { Term = _item };
                        _context.PlanTerm.InsertOnSubmit(_newTerm);
                        _context.SubmitChanges();
                        notification._refnewplantermadded.Add(_newTerm);
                    }
                }
                #endregion

                #region Create and update Plan values
                // A null PlanValue counts as 0 on both sides, so a 0 row is added only when the
                // table has neither 0 nor null.
                var _planvalues = listofproposedplantemplate.Select(x => x.PlanValue.HasValue ? x.PlanValue.GetValueOrDefault() : 0).Distinct().Except(_context.PlanValue.Select(x => x.PlanValue ?? 0).Distinct()).ToList();
                if (_planvalues.Count() > 0)
                {
                    foreach (var _item in _planvalues)
                    {
                        PlanValues _newValue = new PlanValues() { PlanValue = _item };
                        _context.PlanValue.InsertOnSubmit(_newValue);
                        _context.SubmitChanges();
                        notification._refnewplanvaluesadded.Add(_newValue);
                    }
                }

                #endregion

                #region Create and update Category

                // Categories are compared in memory with ordinal string equality, so "Business"
                // and "business" count as different values.
                var _categories = listofproposedplantemplate.Select(x => x.PlanCat).Distinct().ToList().Except(_context.PlanCats.Select(x => x.Category).Distinct()).ToList();

                if (_categories.Count() > 0)
                {
                    foreach (var _item in _categories)
                    {
                        ValsaVex.Maintenance.Data.PlanCat _newcategory = new ValsaVex.Maintenance.Data.PlanCat() { Category = _item, PreExpiryDays = 0 };
                        _context.PlanCats.InsertOnSubmit(_newcategory);
                        _context.SubmitChanges();
                        notification._refnewcategoriesadded.Add(_newcategory);
                    }
                }

                #endregion

                #region Create and update Carriers
                // Blank carriers are filtered out before the comparison. A new carrier gets fixed
                // defaults, including a commission percentage of 0.
                var _carrier = listofproposedplantemplate.Where(c => !string.IsNullOrWhiteSpace(c.Carrier)).Select(c => c.Carrier).Distinct().Except(_context.Carriers.Select(x => x.Name).Distinct());
                if (_carrier.Count() > 0)
                {
                    foreach (string _item in _carrier)
                    {
                        // CreatedDate is stamped with the local time at insert.
                        Carriers _newcarrier = new Carriers() { Name = _item, Discontinued = false, RepCommPerc = double.Parse("0.0"), DebtorInd = false, CreatedDate = DateTime.Now };
                        _context.Carriers.InsertOnSubmit(_newcarrier);
                        _context.SubmitChanges();
                        notification._refnewcarrieradded.Add(_newcarrier);
                    }
                }

                #endregion

                #region Create and update networktype
                // Blank network types are filtered out as well, so no empty type row is created.
                var _networktypeslist = listofproposedplantemplate.Where(t => !string.IsNullOrWhiteSpace(t.NetworkType)).Select(t => t.NetworkType).Distinct().Except(_context.NetworkType.Select(t => t.Type).Distinct());
                if (_networktypeslist.Count() > 0)
                {
                    foreach (string _item in _networktypeslist)
                    {
                        NetworkType _networktype = new NetworkType() { Type = _item };
                        _context.NetworkType.InsertOnSubmit(_networktype);
                        _context.SubmitChanges();
                        notification._refnewnetworkadded.Add(_networktype);
                    }
                }
                #endregion

                #region Create or update Carrier Network
                // Pairs compare by value, because anonymous types with matching property names and
                // types compare field by field. Blank carriers or network types are not filtered
                // here, so a pair containing them is inserted too.
                var _carriernetowrk = listofproposedplantemplate.Select(v => new
                {
                    val1 = v.Carrier,
                    val2 = v.NetworkType
                }).Except(
                   _context.CarrierNetwork.Select(v => new
                   {
                       val1 = v.Carrier,
                       val2 = v.NetworkType
                   }).Distinct()
                );

                if (_carriernetowrk.Count() > 0)
                {
                    foreach (var _item in _carriernetowrk)
                    {
                        CarrierNetwork _carriernetworkobj = new CarrierNetwork() { NetworkType = _item.val2, Carrier = _item.val1 };
                        _context.CarrierNetwork.InsertOnSubmit(_carriernetworkobj);
                        _context.SubmitChanges();
                        notification._refnewcarriernetworkadded.Add(_carriernetworkobj);
                    }
                }

                #endregion

                #region Create and update plantype
                // Plan types come from PlnType, the Product Grouping column, not from the composed
                // PlanType description.
                var _planTypes = listofproposedplantemplate.Select(x => x.PlnType).Distinct().Except(
                    _context.PlanType.Select(x => x.PlanType).Distinct()
                    );

                if (_planTypes.Count() > 0)
                {
                    foreach (var _item in _planTypes)
                    {
                        PlanTypes _plantypeobj = new PlanTypes() { PlanType = _item };
                        _context.PlanType.InsertOnSubmit(_plantypeobj);
                        _context.SubmitChanges();
                        notification._refnewplantypesadded.Add(_plantypeobj);
                    }
                }
                #endregion

                _context.SubmitChanges();
            }

            // A second context reads PlanLists after the lookup rows above are saved.
            using (CpContext _context = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
            {
                // Loaded once. New plans are appended to this list, so two proposed templates with
                // the same PlanType create only one plan.
                List<PlanLists> listoftemplates = _context.PlanLists.ToList();
                foreach (var item in listofproposedplantemplate)
                {
                    var _itemlist = item;
                    // Plans are keyed by Plan equal to the template's composed PlanType text,
                    // compared exactly in memory.
                    PlanLists _plantemplate = listoftemplates.Where(x => x.Plan == _itemlist.PlanType).FirstOrDefault();
                    if (_plantemplate == null)
                    {
                        // New plans take the monthly fee as AirTimeMin, the product grouping as
                        // PlanType and the tenure as Term, with zero margin, not discontinued, and
                        // no modification date.
                        _plantemplate = new PlanLists()
                        {
                            Plan = _itemlist.PlanType,
                            AirTimeMin = _itemlist.PlanValue,
                            Carrier = _itemlist.Carrier,
                            PlanCat = _itemlist.PlanCat,
                            PlanType = _itemlist.PlnType,
                            Contract = false,
                            Term = short.Parse(_itemlist.ContractPeriod.ToString()),
                            NetworkType = _itemlist.NetworkType,
                            AirTimePct = 0,
                            Discontinued = false,
                            ProfitMargin = 0.00M,
                            DateCreated = DateTime.Now,
                            CreatedBy = "ImpVoda",
                            DateModified = default(System.DateTime?),
                            UpdatedBy = string.Empty
                        };
                        _context.PlanLists.InsertOnSubmit(_plantemplate);
                        listoftemplates.Add(_plantemplate);
                        _context.SubmitChanges();
                        notification._refnewplansadded.Add(_plantemplate);
                    }
                }

                _context.SubmitChanges();
                ret = true;
            }
            return ret;
        }

        #endregion



        #region Utilities

        /// <summary>
        /// Appends friendlyName to the row's list, creating the list on first use. Repeated calls
        /// for one row accumulate: Tenure and then Plancat give "Tenure,Plancat" in the message.
        /// </summary>
        private static void AddLackDate(Dictionary<long, List<string>> lackDates, long rowIndex, string friendlyName)
        {
            if (!lackDates.ContainsKey(rowIndex))
            {
                lackDates.Add(rowIndex, new List<string>());
            }
            lackDates[rowIndex].Add(friendlyName);
        }

        /// <summary>
        /// Returns (true, "") when every required name is present, else (false, the missing names
        /// joined by commas). Except uses default case-sensitive equality and drops duplicates.
        /// Against the phone mapping, a header of "RRP,Make" reports "Device Name,Product Code".
        /// </summary>
        private static Tuple<bool, string> CheckRequiredField(IEnumerable<string> requiredFieldList, IEnumerable<string> existedFieldList)
        {
            Tuple<bool, string> _result;
            IEnumerable<string> _difference = requiredFieldList.Except(existedFieldList);
            if (_difference.Count() == 0)
            {
                _result = Tuple.Create<bool, string>(true, string.Empty);
            }
            else
            {
                _result = Tuple.Create<bool, string>(false, string.Join(",", _difference));
            }
            return _result;
        }

        #endregion

        #region Vodafone Phonematrix Matrix Import

        /// <summary>
        /// Validate the phone import matrix 
        /// </summary>
        /// <param name="filepathformatrix"></param>
        /// <returns></returns>
        public static bool ValidateVodaFoneImportMatrixData(string filepathformatrix)
        {
            // Same scan shape as the plan validation but over the phone mapping, and without
            // required-value checks. It checks cell count, a blank Device Name, the text length
            // limits, and an RRP that decimal.TryParse accepts. It returns true or throws.
            List<ColumnMappingHelper> _mappedobject = MappedColumnForPhoneList();
            List<long> _rowMissingIndex = new List<long>(50);
            List<long> _primaryKeyNullList = new List<long>(50);
            List<string> _existedRowsPrimaryKeyValues = new List<string>(50);
            Dictionary<long, List<string>> _rowColumnExceedLengthValues = new Dictionary<long, List<string>>();
            Dictionary<long, List<string>> _rowColumnEmptyValues = new Dictionary<long, List<string>>();
            Dictionary<long, List<string>> _rowWrongColumnDataType = new Dictionary<long, List<string>>();
            int _numberofcolumns = 0;
            int _primaryKeyColumnIndex = 0;
            using (CsvReader reader = new CsvReader(filepathformatrix))
            {
                foreach (string[] values in reader.RowEnumerator)
                {
                    #region Header
                    // The header presence check is case-sensitive, as in the plan validation,
                    // while the index lookup below ignores case.
                    if (reader.RowIndex == 1)
                    {
                        var checkHeader = CheckRequiredField(_mappedobject.Select(x => x.FriendlyName), values);
                        if (!checkHeader.Item1)
                        {
                            throw new ApplicationException(string.Format("Required Field:{0} missing", checkHeader.Item2));
                        }
                        _numberofcolumns = values.Length;
                        for (int i = 0; i < values.Length; i++)
                        {
                            var _existed = _mappedobject.Where(x => x.FriendlyName.Equals(values[i], StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                            if (_existed != null)
                            {
                                _existed.ColunmnIndex = i;
                                if (_existed.IsPrimaryKey)
                                {
                                    _primaryKeyColumnIndex = i;
                                }
                            }
                        }
                        continue;
                    }
                    #endregion
                    #region For all
                    //Check if the number of columns are equal to row index
                    if (values.Length != _numberofcolumns)
                    {
                        _rowMissingIndex.Add(reader.RowIndex);
                        continue;
                    }

                    //check if the value is empty for the primary key
                    if (string.IsNullOrWhiteSpace(values[_primaryKeyColumnIndex]))
                    {
                        _primaryKeyNullList.Add(reader.RowIndex);
                        continue;
                    }
                    else
                    {
                        _existedRowsPrimaryKeyValues.Add(values[_primaryKeyColumnIndex]);
                    }

                    //check if coulmn lengths are exceeding 
                    foreach (var item in _mappedobject)
                    {
                        // Explicit checks cover the three text columns. Their continue statements
                        // skip the default-branch length check for a column already recorded.
                        if (item.FieldName.Equals("TYPE"))
                        {
                            if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                            {
                                _rowColumnExceedLengthValues.Add(reader.RowIndex, new List<string>() { item.FriendlyName }); continue;
                            }
                        }

                        if (item.FieldName.Equals("Manufacturer"))
                        {
                            if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                            {
                                _rowColumnExceedLengthValues.Add(reader.RowIndex, new List<string>() { item.FieldName }); continue;
                            }
                        }

                        if (item.FieldName.Equals("SupProdCode"))
                        {
                            if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                            {
                                _rowColumnExceedLengthValues.Add(reader.RowIndex, new List<string>() { item.FriendlyName }); continue;
                            }
                        }

                        switch (item.DbType)
                        {
                            // RRP must parse with current-culture default styles, so a value with
                            // a currency symbol fails here.
                            case DbType.Decimal:
                                decimal decimalvalue;
                                if (!decimal.TryParse(values[item.ColunmnIndex], out decimalvalue))
                                {
                                    _rowWrongColumnDataType.Add(reader.RowIndex, new List<string>() { item.FriendlyName }); continue;
                                }
                                break;
                            case DbType.Byte:
                                byte bytevalue = 0;
                                if (!byte.TryParse(values[item.ColunmnIndex], out bytevalue))
                                {
                                    _rowWrongColumnDataType.Add(reader.RowIndex, new List<string>() { item.FriendlyName }); continue;
                                }
                                break;
                            default:
                                if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                                {
                                    _rowColumnExceedLengthValues.Add(reader.RowIndex, new List<string>() { item.FieldName }); continue;
                                }
                                break;
                        }
                    }
                    #endregion
                }

                //Row is missing the columns
                if (_rowMissingIndex.Count > 0)
                {
                    // After the scan, categories are thrown in the order cell count, then length,
                    // then wrong type.
                    throw new ApplicationException(string.Format("Row:{0} misssing some data ", string.Join(",", _rowMissingIndex)));
                }

                //Row is exceed the columns length
                if (_rowColumnExceedLengthValues.Count() > 0)
                {
                    StringBuilder _mergeMessage = new StringBuilder();
                    foreach (var item in _rowColumnExceedLengthValues)
                    {
                        _mergeMessage.AppendFormat("Row[{0}] column [{1}]'s data is missing or null", item.Key, string.Join(",", item.Value));
                    }
                    throw new ApplicationException(_mergeMessage.ToString());
                }

                //row missing columns
                if (_rowColumnEmptyValues.Count() > 0)
                {
                    StringBuilder _mergeMessage = new StringBuilder();
                    foreach (var item in _rowColumnEmptyValues)
                    {
                        _mergeMessage.AppendFormat("Row:[{0}] column [{1}]'s data is missing or null ", item.Key, string.Join(",", item.Value));
                    }
                    throw new ApplicationException(_mergeMessage.ToString());
                }

                //columns where data is incorrect
                if (_rowWrongColumnDataType.Count() > 0)
                {
                    StringBuilder _mergeMessage = new StringBuilder();
                    foreach (var item in _rowWrongColumnDataType)
                    {
                        _mergeMessage.AppendFormat("Row[{0}] column [{1}]'s data is missing or null ", item.Key, string.Join(",", item.Value));
                    }
                    throw new ApplicationException(_mergeMessage.ToString());
                }
            }
            return true;
        }

        /// <summary>
        /// Import the phone list and phonetype details 
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="logincode"></param>
        public static List<PhTypeList> ImportPhoneMatrixTemplate(string filename, string logincode, CompleteNotification notification)
        {
            // Rows already linked through a supplier code only ever raise the linked phone's RRP.
            // Rows with an unknown code create a phone and its supplier code. The returned list
            // holds the phones touched either way.
            List<PhTypeList> templist = new List<PhTypeList>();
            // Any failure is rethrown as ApplicationException that carries only stack trace text.
            // Rows saved before it stay saved, because each SubmitChanges runs on its own with no
            // surrounding transaction.
            try
            {
                using (CpContext _context = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
                {
                    List<ColumnMappingHelper> _mappedobject = MappedColumnForPhoneList();
                    #region With Csv Reader
                    using (CsvReader reader = new CsvReader(filename))
                    {
                        foreach (string[] values in reader.RowEnumerator)
                        {
                            // Both tables are re-read for every row, so phones and supplier codes
                            // inserted for earlier rows are visible to the checks on later rows.
                            List<PhTypeList> _currentlist = _context.GetTable<PhTypeList>().ToList();
                            List<RefSuppProdCodes> _refProdCodes = _context.GetTable<RefSuppProdCodes>().Where(y => y.SupProdCode != null).ToList();
                            #region Header
                            // The header row only sets column indexes; no key column is recorded
                            // and nothing is validated.
                            if (reader.RowIndex == 1)
                            {
                                try
                                {
                                    for (int i = 0; i < values.Length; i++)
                                    {
                                        var _existed = _mappedobject.Where(x => x.FriendlyName.Equals(values[i], StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                                        if (_existed != null)
                                        {
                                            _existed.ColunmnIndex = i;
                                        }
                                    }
                                    continue;
                                }
                                catch (Exception exp)
                                {
                                    exp.Message.ToString();
                                    continue;
                                }
                            }
                            #endregion

                            ColumnMappingHelper supplierPorductCode = _mappedobject.Where(y => y.FieldName.Equals("SupProdCode")).SingleOrDefault();
                            ColumnMappingHelper refTypeCodeColumn = _mappedobject.Where(a => a.FieldName.Equals("TYPE")).SingleOrDefault();
                            ColumnMappingHelper refPriceCode = _mappedobject.Where(u => u.FieldName.Equals("RRP")).SingleOrDefault();
                            string proCodeValue = values[supplierPorductCode.ColunmnIndex].Trim();

                            // Rows whose Device Name contains the text VHA (case-sensitive) are
                            // skipped entirely.
                            if (!values[refTypeCodeColumn.ColunmnIndex].Trim().Contains("VHA"))
                            {
                                #region Existing Supplier Product Code on process
                                //Find Existing supplier product code SSPROD
                                RefSuppProdCodes singleRefSupCode = null;
                                try
                                {
                                    // Supplier codes are compared after trimming both sides.
                                    // FirstOrDefault takes the first of several rows with the same
                                    // code.
                                    singleRefSupCode = _refProdCodes.Where(d => d.SupProdCode.Trim() == proCodeValue).FirstOrDefault();
                                }
                                catch (Exception exp)
                                {
                                    throw new ApplicationException("Error Occured" + exp.StackTrace.ToString());
                                }
                                #endregion

                                #region Fixed For Version 1.43R
                                //make sure that we are not selecting a supplier product code that dont exists
                                if (singleRefSupCode != null)
                                {
                                    #region Try And Catch For All Fields on the phone list file
                                    // The phone is reached through the supplier code's PhTypeList
                                    // property. When it is null, the row is skipped without a
                                    // report.
                                    PhTypeList _newPhoneItemType = singleRefSupCode.PhTypeList;
                                    //if singleRefSupCode!= null already believe that's contain the existing Phtypelist from the database!
                                    if (_newPhoneItemType != null)
                                    {
                                        try
                                        {
                                            foreach (var item in _mappedobject)
                                            {
                                                object converted;
                                                switch (item.DbType)
                                                {
                                                    case DbType.Boolean:
                                                        converted = bool.Parse(values[item.ColunmnIndex]);
                                                        break;

                                                    case DbType.Decimal:
                                                        converted = decimal.Parse(values[item.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                                        break;
                                                    default:
                                                        converted = values[item.ColunmnIndex].Trim().Replace("‣", " ");
                                                        break;
                                                }
                                            }//Fin
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new ApplicationException("Error Occured" + ex.StackTrace.ToString());
                                        }

                                        // The guard parses RRP with default styles, so a value
                                        // with a currency symbol throws here. A zero or negative
                                        // price leaves the phone unchanged, but the phone is still
                                        // added to the result. The RRP only goes up: 799 over a
                                        // stored 699 replaces it, while 599 leaves 699.
                                        try
                                        {
                                            //Skip any phone list that has no price
                                            if (decimal.Parse(values[refPriceCode.ColunmnIndex]) > 0M)
                                            {
                                                var _convertedPriceValue = decimal.Parse(values[refPriceCode.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                                //Update Action for the Phtypelist
                                                if (decimal.Parse(values[refPriceCode.ColunmnIndex]) > _newPhoneItemType.RRP)
                                                {
                                                    _newPhoneItemType.GetType().GetProperty(refPriceCode.FieldName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance).SetValue(_newPhoneItemType, _convertedPriceValue, null);
                                                    _context.SubmitChanges();
                                                }

                                                if (_newPhoneItemType.RRP < decimal.Parse(values[refPriceCode.ColunmnIndex]))
                                                {
                                                    _newPhoneItemType.GetType().GetProperty(refPriceCode.FieldName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance).SetValue(_newPhoneItemType, _convertedPriceValue, null);
                                                    _context.SubmitChanges();
                                                }
                                            }

                                            templist.Add(_newPhoneItemType);
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new ApplicationException("Error Occured" + ex.StackTrace.ToString());
                                        }
                                    }
                                    #endregion
                                }
                                #endregion
                                #region New  Supplier Product Code
                                else
                                {
                                    #region Check on the phone list have record
                                    // A new phone is created only if no phone of that Type exists,
                                    // compared case-insensitively. When the phone exists but the
                                    // supplier code does not, the row is neither updated nor
                                    // returned.
                                    if (_currentlist.Where(i => i.Type.Equals(values[refTypeCodeColumn.ColunmnIndex].Trim(), StringComparison.OrdinalIgnoreCase)).FirstOrDefault() == null)
                                    {
                                        //if the phone list have not been added create the record
                                        PhTypeList phonelist = new PhTypeList();
                                        //Mapped it to the phtype
                                        _context.PhTypeLists.InsertOnSubmit(phonelist);
                                        //Create the Supplier CodeObject
                                        #region Map all the field
                                        foreach (var item in _mappedobject)
                                        {
                                            // Cells are converted by DbType and written by
                                            // reflection, so TYPE reaches the Type property
                                            // through IgnoreCase. Text is trimmed, and the
                                            // character in the Replace literal becomes a space.
                                            object converted;
                                            switch (item.DbType)
                                            {
                                                case DbType.Boolean:
                                                    converted = bool.Parse(values[item.ColunmnIndex]);
                                                    break;
                                                case DbType.Decimal:
                                                    converted = decimal.Parse(values[item.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                                    break;
                                                default:
                                                    converted = values[item.ColunmnIndex].Trim().Replace("‣", " ");
                                                    break;
                                            }
                                            phonelist.GetType().GetProperty(item.FieldName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance).SetValue(phonelist, converted, null);
                                        }

                                        // A supplier code row linking the trimmed product code to
                                        // the new phone type is inserted alongside the phone, so
                                        // later rows with the same code take the update path.
                                        RefSuppProdCodes _productCodeToInsert = new RefSuppProdCodes() { Phone = true, SupProdCode = phonelist.SupProdCode.Trim(), PhType = phonelist.Type, SupplierId = "Vodafone Logistics Centre", Color = "None" };
                                        _context.RefSuppProdCodes.InsertOnSubmit(_productCodeToInsert);
                                        phonelist.CreatedDate = DateTime.Now;
                                        phonelist.Discontinued = false;

                                        phonelist.Description = "";
                                        // Gst is set to 10, and the phone and its supplier code
                                        // are saved together by this SubmitChanges.
                                        phonelist.Gst = decimal.Parse("10");
                                        _context.SubmitChanges();
                                        notification._refnewsuppliercodelist.Add(_productCodeToInsert);
                                        notification._refnewphonelistadded.Add(phonelist);
                                        #endregion
                                        templist.Add(phonelist);

                                    }
                                    #endregion

                                }
                                #endregion
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (Exception exp)
            {
                throw new ApplicationException("Error Occured" + exp.StackTrace.ToString());
            }
            return templist;
        }

        /// <summary>
        /// After importing the script resolve the table table conflict and create missing database relationships
        /// </summary>
        /// <param name="phoneList"></param>
        /// <param name="logincode"></param>
        /// <returns></returns>
        public static bool ImportPhoneMatrixCreateRelationShips(List<PhTypeList> phoneList, string logincode, CompleteNotification notification)
        {
            // An empty list skips all database work and still returns true; the method returns
            // true whenever it completes.
            if (phoneList.Count() > 0)
            {
                using (CpContext _context = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
                {
                    // Uses the distinct (Type, Manufacturer) pairs. A phone row is added when no
                    // existing row has both values equal. The existing rows are read once, which
                    // is enough because the pairs are already distinct.
                    var _whatphtypedetailsHolder = phoneList.Select(u => new { itemidx1 = u.Type, itemidx2 = u.Manufacturer }).Distinct().ToList();
                    List<PhTypeList> _listofListPhone = _context.PhTypeLists.ToList();

                    #region Create Missing PhTypes and PhTypeDetails
                    if (_whatphtypedetailsHolder.Count() > 0)
                    {
                        foreach (var itemidxobj in _whatphtypedetailsHolder)
                        {
                            if (_listofListPhone.Count() > 0)
                            {
                                if ((_listofListPhone.Where(i => i.Manufacturer == itemidxobj.itemidx2 && i.Type == itemidxobj.itemidx1).ToList()).Count() <= 0)
                                {
                                    //create the phtypelist item
                                    PhTypeList _itemasPhtypeList = new PhTypeList()
                                    {
                                        Type = itemidxobj.itemidx1,
                                        Manufacturer = itemidxobj.itemidx2,
                                        CreatedDate = DateTime.Now,
                                        Discontinued = false,
                                        Gst = decimal.Parse("10"),
                                        Description = ""
                                    };
                                    _context.PhTypeLists.InsertOnSubmit(_itemasPhtypeList);
                                    _context.SubmitChanges();
                                    notification._refnewphonelistadded.Add(_itemasPhtypeList);
                                }
                            }
                            else
                            {
                                //create the phtypelist item
                                PhTypeList _itemasPhtypeList = new PhTypeList()
                                {
                                    Type = itemidxobj.itemidx1,
                                    Manufacturer = itemidxobj.itemidx2,
                                    CreatedDate = DateTime.Now,
                                    Discontinued = false,
                                    Gst = decimal.Parse("10"),
                                    Description = ""
                                };
                                _context.PhTypeLists.InsertOnSubmit(_itemasPhtypeList);
                                _context.SubmitChanges();
                                notification._refnewphonelistadded.Add(_itemasPhtypeList);
                            }
                        }



                    }
                    #endregion

                    #region Phone Details Check For Missing
                    // Every phone type without a PHTypeDetails row gets one, with fixed branch
                    // text, stock limits of 1 and 5, and colour None; each is saved on its own.
                    var _phoneDetailslist = phoneList.Select(y => y.Type).Distinct().Except(_context.PHTypeDetails.Select(x => x.PHType).Distinct());
                    if (_phoneDetailslist.Count() > 0)
                    {
                        foreach (var itemidx in _phoneDetailslist)
                        {
                            //create phone details if it's not existed!
                            PHTypeDetails newlistphonedetails = new PHTypeDetails()
                            {
                                PHType = itemidx,
                                BranchID = "100",
                                MinStock = 1,
                                MaxStock = 5,
                                Discontinued = false,
                                Color = "None"
                            };
                            _context.PHTypeDetails.InsertOnSubmit(newlistphonedetails);
                            _context.SubmitChanges();
                            notification._refnewphonedetailslist.Add(newlistphonedetails);
                        }

                    }
                    #endregion

                    #region Create Missing Manufacturer
                    // Manufacturer names missing from the Manufacturer table are added and saved
                    // one by one.
                    var listofManufactureMissing = phoneList.Select(i => i.Manufacturer).Distinct().Except(_context.Manufacturer.Select(x => x.MName).Distinct().ToList());
                    if (listofManufactureMissing.Count() > 0)
                    {
                        foreach (var items in listofManufactureMissing)
                        {
                            var _itemtomanual = new Manufacturer() { MName = items };
                            _context.Manufacturer.InsertOnSubmit(_itemtomanual);
                            _context.SubmitChanges();
                            notification._refmaufacturer.Add(_itemtomanual);
                        }
                    }
                    #endregion

                    #region Relink All !
                    //link all the items together!
                    var _whatphtypedetailsHolder2 = phoneList.Select(c => new { itemidx1 = c.Type, itemidx2 = c.SupProdCode }).Distinct().ToList();
                    // Supplier codes are read after ImportPhoneMatrixTemplate has inserted its
                    // own, so codes created there are found here. The list is not refreshed inside
                    // the loop, so two pairs that share one missing code both insert it.
                    List<RefSuppProdCodes> reflist = _context.RefSuppProdCodes.ToList();
                    if (_whatphtypedetailsHolder2.Count() > 0)
                    {
                        foreach (var itemidx in _whatphtypedetailsHolder2)
                        {
                            if (reflist.Count() > 0)
                            {
                                if (reflist.Where(t => t.SupProdCode == itemidx.itemidx2).ToList().Count() <= 0)
                                {
                                    RefSuppProdCodes _newrefEntry = new RefSuppProdCodes()
                                    {
                                        SupProdCode = itemidx.itemidx2,
                                        PhType = itemidx.itemidx1,
                                        Color = "None",
                                        SupplierId = "Vodafone Logistics Centre"
                                    };
                                    _context.RefSuppProdCodes.InsertOnSubmit(_newrefEntry);
                                    _context.SubmitChanges();
                                    notification._refnewsuppliercodelist.Add(_newrefEntry);
                                }
                            }
                            else
                            {
                                RefSuppProdCodes _newrefEntry = new RefSuppProdCodes()
                                {
                                    SupProdCode = itemidx.itemidx2,
                                    PhType = itemidx.itemidx1,
                                    Color = "None",
                                    SupplierId = "Vodafone Logistics Centre"
                                };
                                _context.RefSuppProdCodes.InsertOnSubmit(_newrefEntry);
                                _context.SubmitChanges();
                                notification._refnewsuppliercodelist.Add(_newrefEntry);
                            }
                        }
                        _context.SubmitChanges();
                    }

                    #endregion

                }
            }
            return true;
        }

        #endregion

        #region Plan Template Creation From Ratecard

        /// <summary>
        /// ProductCodeTemplate validation non db related
        /// </summary>
        /// <param name="filepath"></param>
        public static bool ValidateProductTemplateCodeFormat(string filepath)
        {
            // Checks the pairing file. The three headers must be present (matched case-sensitively
            // on FieldName), every row must have the header's cell count, and Product Code, Plan
            // Code and Device Name must fit 20, 20 and 50 characters. Blank cells are not
            // rejected.
            List<long> _rowMissingIndex = new List<long>(50);
            Dictionary<long, List<string>> _rowColumnExceedLengthValues = new Dictionary<long, List<string>>();
            Dictionary<long, List<string>> _rowWrongColumnDataType = new Dictionary<long, List<string>>();
            Dictionary<long, List<string>> _rowColumnEmptyValues = new Dictionary<long, List<string>>();
            List<ColumnMappingHelper> _mappedobject = ProductPlanCodeColumnMapping();
            int _numberofcolumns = 0;

            //run thru the file
            using (CsvReader reader = new CsvReader(filepath))
            {
                // As in the other validations, rows are scanned to the end before anything is
                // thrown, so the messages cover the whole file.
                foreach (string[] values in reader.RowEnumerator)
                {
                    #region Header
                    if (reader.RowIndex == 1)
                    {
                        var checkHeader = CheckRequiredField(_mappedobject.Select(y => y.FieldName), values);
                        if (!checkHeader.Item1)
                        {
                            throw new ApplicationException(string.Format("Required Field:{0} missing", checkHeader.Item2));
                        }
                        _numberofcolumns = values.Length;
                        for (int i = 0; i < values.Length; i++)
                        {
                            var _existed = _mappedobject.Where(u => u.FieldName.Equals(values[i], StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                            if (_existed != null)
                            {
                                _existed.ColunmnIndex = i;
                            }
                        }
                        continue;
                    }
                    #endregion

                    #region For All
                    else
                    {
                        //Check if the number of columns are equal to row index
                        if (values.Length != _numberofcolumns)
                        {
                            _rowMissingIndex.Add(reader.RowIndex); continue;
                        }

                        //check if there are exceeding
                        foreach (var item in _mappedobject)
                        {
                            //Productr Code
                            if (item.FieldName.Equals("Product Code"))
                            {
                                if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                                {
                                    _rowColumnExceedLengthValues.Add(reader.RowIndex, new List<string>() { item.FriendlyName }); continue;
                                }
                            }

                            //Device Name
                            if (item.FieldName.Equals("Device Name"))
                            {
                                if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                                {
                                    _rowColumnExceedLengthValues.Add(reader.RowIndex, new List<string>() { item.FriendlyName }); continue;
                                }
                            }

                            //PlanCode
                            if (item.FieldName.Equals("Plan Code"))
                            {
                                if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                                {
                                    _rowColumnExceedLengthValues.Add(reader.RowIndex, new List<string>() { item.FriendlyName }); continue;
                                }
                            }

                            //Check different fields
                            switch (item.DbType)
                            {
                                case DbType.Decimal:
                                    decimal decimalvalue;
                                    if (!decimal.TryParse(values[item.ColunmnIndex], out decimalvalue))
                                    {
                                        _rowWrongColumnDataType.Add(reader.RowIndex, new List<string>() { item.FriendlyName }); continue;
                                    }
                                    break;
                                case DbType.Byte:
                                    byte bytevalue = 0;
                                    if (!byte.TryParse(values[item.ColunmnIndex], out bytevalue))
                                    {
                                        _rowWrongColumnDataType.Add(reader.RowIndex, new List<string>() { item.FriendlyName }); continue;
                                    }
                                    break;
                                default:
                                    if (values[item.ColunmnIndex].Length > item.DbColumnLength)
                                    {
                                        _rowColumnExceedLengthValues.Add(reader.RowIndex, new List<string>() { item.FriendlyName }); continue;
                                    }
                                    break;
                            }

                        }
                    }
                    #endregion
                }

                // Categories are thrown in the order cell count, wrong type, then length.
                if (_rowMissingIndex.Count() > 0)
                {
                    throw new ApplicationException(string.Format("Row:{0} missing some data", string.Join(",", _rowMissingIndex)));
                }

                if (_rowWrongColumnDataType.Count() > 0)
                {
                    StringBuilder _mergeRequiredValues = new StringBuilder();
                    foreach (var item in _rowWrongColumnDataType)
                    {
                        _mergeRequiredValues.AppendFormat("Row[{0}] column [{1}]'s data is missing or null", item.Key, string.Join(",", item.Value));
                    }
                    throw new ApplicationException(_mergeRequiredValues.ToString());
                }

                if (_rowColumnExceedLengthValues.Count() > 0)
                {
                    StringBuilder _mergeRequiredValues = new StringBuilder();
                    foreach (var item in _rowColumnExceedLengthValues)
                    {
                        _mergeRequiredValues.AppendFormat("Row[{0}] coplumn [{1}]'s data exceeds the length", item.Key, string.Join(",", item.Value));
                    }
                    throw new ApplicationException(_mergeRequiredValues.ToString());
                }

            }
            return true;
        }

        /// <summary>
        /// Create the phone plan templates from the product code and plan code combinations of the file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="logincode"></param>
        /// <returns></returns>
        public static bool CreatePlanTemplatePhoneAndTemplate(string filename, string logincode)
        {
            // The start time feeds the duration figures in the closing email.
            DateTime processStartTime = DateTime.Now;

            #region Global
            // A fresh CompleteNotification collects the phone templates to create. Its
            // new-template list also serves as the insert list for the save step below.
            CompleteNotification notification = new CompleteNotification();
            List<ProductPlanCodeCombination> _productPlanTemplate = new List<ProductPlanCodeCombination>();
            List<ColumnMappingHelper> _mappedobject = ProductPlanCodeColumnMapping();
            #endregion

            using (CsvReader reader = new CsvReader(filename))
            {
                foreach (string[] values in reader.RowEnumerator)
                {
                    #region Header
                    // Headers are matched on FriendlyName, ignoring case. A header missing from
                    // the file leaves that column at the index it was created with.
                    if (reader.RowIndex == 1)
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            var _existed = _mappedobject.Where(x => x.FriendlyName.Equals(values[i], StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                            if (_existed != null)
                            {
                                _existed.ColunmnIndex = i;
                            }
                        }
                    }
                    #endregion
                    else
                    {
                        #region For all Data
                        string ProductCode = string.Empty;
                        string PlanTemplateCode = string.Empty;
                        string DeviceNameValue = string.Empty;
                        // Only the three named cells are read, and nothing in the row is
                        // validated. A row shorter than the header throws
                        // IndexOutOfRangeException.
                        foreach (var item in _mappedobject)
                        {
                            if (item.FieldName.Equals("Product Code"))
                            {
                                ProductCode = values[item.ColunmnIndex];
                                continue;
                            }
                            if (item.FieldName.Equals("Plan Code"))
                            {
                                PlanTemplateCode = values[item.ColunmnIndex];
                                continue;
                            }
                            if (item.FieldName.Equals("Device Name"))
                            {
                                DeviceNameValue = values[item.ColunmnIndex];
                                continue;
                            }
                            else
                            {
                                switch (item.DbType)
                                {
                                    case DbType.Boolean:
                                        bool.Parse(values[item.ColunmnIndex]);
                                        break;
                                    case DbType.DateTime:
                                        if (string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                                        {
                                            Convert.ToDateTime(DateTime.Now.ToShortDateString());
                                        }
                                        else
                                        {
                                            Convert.ToDateTime(DateTime.Parse(values[item.ColunmnIndex]).ToShortDateString());
                                        }
                                        break;

                                    case DbType.Decimal:
                                        decimal.Parse(values[item.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                        break;

                                    case DbType.Byte:
                                        if (!string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                                        {
                                            byte.Parse(values[item.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                        }
                                        break;
                                    case DbType.Single:
                                        if (!string.IsNullOrWhiteSpace(values[item.ColunmnIndex]))
                                        {
                                            float.Parse(values[item.ColunmnIndex], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint);
                                        }
                                        break;
                                    default:
                                        string _defaultProcessed = values[item.ColunmnIndex];
                                        break;
                                }
                            }
                        }
                        // Pairs whose Device Name contains VHA are dropped; the device name is not
                        // used after this test.
                        if (!DeviceNameValue.Contains("VHA"))
                        {
                            ProductPlanCodeCombination single = new ProductPlanCodeCombination { ProductCode = ProductCode, PlanTemplateCode = PlanTemplateCode };
                            _productPlanTemplate.Add(single);
                        }
                        #endregion


                    }
                }
            }
            // Duplicate (plan code, product code) pairs collapse to one. The comparison is exact,
            // so codes that differ only in case or spaces stay separate. The query is deferred and
            // runs again for Count and for the foreach.
            var _finalResulatList = _productPlanTemplate.GroupBy(t => new
            {
                itemidx = t.PlanTemplateCode,
                itemidx1 = t.ProductCode
            }).Select(grp => grp.OrderBy(item => item.PlanTemplateCode).First());

            #region Db actions save to the database if the list did not return 0
            if (_finalResulatList.Count() > 0)
            {
                using (CpContext _context = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
                {
                    // Supplier codes, SIM-only templates and phone templates are each read once.
                    // Both template lists drop PhType values containing VHA after loading. The
                    // SIM-only templates are the ones ImportVodaFoneTemplate creates.
                    var _supprodCodeLegacy = _context.GetTable<RefSuppProdCodes>().Where(y => y.SupProdCode != null).ToList();
                    var _templateOnline = _context.GetTable<PlanTemplates>().Where(u => u.PhType.Equals("Sim Only")).ToList();
                    _templateOnline = _templateOnline.Where(i => !i.PhType.Contains("VHA")).ToList();
                    var _templatePhones = _context.GetTable<PlanTemplates>().Where(u => u.PhType != "Sim Only").ToList();
                    _templatePhones = _templatePhones.Where(o => !o.PhType.Contains("VHA")).ToList();
                    foreach (var itemproduct in _finalResulatList)
                    {
                        try
                        {
                            string _itemCodeToFind = string.Empty;
                            string _templateCode = string.Empty;
                            string _singlerefphtype = string.Empty;
                            RefSuppProdCodes singleRefSupCode = null;
                            List<PlanTemplates> _temptemplateList = null;
                            List<PlanTemplates> _temptemplateproposed = null;
                            _itemCodeToFind = itemproduct.ProductCode;
                            try
                            {
                                //pre validation of the data first if not exits no needs to processed!
                                try
                                {
                                    // SingleOrDefault throws when two supplier rows share a code.
                                    // The error is emailed, and with singleRefSupCode still null,
                                    // the pair is skipped like an unknown code.
                                    singleRefSupCode = _supprodCodeLegacy.Where(u => u.SupProdCode == _itemCodeToFind.Trim()).SingleOrDefault();
                                }
                                catch (Exception exp)
                                {
                                    NormalNotification(string.Format("Vodafone plantemplate Error On Single Entry -> {0}", logincode), exp.Message);
                                }

                                if (singleRefSupCode == null) { continue; }
                                // SIM-only templates with this plan code are the sources to copy
                                // from. No source means no copy for the pair.
                                _temptemplateList = _templateOnline.Where(n => n.PlanTemplateCode.Equals(itemproduct.PlanTemplateCode) && n.PhType.Trim() == "Sim Only").ToList();
                                _templateCode = itemproduct.PlanTemplateCode.Trim();
                                _singlerefphtype = singleRefSupCode.PhType.Trim();
                            }
                            catch (Exception exp)
                            {
                                NormalNotification(string.Format("Vodafone plantemplate error on pre-validation shortlist combination {0}", logincode), exp.Message);
                                continue;
                            }

                            try
                            {
                                // Phone templates that already exist for this plan code and phone
                                // type. When any exist the pair is left alone, so a rerun does not
                                // duplicate them.
                                _temptemplateproposed = _templatePhones.Where(o => o.PlanTemplateCode == _templateCode && o.PhType.Trim() == (singleRefSupCode == null ? string.Empty : _singlerefphtype)).ToList();
                            }
                            catch (Exception exp)
                            {
                                NormalNotification(string.Format("Vodafone plantemplate error on pre-validation shortlist combination"), exp.Message);
                                _temptemplateproposed = null;
                            }
                            try
                            {
                                // Each SIM-only source with the plan code yields one copy. The
                                // copy carries the phone's PhType and the source's pricing,
                                // commission, bonus and date fields, with DateCreated set to now.
                                // Example: plan code P1 with SIM-only templates for tenures 12 and
                                // 24, and a product mapped to phone X, gives two new templates for
                                // X.
                                if (_temptemplateproposed != null && _temptemplateproposed.Count() == 0)
                                {
                                    foreach (var _subitemsplantemp in _temptemplateList)
                                    {
                                        #region Create New Plantemaplate
                                        if (singleRefSupCode != null)
                                        {
                                            PlanTemplates single = new PlanTemplates
                                            {
                                                PhType = singleRefSupCode.PhType,
                                                PlanTemplateCode = _subitemsplantemp.PlanTemplateCode,
                                                REBATE = _subitemsplantemp.REBATE,
                                                Carrier = _subitemsplantemp.Carrier,
                                                PlanCat = _subitemsplantemp.PlanCat,
                                                PlanType = _subitemsplantemp.PlanType,
                                                PlanValue = _subitemsplantemp.PlanValue,
                                                Commission = _subitemsplantemp.Commission,
                                                PlnType = _subitemsplantemp.PlnType,
                                                NetworkType = _subitemsplantemp.NetworkType,
                                                CommissionId = _subitemsplantemp.CommissionId,
                                                ContractPeriod = _subitemsplantemp.ContractPeriod,
                                                RebateEffectDate = _subitemsplantemp.RebateEffectDate,
                                                RebateEffectAmt = _subitemsplantemp.RebateEffectAmt,
                                                CommissEffectDate = _subitemsplantemp.CommissEffectDate,
                                                CommissEffectAmt = _subitemsplantemp.CommissEffectAmt,
                                                PhSalePrice = _subitemsplantemp.PhSalePrice,
                                                PhPriceEffectDate = _subitemsplantemp.PhPriceEffectDate,
                                                PhPriceEffectAmt = _subitemsplantemp.PhPriceEffectAmt,
                                                RepsCommission = _subitemsplantemp.RepsCommission,
                                                Bonus1 = _subitemsplantemp.Bonus1,
                                                Bonus1FROM = _subitemsplantemp.Bonus1FROM,
                                                Bonus1TO = _subitemsplantemp.Bonus1TO,
                                                Bonus2 = _subitemsplantemp.Bonus2,
                                                Bonus2FROM = _subitemsplantemp.Bonus2FROM,
                                                Bonus2TO = _subitemsplantemp.Bonus2TO,
                                                PhonePurchPrice = _subitemsplantemp.PhonePurchPrice,
                                                DateCreated = DateTime.Now,
                                                DateModified = default(DateTime?),
                                                DateEffective = _subitemsplantemp.DateEffective,
                                                DateDiscontinued = _subitemsplantemp.DateDiscontinued,
                                                CreatedBy = _subitemsplantemp.CreatedBy = "ImpVoda",
                                                UpdatedBy = _subitemsplantemp.UpdatedBy = string.Empty,
                                                NoCommissionAmount = _subitemsplantemp.NoCommissionAmount,
                                                TargetCat = _subitemsplantemp.TargetCat,
                                                CommissionModified = _subitemsplantemp.CommissionModified,
                                                Bonus1Modified = _subitemsplantemp.Bonus1Modified,
                                                Bonus2Modified = _subitemsplantemp.Bonus2Modified,
                                                RebateModified = _subitemsplantemp.RebateModified,
                                                Bonus1Id = _subitemsplantemp.Bonus1Id,
                                                Bonus2Id = _subitemsplantemp.Bonus2Id,
                                                RebateId = _subitemsplantemp.RebateId,
                                            };
                                            // Copies are only collected here. The second context
                                            // below inserts them.
                                            notification._refplantemplateNewTemplateaddList.Add(single);
                                        }
                                        #endregion

                                    }
                                }
                            }
                            catch (Exception exp)
                            {
                                NormalNotification(string.Format("Vodafone plantemplate error on pre-validation shortlist combination"), exp.Message);
                            }
                        }
                        catch (Exception exp)
                        {
                            NormalNotification(string.Format("Vodafone plantemplate error on pre-validation shortlist combination"), exp.Message);
                        }
                    }
                }


                // A separate context inserts the collected copies in batches.
                using (CpContext context = DbFactory.Instance.CreateDataContext<CpContext>(logincode))
                {
                    if (notification._refplantemplateNewTemplateaddList.Count() > 0)
                    {
                        try
                        {
                            // PartitionToSize groups the copies by 200, and the start email
                            // reports how many groups there are.
                            var _intendedlist = notification._refplantemplateNewTemplateaddList.PartitionToSize(200);
                            NormalNotification(string.Format("Vodafone Plantemplate list group on saving 200 entries per list (found number of list are {0} -> {1})", _intendedlist.Count().ToString(), logincode), "Saving To Database...");
                            foreach (var _listItem in _intendedlist)
                            {
                                try
                                {
                                    // Each batch is saved on its own, so a failing batch does not
                                    // stop later ones, and batches saved before it stay saved.
                                    context.PlanTemplates.InsertAllOnSubmit(_listItem);
                                    context.SubmitChanges();
                                }
                                catch (Exception exp)
                                {
                                    Console.WriteLine(exp.Message);
                                    // The message goes to the console and to an email, and the
                                    // batch is passed to DeleteAllOnSubmit before the loop moves
                                    // to the next batch. Copies in a failed batch are still
                                    // counted in the closing summary.
                                    context.PlanTemplates.DeleteAllOnSubmit(_listItem);
                                    NormalNotification(string.Format("Vodafone Plantemplate Error On Save PlanTemplates.InsertAllOnSubmit {0}", logincode), exp.Message);
                                }
                            }
                            NormalNotification(string.Format("Vodafone plantemplate matrix  ended normally {0}", logincode), "Process Completed...");
                        }
                        catch (Exception exp)
                        {
                            Console.WriteLine(exp.Message);
                            NormalNotification(string.Format("Vodafone Plantemplate Error On Save {0}", logincode), exp.Message);
                        }
                    }
                    else
                    {
                        // Sent when no new combination was collected for this login code.
                        NormalNotification(string.Format("Vodafone Plantemplate No Operations to Perform on List ->{0}", logincode), "No Operations to Perform on List");
                    }
                }
            }

            #endregion

            // The summary email and the per-list report go out even when the file produced no
            // pairs.
            NotificationPlanPhoneCreation(processStartTime, notification, logincode);

            // The outcome is reported by the emails above; the value returned on completion is
            // false.
            return false;
        }

        #endregion

        #region Notifications
        /// <summary>
        /// Email notification summarising the plan phone creation process
        /// </summary>
        /// <param name="processStartTime"></param>
        /// <param name="_refcompletenotification"></param>
        /// <param name="plantemplateused"></param>
        public static void NotificationPlanPhoneCreation(DateTime processStartTime, CompleteNotification _refcompletenotification, string plantemplateused = "")
        {
            // Sends a timing summary. It then hands the same notification to
            // ProcessNotificationRecords with caller "Matrix", which sends the detailed tables or
            // a short ended-normally note.
            DateTime processReadyTime = DateTime.Now;

            // Hours, Minutes and Seconds are components of the span, not totals. A run of 1 day, 2
            // hours, 5 minutes and 7 seconds shows 2, 5 and 7, and the day is not shown.
            TimeSpan ts = processReadyTime.Subtract(processStartTime);
            StringBuilder _message = new StringBuilder();

            _message.AppendLine("<table border='1'>");
            _message.AppendLine("<tr bgcolor='#6495ED'>");
            _message.AppendLine("<td colspan='2'>");
            _message.AppendLine("Summary of plan Phone Creation Process");
            _message.AppendLine("</td>");
            _message.AppendLine("<tr>");
            // The processed count is the number of copies collected, including any in a batch that
            // failed to save.
            _message.AppendFormat("<td>Processed Planphone combination :</td><td>{0}</td>", _refcompletenotification._refplantemplateNewTemplateaddList.Count());
            _message.AppendLine("</tr>");
            _message.AppendLine("<tr>");
            _message.AppendFormat("<td>Process Start Time</td><td>{0}</td>", processStartTime.ToString());
            _message.AppendLine("</tr>");
            _message.AppendLine("<tr>");
            _message.AppendFormat("<td>Process End Time</td><td>{0}</td>", processReadyTime.ToString());
            _message.AppendLine("</tr>");
            _message.AppendLine("<tr>");
            _message.AppendFormat("<td>Process Time Differance in [hours]</td><td>{0}</td>", ts.Hours.ToString());
            _message.AppendLine("</tr>");
            _message.AppendLine("<tr>");
            _message.AppendFormat("<td>Process Time Differance in [minutes]</td><td>{0}</td>", ts.Minutes.ToString());
            _message.AppendLine("</tr>");
            _message.AppendLine("<tr>");
            _message.AppendFormat("<td>Process Time Differance in [seconds]</td><td>{0}</td>", ts.Seconds.ToString());
            _message.AppendLine("</tr>");

            _message.AppendLine("</tr>");
            _message.AppendLine("");

            using (Email m = new Email(ConfigurationManager.AppSettings["ExchangeServer"], "no-reply@vendor.example"))
            {
                m.Priority = MailPriority.High;
                m.IsBodyHtml = true;
                m.Subject = "Vodafone Phone Matrix Process Has Completed For " + plantemplateused.ToUpper().ToString();
                m.Body = _message.ToString();
                m.CC.Add(VodafoneEmailCC);
                m.Send(VodafoneEmailTo);
            }

            // The upper-cased plantemplateused value is passed on as both the subject suffix and
            // the login code shown in the report.
            ProcessNotificationRecords(_refcompletenotification, "Vodafone Phone Matrix Process Has Completed For " + plantemplateused.ToUpper().ToString(), plantemplateused.ToUpper().ToString(), "Matrix");
        }

        /// <summary>
        /// Normal email notifications
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="messagetext"></param>
        public static void NormalNotification(string subject, string messagetext)
        {
            // All progress and error messages in this helper go through here. A blank subject gets
            // the default summary subject. The body is sent as HTML with high priority to the To
            // address, with the CC address copied.
            using (Email m = new Email(ConfigurationManager.AppSettings["ExchangeServer"], "no-reply@vendor.example"))
            {
                m.IsBodyHtml = true;
                if (string.IsNullOrWhiteSpace(subject))
                {
                    m.Subject = "Vodafone Plantemplate Upload Summary (Confirming process completed)";
                }
                else
                {
                    m.Subject = subject;
                }
                m.Priority = MailPriority.High;
                m.Body = messagetext;
                m.CC.Add(VodafoneEmailCC);
                m.Send(VodafoneEmailTo);
            }
        }

        /// <summary>
        /// Notification record for if the list not empty
        /// </summary>
        /// <param name="_notificationlist"></param>
        /// <param name="emailsubjectline"></param>
        /// <param name="logincode"></param>
        public static void ProcessNotificationRecords(CompleteNotification _notificationlist, string emailsubjectline = "", string logincode = "", string caller = "")
        {
            // Appends one HTML table for each non-empty list in the notification, in a fixed order
            // from new templates to manufacturers; an empty list adds nothing.
            var server = ConfigurationManager.AppSettings["ExchangeServer"];
            var body = new StringBuilder();

            var _notifyObject = _notificationlist;
            // visitedOnce is recomputed in every section and only controls the opening and closing
            // tags of that section's table.
            bool visitedOnce = false;

            if (_notifyObject._refplantemplateNewTemplateaddList.Count() > 0)
            {
                var _refPlantemplatesx = _notifyObject._refplantemplateNewTemplateaddList;
                visitedOnce = _refPlantemplatesx.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='4'>Plantemplate add template list</td></tr>");
                    // New templates and commission changes share the same four columns: plan type,
                    // phone type, carrier and commission.
                    body.AppendLine("<tr><td>Plan Type</td><td>Phone Type</td><td>Carrier</td><td>Commission</td></tr>");
                }
                foreach (var items in _refPlantemplatesx)
                {
                    body.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>", items.PlanType, items.PhType, items.Carrier, items.Commission);
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }


            if (_notifyObject._refPlantemplateCommissionModified.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refPlantemplateCommissionModified;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='4'>Plantemplate Commission change list</td></tr>");
                    body.AppendLine("<tr><td>Plan Type</td><td>Phone Type</td><td>Carrier</td><td>Commission</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>", items.PlanType, items.PhType, items.Carrier, items.Commission);
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            if (_notifyObject._refnewplansadded.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refnewplansadded;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='6'>Plan List</td></tr>");
                    body.AppendLine("<tr><td>Plan Type</td><td>Plan</td><td>Term</td><td>Carrier</td><td>PlanCat</td><td>Network</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td></tr>", items.PlanType, items.Plan, items.Term.ToString(), items.Carrier, items.PlanCat, items.NetworkType);
                }

                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            if (_notifyObject._refnewplantermadded.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refnewplantermadded;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='1'>Plan Term</td></tr>");
                    body.AppendLine("<tr><td>Plan Term</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td></tr>", items.Term.ToString());
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            if (_notifyObject._refnewplantypesadded.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refnewplantypesadded;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='1'>Plan Type</td></tr>");
                    body.AppendLine("<tr><td>Plan Type</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td></tr>", items.PlanType);
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            if (_notifyObject._refnewplanvaluesadded.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refnewplanvaluesadded;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='1'>Plan Value</td></tr>");
                    body.AppendLine("<tr><td>Plan Value</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td></tr>", items.PlanValue);
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            if (_notifyObject._refnewcarrieradded.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refnewcarrieradded;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='1'>Carrier Values</td></tr>");
                    body.AppendLine("<tr><td>Carrier Name</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td></tr>", items.Name);
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            if (_notifyObject._refnewnetworkadded.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refnewnetworkadded;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='1'>Network Values</td></tr>");
                    body.AppendLine("<tr><td>Network Type</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td></tr>", items.Type);
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            if (_notifyObject._refnewcarriernetworkadded.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refnewcarriernetworkadded;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='2'>Carrier Network Values</td></tr>");
                    body.AppendLine("<tr><td>Carrier</td><td>Network Type</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>", items.Carrier, items.NetworkType);
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            if (_notifyObject._refnewphonelistadded.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refnewphonelistadded;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='4'>Phone Values</td></tr>");
                    body.AppendLine("<tr><td>Type</td><td>Manufacture</td><td>RRP</td><td>GST</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>", items.Type, items.Manufacturer, items.RRP.ToString(), items.Gst.ToString());
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            if (_notifyObject._refnewphonedetailslist.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refnewphonedetailslist;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='1'>Phone Details Values</td></tr>");
                    body.AppendLine("<tr><td>Phone Type</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td></tr>", items.PHType);
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            if (_notifyObject._refnewsuppliercodelist.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refnewsuppliercodelist;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='3'>Supplier Product values</td></tr>");
                    body.AppendLine("<tr><td>Supplier ID</td><td>Supplier Code</td><td>Phone Type</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>", items.SupplierId, items.SupProdCode, items.PhType);
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            if (_notifyObject._refmaufacturer.Count() > 0)
            {
                var _refPlantemplates = _notifyObject._refmaufacturer;
                visitedOnce = _refPlantemplates.Count > 0;
                if (visitedOnce)
                {
                    body.AppendLine("<table border='1'>");
                    body.AppendLine("<tr bgcolor='#6495ED'><td colspan='1'>Manufacture Values</td></tr>");
                    body.AppendLine("<tr><td>Name</td></tr>");
                }
                foreach (var items in _refPlantemplates)
                {
                    body.AppendFormat("<tr><td>{0}</td></tr>", items.MName);
                }
                if (visitedOnce) { body.AppendLine("</table></br>"); }
            }

            // Any table adds far more than 10 characters, so the body is either empty or long
            // enough to send. A body of exactly 10 characters would trigger neither email.
            if (body.Length > 10)
            {
                using (Email m = new Email(server, "no-reply@vendor.example"))
                {
                    m.IsBodyHtml = true;
                    if (string.IsNullOrWhiteSpace(emailsubjectline))
                    {
                        m.Subject = "Vodafone plantemplate upload summary";
                    }
                    else
                    {
                        m.Subject = emailsubjectline;
                    }

                    m.Priority = MailPriority.High;
                    m.Body = body.ToString();
                    m.CC.Add(VodafoneEmailCC);
                    m.Send(VodafoneEmailTo);

                }
            }

            // With nothing to report, a short completion note is sent instead. A non-blank caller
            // selects the phone matrix wording and a blank one the plan template wording;
            // logincode appears in both.
            if (body.Length < 10)
            {
                if (string.IsNullOrWhiteSpace(caller))
                    NormalNotification(string.Format("Vodafone Plantemplate  Ended Normally For -> {0}", logincode), string.Format("Process Completed For -> {0}", logincode));
                else
                    NormalNotification(string.Format("Vodafone Phone Matrix Process Ended Normally For -> {0}", logincode), string.Format("Process Completed For -> {0}", logincode));
            }
        }

        #endregion
    }//End Of Class
}//End Of Namespace
