/*
 * Imports and validates CSV uploads for a table whose columns are configured in ReportFields; only
 * AccTypeList is handled. Header cells are matched to ReportFields by friendly name and then to
 * entity properties, either by property name or by a ColumnAttribute Name, so each cell position
 * maps to one property. ValidateData checks a file without writing anything and throws for the
 * first failing category. ImportData upserts rows keyed by the primary key column, checks unique
 * columns within the file and against stored rows, updates matching stock records and commits. It
 * then adds the categories, suppliers, type profiles and product groups that the imported rows
 * refer to.
 */
#region using...

using ValsaVex.Db;
using ValsaVex.Tool.Helper;
using ValsaVex.Tool.Import;
using ValsaVex.Tool.GlobalEnumeration;
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Reflection;
using System.Data.Linq;
using System.Globalization;
using System.Data;
using ValsaVex.Reports.Data;


#endregion using...

namespace ValsaVex.Tool
{
    /// <summary>
    /// Every member is static and each call opens its own data contexts, so nothing carries over
    /// between imports except what was committed.
    /// </summary>
    public class ImportHelper
    {

        /// <summary>
        /// Any id other than AccTypeList returns without reading the file. The relationship data is
        /// built only after the generic import has committed, so the raw UPDATE on AccTYPElist
        /// there also reaches rows this import inserted.
        /// </summary>
        public static void ImportData(int tableID, string filePath)
        {
            if (tableID == (int)TableNames.AccTypeList)
            {
                var list = ImportData<ValsaVex.Inventory.Data.AccTypeList>(tableID, filePath, "Lastmodified");
                CreateDataForAccTypeListRelationshipTable(list);
            }
        }

        /// <summary>
        /// Adds the lookup data that the just-imported rows refer to, in two committed batches:
        /// first new Cat0 categories, suppliers and type profiles, then product-group Cat0
        /// assignments.
        /// </summary>
        private static void CreateDataForAccTypeListRelationshipTable(List<ValsaVex.Inventory.Data.AccTypeList> uploadList)
        {
            using (var a = DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                // Except compares the untrimmed file text with stored text by exact,
                // case-sensitive equality, and trimming happens only on insert. So ' Tools' and
                // 'Tools' count as different here. The query is deferred, so Count and the loop
                // each re-read the stored descriptions.
                var accCat0StringsToInsert = uploadList
                    .Where(x => !string.IsNullOrEmpty(x.Cat0))
                    .Select(x => x.Cat0)
                    .Distinct()
                    .Except(a.AccCat0.Select(x => x.Description).Distinct());
                if (accCat0StringsToInsert.Count() > 0)
                {
                    foreach (var item in accCat0StringsToInsert)
                    {
                        var newItem = new ValsaVex.Maintenance.Data.AccCat0();
                        newItem.DateCreated = DateTime.Now;
                        newItem.ModifiedDate = DateTime.Now;
                        newItem.Description = item.Trim();
                        a.AccCat0.InsertOnSubmit(newItem);
                    }
                }

                // Same pattern for suppliers keyed by name; each new supplier gets type Trade, an
                // empty MasterBilling and today's date for both timestamps.
                var supNamesToInsert = uploadList
                    .Where(x => !string.IsNullOrEmpty(x.SupName))
                    .Select(x => x.SupName)
                    .Distinct()
                    .Except(a.Suppliers.Select(x => x.Name).Distinct());
                if (supNamesToInsert.Count() > 0)
                {
                    foreach (var supName in supNamesToInsert)
                    {
                        if (supName == null) continue;
                        var newSup = new ValsaVex.CardFile.Data.Suppliers();
                        newSup.Name = supName.Trim();
                        newSup.SupplierType = "Trade";
                        newSup.MasterBilling = string.Empty;
                        newSup.ModifiedDate = DateTime.Today;
                        newSup.CreatedDate = DateTime.Today;
                        a.Suppliers.InsertOnSubmit(newSup);
                    }
                }

                // Each new account type gets one profile per branch, with stock limits 1 to 5 and
                // not discontinued; for example 2 new types and 3 branches queue 6 profiles. A
                // type already present in any profile is skipped entirely.
                var accTypes = uploadList
                    .Where(x => !string.IsNullOrEmpty(x.Type))
                    .Select(x => x.Type)
                    .Distinct()
                    .Except(a.AccTypeProfiles.Select(x => x.AccType).Distinct());
                if (accTypes.Count() > 0)
                {
                    foreach (var accType in accTypes)
                    {
                        foreach (var branch in a.BranchProfiles.ToList())
                        {
                            var newItem = new ValsaVex.Inventory.Data.AccTypeProfile();
                            newItem.BranchProfileID = branch.BranchProfileID.ToString();
                            newItem.AccType = accType.Trim();
                            newItem.MinStock = 1;
                            newItem.MaxStock = 5;
                            newItem.Discontinued = false;
                            a.AccTypeProfiles.InsertOnSubmit(newItem);
                        }
                    }
                }
                // Commits the three batches of inserts before the product-group pass, so an
                // exception after this point leaves them saved.
                a.SubmitChanges();

                #region---------->New Cat0-------
                // Builds one Cat0 per product group id from rows that have both values; when the
                // same id occurs again, the later row's Cat0 overwrites the earlier one.
                var items = uploadList.Where(x => !string.IsNullOrEmpty(x.ProdGroupId))
                    .Where(x => !string.IsNullOrEmpty(x.Cat0)).ToList();
                var dic = new Dictionary<string, string>();
                foreach (var item in items)
                {
                    if (dic.ContainsKey(item.ProdGroupId))
                    {
                        dic[item.ProdGroupId] = item.Cat0.Trim();
                    }
                    else
                    {
                        dic.Add(item.ProdGroupId.Trim(), item.Cat0.Trim());
                    }
                }
                // Product groups are matched ignoring case; a match gets its Cat0 replaced,
                // otherwise a new group is queued with GST 10 and both timestamps set to now.
                foreach (var item in dic)
                {
                    var info = a.RefProductGroups
                        .Where(x => x.ProdGroup.ToLower() == item.Key.ToLower()).FirstOrDefault();
                    if (info != null)
                    {
                        info.Cat0 = item.Value.Trim();
                    }
                    else
                    {
                        info = new ValsaVex.Inventory.Data.RefProductGroup();
                        info.ProdGroup = item.Key.Trim();
                        info.Cat0 = item.Value.Trim();
                        info.GST = 10;
                        info.CreatedDate = info.ModifiedDate = DateTime.Now;
                        a.RefProductGroups.InsertOnSubmit(info);
                    }
                }
                // ExecuteCommand runs at once with the values passed as parameters. So every
                // AccTYPElist row of that product group, not only the imported ones, takes the
                // group's Cat0 before the queued product-group changes are committed below.
                foreach (var item in dic)
                {
                    a.ExecuteCommand("UPDATE AccTYPElist SET Cat0={0} WHERE Prod_Group_ID={1}"
                        , item.Value.Trim(), item.Key.Trim());
                }
                a.SubmitChanges();
                #endregion
            }
        }

        /// <summary>
        /// For each data row, finds the stored record whose primary key text equals the cell, or
        /// creates one, and copies the converted cells onto it. Returns every touched entity, new
        /// or existing, in file order. Nothing reaches the database until the final SubmitChanges,
        /// so an exception thrown before it leaves all pending inserts and updates unsaved when the
        /// context is disposed.
        /// </summary>
        private static List<T> ImportData<T>(int tableID, string filePath, string lastModifyDatePropertNameOfT)
            where T : class
        {
            var list = new List<T>();
            using (var a = DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                var columns = new List<ValsaVex.Reports.Data.ReportFields>();
                // All stored rows of T are loaded once, and each data row is matched by a linear
                // scan of this list, so the cost grows with file rows times stored rows.
                var dbList = a.GetTable<T>().ToList();//<DB record>
                var reportFieldsList = GetReportFieldsListByTableId(tableID);
                // The configured primary key must exist before the file is opened; its FieldName
                // is also used below for the check against stored rows.
                var hasPrimaryKey = reportFieldsList.Where(x => x.IsPrimaryKey).FirstOrDefault();
                if (hasPrimaryKey == null)
                {
                    throw new ApplicationException("To Developer:Please select a primary key in table:[ReportFields] before importing...");
                }
                int primaryKeyIndex = 0;
                // RowIndex is 1-based, so row 1 is treated as the header and every later row as
                // data; columns[i] then describes the cell at position i of each data row.
                using (var c = new CsvReader(filePath))
                {
                    foreach (string[] values in c.RowEnumerator)
                    {
                        if (c.RowIndex == 1)//<header of the file>
                        {
                            //把user 能看到的column 和實際 db上的 column mapping
                            foreach (var item in values)
                            {
                                // First throws when a header cell has no ReportFields entry with
                                // exactly that friendly name, compared case-sensitively;
                                // ValidateData reports the same case as an ApplicationException
                                // instead.
                                var reportField = reportFieldsList.Where(x => x.FriendlyName == item).First();//<the column has a friendly name the user can see.
                                //<以discontinued column為例:reportField is discontinued class who has EntityPropertyName naming discontinued 和 FieldName is "AccDiscontinued" >
                                #region--try to find the property value match your dispaly column
                                //1.assume Where the Friendly name is exactly the same the property you defined in the class including due with the case.
                                //2.If can't find, try to find out the EntityPropertyName with column attribute of the property.
                                foreach (var p in typeof(T).GetProperties())
                                {
                                    // Every property is checked and no loop breaks, so if several
                                    // properties match, the last one in reflection order wins. A
                                    // name match stores FieldName itself, which works because
                                    // later lookups use BindingFlags.IgnoreCase.
                                    if (p.Name.Equals(reportField.FieldName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        reportField.EntityPropertyName = reportField.FieldName;//<for the user can see "AccDiscontinued", the reportfield' FieldName is "AccDiscontinued" which can match by the entity property name.
                                    }
                                    else
                                    {
                                        foreach (var attribute in p.GetCustomAttributes(typeof(ColumnAttribute), true))
                                        {
                                            object val = attribute.GetType().GetProperty("Name").GetValue(attribute, null);
                                            if (val != null && val.ToString().Equals(reportField.FieldName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                reportField.EntityPropertyName = p.Name;//<you need actual property like Barcode1 in Stocks.cs or you can't do SetValue...>
                                            }
                                        }
                                    }
                                }
                                #endregion
                                // EntityPropertyName is set on the ReportFields object itself; it
                                // stays null only when no property matched, and that stops the
                                // import at the header.
                                if (reportField.EntityPropertyName == null)
                                {
                                    throw new ApplicationException(string.Format(@"Column {0} can't mapping any column in database. Are you missing column attribute or property of {1}", item, typeof(T)));
                                }
                                columns.Add(reportField);
                            }
                            // Position of the primary key in the header. First throws if the file
                            // has no primary key column, and with several primary key columns only
                            // the first one is used for matching.
                            primaryKeyIndex = columns.IndexOf(columns.Where(x => x.IsPrimaryKey).First());
                        }
                        else
                        {
                            //<handle data rows>
                            var dbItem = dbList.Where(x => x.GetType().GetProperty(columns[primaryKeyIndex].EntityPropertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).GetValue(x, null).ToString() == values[primaryKeyIndex].Trim()).FirstOrDefault();
                            // dbItem was found by comparing the stored key's ToString with the
                            // trimmed cell using ordinal, case-sensitive equality, so a stored
                            // 'ab1' does not match a cell 'AB1', and that row is created as new.
                            bool isNewItem = false;
                            if (dbItem == null)
                            {
                                //<分支1---如果这个记录在数据库不存在,创建一条新的记录>
                                isNewItem = true;
                                // The new entity is queued for insert at once and filled in below;
                                // Activator requires T to have a public parameterless constructor.
                                dbItem = Activator.CreateInstance<T>();
                                a.GetTable<T>().InsertOnSubmit(dbItem);
                            }
                            // The last-modified property is set to today's date at midnight, got
                            // by formatting the date as a short string and parsing it back in the
                            // current culture.
                            if (!string.IsNullOrEmpty(lastModifyDatePropertNameOfT))
                            {
                                dbItem.GetType().GetProperty(lastModifyDatePropertNameOfT, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).SetValue(dbItem, Convert.ToDateTime(DateTime.Now.ToShortDateString()), null);
                            }
                            // Assumes each row has as many cells as the header, which ValidateData
                            // checks; a longer row makes columns[i] throw. Cells are trimmed in
                            // place before conversion.
                            for (int i = 0; i < values.Length; i++)
                            {
                                values[i] = values[i].Trim();
                                // The primary key is written only for new items; an existing row
                                // keeps its stored key, which already equals the cell text.
                                if (!columns[i].IsPrimaryKey || isNewItem)
                                {
                                    object convetedData;
                                    switch (columns[i].FieldType)
                                    {
                                        // bool.Parse accepts only true or false in any case; '1',
                                        // 'Y' or an empty cell throws FormatException.
                                        case "bit":
                                            convetedData = bool.Parse(values[i]);
                                            break;
                                        case "date":
                                        case "datetime":
                                            // A blank date becomes today; a filled one is parsed
                                            // in the current culture and keeps only its date part,
                                            // so a time such as 14:30 is dropped.
                                            if (string.IsNullOrWhiteSpace(values[i]))
                                                convetedData = Convert.ToDateTime(DateTime.Now.ToShortDateString());
                                            else
                                                convetedData = Convert.ToDateTime(DateTime.Parse(values[i]).ToShortDateString());
                                            break;
                                        case "decimal":
                                        case "integer":
                                            // No format provider is passed, so the current culture
                                            // decides the separators; with '.' and ',' a cell of
                                            // '$1,234.50' gives 1234.50. Integer columns go
                                            // through the same decimal parse.
                                            convetedData = decimal.Parse(values[i], NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
                                            break;
                                        case "string":
                                        case "varchar":
                                        default:
                                            convetedData = values[i];
                                            break;
                                    }
                                    // The property is looked up ignoring case, matching how
                                    // EntityPropertyName may have been stored from FieldName.
                                    dbItem.GetType().GetProperty(columns[i].EntityPropertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).SetValue(dbItem, convetedData, null);
                                }
                            }
                            list.Add(dbItem);
                        }
                    }
                }
                // Everything from here to the final SubmitChanges runs only when the header
                // contains at least one unique column, including the stock update.
                List<ReportFields> uniqueColumns = columns.Where(x => x.IsUnique).ToList();
                if (uniqueColumns.Any())
                {
                    List<string> errorMessage = new List<string>();
                    foreach (var item in uniqueColumns)
                    {
                        // SelectByName reads the column by its FieldName; values A, B, A give 3
                        // non-empty against 2 distinct, so the column's friendly name is reported.
                        List<string> containsDash = list.AsQueryable().SelectByName<T, string>(item.FieldName).Where(x => !string.IsNullOrEmpty(x)).ToList();
                        if (containsDash.Count() > containsDash.Distinct().Count())
                        {
                            errorMessage.Add(item.FriendlyName);
                        }
                    }
                    if (errorMessage.Count > 0)
                    {
                        throw new ApplicationException(string.Format(@"Some of the values for Columns '{0}' are not unique with in the file that you have uploaded. Please rectify the data and upload again.", string.Join(",", errorMessage)));
                    }
                    // Collects, per unique column's friendly name, the file values that already
                    // belong to a different stored row.
                    var primaryMismatchVals = new Dictionary<string, List<string>>();
                    var dbAccTypeList = a.AccTypeLists.ToList();

                    // This block handles AccTypeList rows only; for any other T the as-cast yields
                    // null.
                    var csvInfo = list.AsQueryable().ToList() as List<ValsaVex.Inventory.Data.AccTypeList>;
                    // Sale prices are copied to stock only when the file has a column whose
                    // FieldName is accsaleprice in any case.
                    bool updateSalePriceInStock = columns.Any(x => x.FieldName.ToLower() == "accsaleprice");

                    // Loads stocks whose barcode appears in the file; each takes the type, and
                    // optionally the RRP, of the first file row with that barcode. These are
                    // pending changes, so a uniqueness failure below throws before SubmitChanges
                    // and none of them is saved.
                    a.Stocks.Where(x => csvInfo.Select(y => y.AccBarcode).ToList().Contains(x.AccBarcode)).ToList().ForEach(stock =>
                    {
                        var toBeUpdate = csvInfo.FirstOrDefault(x => x.AccBarcode == stock.AccBarcode);
                        if (toBeUpdate != null)
                        {
                            stock.AccType = toBeUpdate.Type;
                            if (updateSalePriceInStock)
                            {
                                stock.PriceRrp = toBeUpdate.AccSalePrice;
                            }
                        }
                    });

                    // Each file row is joined to stored rows on equal values of this unique
                    // column. Pairs with the same primary key (ignoring case) are a row meeting
                    // itself and are discarded. Any pair left means the value already belongs to a
                    // different stored row. The join compares strings with case, Join skips
                    // null keys and empty values are filtered out, so empty values never clash.
                    foreach (var col in uniqueColumns)//For each configed column check if the entity has same values in db.
                    {
                        var same = csvInfo.Join(dbAccTypeList, csvItem => csvItem.GetType().GetProperties().Where(x => x.Name.ToLower() == col.FieldName.ToLower()).FirstOrDefault().GetValue(csvItem, null) as string, dbItem => dbItem.GetType().GetProperties().Where(x => x.Name.ToLower() == col.FieldName.ToLower()).FirstOrDefault().GetValue(dbItem, null) as string, (csvItem, dbItem) => new AccTypeListInfo()
                        {
                            csvPrimary = csvItem.GetType().GetProperties().Where(x => x.Name.ToLower() == hasPrimaryKey.FieldName.ToLower()).FirstOrDefault().GetValue(csvItem, null) as string
                            ,
                            csvColToCheck = csvItem.GetType().GetProperties().Where(x => x.Name.ToLower() == col.FieldName.ToLower()).FirstOrDefault().GetValue(csvItem, null) as string
                            ,
                            dbPrimary = dbItem.GetType().GetProperties().Where(x => x.Name.ToLower() == hasPrimaryKey.FieldName.ToLower()).FirstOrDefault().GetValue(dbItem, null) as string
                            ,
                            dbColToCheck = dbItem.GetType().GetProperties().Where(x => x.Name.ToLower() == col.FieldName.ToLower()).FirstOrDefault().GetValue(dbItem, null) as string
                        }).Where(x => x.csvPrimary.ToLower() != x.dbPrimary.ToLower() /*如果同个primay key一样 则原概率更新了 现在只管cross primary的*/ && !string.IsNullOrEmpty(x.csvColToCheck)).ToList();
                        if (same.Count > 0)
                        {
                            // Records the clashing file values, not the stored ones, so the caller
                            // can show which cells to change.
                            primaryMismatchVals.Add(col.FriendlyName, same.Select(x => x.csvColToCheck).ToList());
                        }
                    }
                    // The dictionary travels in the exception's Data under primarymismatch so the
                    // caller can list the clashing values per column.
                    if (primaryMismatchVals.Count > 0)
                    {
                        throw new ApplicationException(string.Format(@"Some of the values for Columns '{0}' already exist in database against primary field '{1}' & so they won't be unique with this import. Please rectify the data and upload again.", string.Join(",", primaryMismatchVals.Select(x => x.Key).ToList()), hasPrimaryKey.FriendlyName))
                        {
                            Data = { { "primarymismatch", primaryMismatchVals } }
                        };
                    }
                    if (errorMessage.Count > 0)
                    {
                        throw new ApplicationException(string.Format(@"Some of the values for Columns '{0}' already exist in database & so they won't be unique with this import. Please rectify the data and upload again.", string.Join(",", errorMessage))); 
                    }
                }

                // Commits the upserts of T and the stock changes together.
                a.SubmitChanges();
            }
            return list;
        }

        /// <summary>
        /// Loads the column configuration for one table. The list is materialised before the
        /// context is disposed, and each call gets new objects from a new context, so the callers'
        /// changes to EntityPropertyName and DbColumnLength stay within one call.
        /// </summary>
        private static List<ReportFields> GetReportFieldsListByTableId(int tableId)
        {
            using (var a = DbFactory.Instance.CreateDataContext<CpContext>())
            {
                return a.ReportFields.Where(x => x.TableID == tableId).ToList();
            }
        }

        /// <summary>
        /// Like ImportData, only AccTypeList is handled and other ids return at once. It throws an
        /// ApplicationException for the first failing category and returns normally when the file
        /// passes.
        /// </summary>
        public static void ValidateData(int tableID, string filePath)
        {
            if (tableID == (int)TableNames.AccTypeList)
            {
                ValidateData<ValsaVex.Inventory.Data.AccTypeList>(tableID, filePath);
            }
        }

        /// <summary>
        /// Reads the whole file and collects problems keyed by the reader's RowIndex. It then
        /// throws for the first non-empty category in a fixed order: cell count, empty primary
        /// keys, duplicates together with missing mandatory values, data types, then lengths. A
        /// file with only a valid header passes.
        /// </summary>
        private static void ValidateData<T>(int tableID, string filePath) where T : class
        {
            var uploadColumns = new List<ValsaVex.Reports.Data.ReportFields>();
            List<long> missingRows = new List<long>();
            List<long> primaryKeyMissingRows = new List<long>();
            Dictionary<string, List<string>> duplicatedPrimaryKeyColumnElements = new Dictionary<string, List<string>>();
            Dictionary<string, List<string>> duplicatedUniqueKeyColumnElements = new Dictionary<string, List<string>>();
            List<KeyValuePair<string, string>> missingMandatoryData = new List<KeyValuePair<string, string>>();
            Dictionary<long, List<string>> overLength = new Dictionary<long, List<string>>();
            Dictionary<long, List<string>> dataTypeMissMatch = new Dictionary<long, List<string>>();



            var reportFieldsList = GetReportFieldsListByTableId(tableID);
            using (DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                using (var c = new CsvReader(filePath))
                {
                    foreach (string[] values in c.RowEnumerator)
                    {
                        if (c.RowIndex == 1)//<header of the file>
                        {
                            //把user 能看到的column 和實際 db上的 column mapping
                            foreach (var item in values)
                            {
                                // Unlike ImportData, an unknown header cell is reported with an
                                // ApplicationException rather than failing inside First.
                                var reportField = reportFieldsList.Where(x => x.FriendlyName == item).FirstOrDefault();//<the column has a friendly name the user can see.
                                //<以discontinued column為例:reportField is discontinued class who has EntityPropertyName naming discontinued 和 FieldName is "AccDiscontinued" >
                                if (reportField == null)//<can't find input field in data source....>
                                {
                                    throw new ApplicationException(string.Format(@"Column {0} can't mapping any column in database.", item));
                                }
                                #region--try to find the property value match your dispaly column
                                //1.assume Where the Friendly name is exactly the same the property you defined in the class including due with the case.
                                //2.If can't find,try awful inner property solution.(ABC&abc can't be compromised in the same table in db.In addition,Only getting data just need the one in the attribute, So,Duplicated case can't happen here.)
                                foreach (var p in typeof(T).GetProperties())
                                {
                                    // A property whose name matches FieldName stops the search
                                    // over properties; its ColumnAttribute is read only for a
                                    // length limit.
                                    if (p.Name.Equals(reportField.FieldName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        reportField.EntityPropertyName = reportField.FieldName;//<for the user can see "AccDiscontinued", the reportfield' FieldName is "AccDiscontinued" which can match by the entity property name.
                                        foreach (var attribute in p.GetCustomAttributes(typeof(ColumnAttribute), true))//handle column attribute with DB Type like nVarChar(20)
                                        {
                                            if (attribute.GetType().GetProperty("DbType").GetValue(attribute, null) != null)
                                            {
                                                var columnAttribute = (ColumnAttribute)attribute;
                                                if (columnAttribute.DbType != null)
                                                {
                                                    string dbType = columnAttribute.DbType;
                                                    // The DbType prefixes are compared case-sensitively.
                                                    // 'NVarChar(20) NOT NULL' yields the text between
                                                    // the first brackets, '20', so the limit is 20;
                                                    // 'NVarChar(MAX)' fails TryParse and leaves no
                                                    // limit.
                                                    if (dbType.StartsWith("NChar") || dbType.StartsWith("NVarChar") || dbType.StartsWith("VarChar"))
                                                    {
                                                        int startIndex = dbType.IndexOf("(");
                                                        int endIndex = dbType.IndexOf(")");
                                                        string charLength = dbType.Substring(startIndex + 1, endIndex - startIndex - 1);
                                                        int length = 0;
                                                        if (int.TryParse(charLength, out length))
                                                        {
                                                            //设置下db字段最大长度 以方便后面check
                                                            reportField.DbColumnLength = length;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        // Otherwise a ColumnAttribute whose Name equals FieldName
                                        // maps to this property. The breaks here leave only the
                                        // attribute loop, so later properties are still examined
                                        // and a later match overwrites EntityPropertyName.
                                        foreach (var attribute in p.GetCustomAttributes(typeof(ColumnAttribute), true))
                                        {
                                            object val = attribute.GetType().GetProperty("Name").GetValue(attribute, null);
                                            if (val != null && val.ToString().Equals(reportField.FieldName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                reportField.EntityPropertyName = p.Name;//<you need actual property like Barcode1 in Stocks.cs or you can't do SetValue...>
                                                if (attribute.GetType().GetProperty("DbType").GetValue(attribute, null) == null) break;
                                                var columnAttribute = (ColumnAttribute)attribute;
                                                if (columnAttribute.DbType == null) break;
                                                string dbType = columnAttribute.DbType;
                                                if (!dbType.StartsWith("NChar") && !dbType.StartsWith("NVarChar") && !dbType.StartsWith("VarChar")) break;
                                                int startIndex = dbType.IndexOf("(");
                                                int endIndex = dbType.IndexOf(")");
                                                string charLength = dbType.Substring(startIndex + 1, endIndex - startIndex - 1);
                                                int length = 0;
                                                if (!int.TryParse(charLength, out length)) break;
                                                //设置下db字段最大长度 以方便后面check
                                                reportField.DbColumnLength = length;
                                                break;
                                            }
                                        }
                                    }
                                }
                                #endregion
                                if (reportField.EntityPropertyName == null)
                                {
                                    throw new ApplicationException(string.Format(@"Column {0} can't mapping any column in database. </br>For user:please check the template file and make sure [{0}] is required.</br>For developer:Are you missing column attribute or property of {1}?", item, typeof(T)));
                                }
                                uploadColumns.Add(reportField);
                            }
                            #region ---->check if all non-primary keys & non-unique keys are there<In Fact,The missing ones will be normal ones......>--
                            // uploadColumns holds the same objects taken from reportFieldsList, so
                            // Except removes every mandatory field present in the header and
                            // leaves those the file lacks. This runs once, on the header row.
                            var missingMandatoryKeys = reportFieldsList.Where(x => x.IsMandatory).Except(uploadColumns).ToList();
                            if (missingMandatoryKeys.Count > 0)
                            {
                                throw new ApplicationException(string.Format(@"mandatory columns:{0} can't be found in your upload file.", string.Join(",", missingMandatoryKeys.Select(x => x.FriendlyName))));
                            }
                            #endregion
                        }
                        else
                        {
                            //<handle data rows>
                            if (values.Length != uploadColumns.Count)
                            {
                                // A row whose cell count differs from the header is only recorded,
                                // and none of its other checks run.
                                missingRows.Add(c.RowIndex);
                            }
                            else
                            {
                                foreach (var item in uploadColumns.Where(x => x.IsPrimaryKey))
                                {
                                    int values_index = uploadColumns.IndexOf(item);
                                    // An empty key cell marks the row; non-empty keys are gathered
                                    // per column for the duplicate check after the loop.
                                    if (string.IsNullOrEmpty(values[values_index]))
                                    {
                                        primaryKeyMissingRows.Add(c.RowIndex);
                                    }
                                    else
                                    {
                                        if (!duplicatedPrimaryKeyColumnElements.ContainsKey(item.FriendlyName))
                                        {
                                            duplicatedPrimaryKeyColumnElements.Add(item.FriendlyName, new List<string>());
                                        }
                                        duplicatedPrimaryKeyColumnElements[item.FriendlyName].Add(values[values_index]);
                                    }
                                }
                                // Unique values are gathered even when empty; empties are dropped
                                // only when duplicates are counted.
                                foreach (var item in uploadColumns.Where(x => x.IsUnique))
                                {
                                    int values_index = uploadColumns.IndexOf(item);
                                    if (!duplicatedUniqueKeyColumnElements.ContainsKey(item.FriendlyName))
                                    {
                                        duplicatedUniqueKeyColumnElements.Add(item.FriendlyName, new List<string>());
                                    }
                                    duplicatedUniqueKeyColumnElements[item.FriendlyName].Add(values[values_index]);
                                }
                                // Primary key columns are left out because an empty key is already
                                // reported separately.
                                foreach (var item in uploadColumns.Where(x => x.IsMandatory == true && x.IsPrimaryKey != true))
                                {
                                    int values_index = uploadColumns.IndexOf(item);
                                    if (string.IsNullOrEmpty(values[values_index]))
                                    {
                                        missingMandatoryData.Add(new KeyValuePair<string, string>(item.FriendlyName, c.RowIndex.ToString()));
                                    }
                                }
                                // Cells are measured as the reader returned them against
                                // DbColumnLength. That limit is null when the header mapping found
                                // no sized string type, so those columns are never length-checked.
                                for (int i = 0; i < values.Length; i++)
                                {
                                    //<验证每列的长度是非超过限度....>
                                    if (uploadColumns[i].DbColumnLength != null && values[i].Length > uploadColumns[i].DbColumnLength)
                                    {
                                        if (!overLength.ContainsKey(c.RowIndex))
                                        {
                                            overLength.Add(c.RowIndex, new List<string>());
                                        }
                                        overLength[c.RowIndex].Add(uploadColumns[i].FriendlyName);
                                    }
                                    //<验证数据类型是否OK...>
                                    var bitCheckResult = false;
                                    var dateCheckResult = DateTime.Now;
                                    var decimalCheckResult = 0m;
                                    switch (uploadColumns[i].FieldType)
                                    {
                                        case "string":
                                        case "varchar":
                                            break;
                                        case "bit":
                                            if (!bool.TryParse(values[i], out bitCheckResult))
                                            {
                                                if (!dataTypeMissMatch.ContainsKey(c.RowIndex))
                                                {
                                                    dataTypeMissMatch.Add(c.RowIndex, new List<string>());
                                                }
                                                dataTypeMissMatch[c.RowIndex].Add(uploadColumns[i].FriendlyName);
                                            }
                                            break;
                                        case "date":
                                        case "datetime":
                                            // A blank date passes because the import turns it into
                                            // today; other unparseable text is flagged.
                                            if (!DateTime.TryParse(values[i], out dateCheckResult))
                                            {
                                                if (!string.IsNullOrWhiteSpace(values[i]))
                                                {
                                                    if (!dataTypeMissMatch.ContainsKey(c.RowIndex))
                                                    {
                                                        dataTypeMissMatch.Add(c.RowIndex, new List<string>());
                                                    }
                                                    dataTypeMissMatch[c.RowIndex].Add(uploadColumns[i].FriendlyName);
                                                }
                                            }
                                            break;
                                        case "decimal":
                                        case "integer":
                                            // Parsed with en-AU, so '.' is the decimal point and
                                            // ',' the thousands separator; '$1,234.50' and '-12'
                                            // pass, while '12abc' or an empty cell is flagged.
                                            if (!decimal.TryParse(values[i], NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol, (IFormatProvider)CultureInfo.CreateSpecificCulture("en-AU"), out decimalCheckResult))
                                            {
                                                if (!dataTypeMissMatch.ContainsKey(c.RowIndex))
                                                {
                                                    dataTypeMissMatch.Add(c.RowIndex, new List<string>());
                                                }
                                                dataTypeMissMatch[c.RowIndex].Add(uploadColumns[i].FriendlyName);
                                            }
                                            break;
                                        // Other field types are not type-checked.
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    #region ---->Try to Pack Warnings and Exceptions...
                    // Cell-count errors are reported first, and the rows they name were skipped by
                    // every other check.
                    if (missingRows.Count > 0)
                    {
                        throw new ApplicationException(string.Format(@"Row:{0} missed some data", string.Join(",", missingRows)));
                    }
                    if (primaryKeyMissingRows.Count > 0)
                    {
                        throw new ApplicationException(string.Format(@"Row:{0} primary key can't be empty.", string.Join(",", primaryKeyMissingRows)));
                    }
                    var dataDuplicateErrors = new Dictionary<string, object>();
                    var dataMandatoryErrors = new List<KeyValuePair<string, string>>();
                    string dataErrorMessage = string.Empty;
                    // Primary key duplicates are exact-text matches, so A1, A1, B2 reports A1,
                    // while A1 and a1 are distinct.
                    foreach (var col in duplicatedPrimaryKeyColumnElements)
                    {
                        var containsDups = col.Value.GroupBy(x => x)
                                                    .Where(g => g.Count() > 1)
                                                    .Select(g => g.Key);
                        if (containsDups.Count() > 0)
                        {
                            dataErrorMessage += string.Format(@"Duplicate [{0}] found.", col.Key);
                            dataDuplicateErrors.Add(col.Key, containsDups.ToList());
                        }
                    }
                    // Same for unique columns after removing empty cells, so several blank values
                    // never count as duplicates.
                    foreach (var col in duplicatedUniqueKeyColumnElements)
                    {
                        var containsDups = col.Value.Where(x => !string.IsNullOrEmpty(x)).GroupBy(x => x)
                                                    .Where(g => g.Count() > 1)
                                                    .Select(g => g.Key);
                        if (containsDups.Any())
                        {
                            dataErrorMessage += string.Format(@"Duplicate [{0}] found.", col.Key);
                            dataDuplicateErrors.Add(col.Key, containsDups.ToList());
                        }
                    }
                    if (missingMandatoryData != null && missingMandatoryData.Count > 0)
                    {
                        // Row numbers are joined per field: (Name,3), (Name,7) and (Type,5) become
                        // (Name,'3,7') and (Type,'5').
                        dataMandatoryErrors = missingMandatoryData.GroupBy(x => x.Key, x => x.Value)
                                                .Select(y => new KeyValuePair<string, string>(
                                                        y.Key,
                                                        string.Join(",", y.Select(x => x))
                                                    )).ToList();
                        dataErrorMessage += string.Format(@"Mandatory fields [{0}] missing values for certain rows.", string.Join(",", dataMandatoryErrors.Select(x => x.Key).ToArray()));
                    }
                    // Duplicates and missing mandatory values are raised together in one
                    // exception. Its message concatenates each finding, and the detail lists go in
                    // Data under duplicate and mandatory.
                    if (dataErrorMessage.Length > 0)
                    {
                        ApplicationException data_exception = new ApplicationException(dataErrorMessage);
                        if (dataDuplicateErrors != null && dataDuplicateErrors.Count > 0)
                        {
                            data_exception.Data.Add("duplicate", dataDuplicateErrors);
                        }
                        if (dataMandatoryErrors != null && dataMandatoryErrors.Count > 0)
                        {
                            data_exception.Data.Add("mandatory", dataMandatoryErrors);
                        }
                        throw data_exception;
                    }
                    // Type and length problems are reported only after every earlier check has
                    // passed; each line names one row and its failing columns, separated by HTML
                    // line breaks.
                    if (dataTypeMissMatch.Count > 0)
                    {
                        var columnMark = string.Empty;
                        foreach (var item in dataTypeMissMatch)
                        {
                            columnMark += string.Format(@"Row [{0}] column [{1}]'s data type is incorrect.</br>", item.Key, string.Join(",", item.Value));
                        }
                        throw new ApplicationException(columnMark);
                    }
                    if (overLength.Count > 0)
                    {
                        var columnMark = string.Empty;
                        foreach (var item in overLength)
                        {
                            columnMark += string.Format(@"Row [{0}] column [{1}]'s length exceed the db setting.</br>", item.Key, string.Join(",", item.Value));
                        }
                        throw new ApplicationException(columnMark);
                    }
                    #endregion
                }
            }

        }


    }
}
