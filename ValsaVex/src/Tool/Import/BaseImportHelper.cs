/*
 * Base for CSV imports driven by a column mapping list: the header row is read first, each mapping
 * whose FriendlyName appears in it gets that column's position, and the subclass's Validate then
 * decides whether its Import runs. The protected Check methods are building blocks for that
 * Validate; each scans the rows and, on any failure, throws one ApplicationException listing every
 * bad row, prefixed with the file name and joined by separatorString. Row numbers in those
 * messages count the header as row 1, so list index i is reported as i + 1. Each read helper opens
 * its own CsvReader on the file and disposes it before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using ValsaVex.Reports.Data;

namespace ValsaVex.Tool.Import
{
    public abstract class BaseImportHelper : IImportHelper
    {
        /// <summary>
        /// Goes between the file name and each message in every exception text; it is an HTML tag,
        /// which is why the duplicate-key check HtmlEncodes the values it echoes.
        /// </summary>
        private readonly string separatorString;

        /// <summary>
        /// Read by every check's error message through Path.GetFileName; nothing in this class
        /// assigns it.
        /// </summary>
        protected string filePath;

        public BaseImportHelper()
        {
            this.separatorString = "</br>";
        }

        /// <summary>
        /// Event-handler entry point: the header is read and indexed here, so subclasses receive
        /// mappings with ColumnIndex already set.
        /// </summary>
        public void Import(object sender, ImportEventArgs e)
        {
            var fileHeader = GetImportFileHeader(e.FilePath);
            // Only mappings found in the header survive, in header order; a mapping absent from
            // the file is dropped rather than reported, so required-field checks must compare
            // names separately.
            var columnMappingListWithIndex = AssignColumnIndexForColumnMappingList(fileHeader, e.ColumnMappingList);
            // Import runs only on a true result; a subclass that reports problems by throwing
            // stops here with the exception reaching the caller.
            if (Validate(e.LoginCode, e.FilePath, columnMappingListWithIndex))
            {
                Import(e.LoginCode, e.FilePath, columnMappingListWithIndex, e.excutedUserID, e.EndDate);
            }
        }


        /// <summary>
        /// The protected Validate's boolean is discarded, so this returns true whenever no
        /// exception is thrown; failures reach the caller only as exceptions.
        /// </summary>
        public bool Validate(object sender, ImportEventArgs e)
        {
            var fileHeader = GetImportFileHeader(e.FilePath);
            var columnMappingListWithIndex = AssignColumnIndexForColumnMappingList(fileHeader, e.ColumnMappingList);
            Validate(e.LoginCode, e.FilePath, columnMappingListWithIndex);

            return true;
        }

        /// <summary>
        /// Receives the mappings already indexed against the header; returning false skips Import
        /// without an error.
        /// </summary>
        protected abstract bool Validate(string loginCode, string filePath, List<ColumnMapping> columnMapping);

        protected abstract void Import(string loginCode, string filePath, List<ColumnMapping> columnMapping, string excutedUserID, DateTime endDate);

        /// <summary>
        /// Passes as soon as one mapping is flagged; more than one flagged key is not rejected
        /// here.
        /// </summary>
        protected void CheckColumnMappingListHasPrimaryKey(List<ColumnMapping> columnMappingList)
        {
            if (columnMappingList.Where(x => x.IsPrimaryKey).Count() == 0)
                throw new System.ApplicationException(string.Format("{0}{1}Please set one column as primary key in mapping configration file", Path.GetFileName(filePath), separatorString));
        }

        /// <summary>
        /// Except compares exact strings and removes duplicates, so e.g. required {CODE, TAG}
        /// against header {CODE} yields the single message "Required Field:[TAG] Missing.".
        /// </summary>
        protected void CheckHeaderHasAllRequiredField(IEnumerable<string> requiredFieldList, IEnumerable<string> existedFieldList)
        {
            var missingFieldList = requiredFieldList.Except(existedFieldList);
            if (missingFieldList.Count() > 0)
            {
                var missingFieldMessageList = missingFieldList.Select(x => string.Format("Required Field:[{0}] Missing.", x)).ToList();
                throw new System.ApplicationException(string.Format("{0}{2}{1}", Path.GetFileName(filePath), string.Join(separatorString, missingFieldMessageList), separatorString));
            }

        }

        /// <summary>
        /// The first line (the header) sets the expected width; for example, if it has 5 cells and
        /// list index 3 has 4, "Row 4 some data missing." is reported. An empty sequence throws
        /// from ElementAt(0) before any check.
        /// </summary>
        protected void CheckAllLinesHasSameColumnCount(IEnumerable<IEnumerable<string>> allLinesFromImportFile)
        {
            var invalidLineNoList = new List<int>(50);
            var colunmCount = allLinesFromImportFile.ElementAt(0).Count();
            // Starts at 1 so the header is not compared with itself.
            for (var i = 1; i < allLinesFromImportFile.Count(); i++)
            {
                if (allLinesFromImportFile.ElementAt(i).Count() != colunmCount)
                {
                    invalidLineNoList.Add(i + 1);

                }
            }

            if (invalidLineNoList.Count > 0)
                throw new System.ApplicationException(string.Format("{0}{2}{1}", Path.GetFileName(filePath), string.Join(separatorString, invalidLineNoList.Select(x => string.Format("Row {0} some data missing.", x))), separatorString));

        }

        /// <summary>
        /// Skips index 0 as the header; primaryKeyIndex must exist in every row, so running the
        /// column-count check first keeps ElementAt from throwing ArgumentOutOfRangeException on
        /// short rows.
        /// </summary>
        protected void CheckAllLinesPrimaryKeyEmptyValue(IEnumerable<IEnumerable<string>> allLinesFromImportFile, int primaryKeyIndex)
        {

            var invalidLineNoList = new List<int>(50);
            for (var i = 1; i < allLinesFromImportFile.Count(); i++)
            {
                // Whitespace-only values count as empty, the same as "".
                if (string.IsNullOrWhiteSpace(allLinesFromImportFile.ElementAt(i).ElementAt(primaryKeyIndex)))
                {
                    invalidLineNoList.Add(i + 1);
                }
            }

            if (invalidLineNoList.Count > 0)
                throw new System.ApplicationException(string.Format("{0}{2}{1}", Path.GetFileName(filePath), string.Join(separatorString, invalidLineNoList.Select(x => string.Format("Row {0} primary key can't be empty.", x))), separatorString));

        }

        /// <summary>
        /// Groups all lines including the header, so a data value equal to the header's key text is
        /// also reported as a duplicate; the header's cell at primaryKeyIndex names the key in the
        /// message.
        /// </summary>
        protected void CheckAllLinesDuplicatePrimaryKeyValue(IEnumerable<IEnumerable<string>> allLinesFromImportFile, int primaryKeyIndex)
        {

            // Deferred LINQ query: Count() and the later Join each re-run the grouping.
            var duplicatedPrimaryKeyList = allLinesFromImportFile.GroupBy(x => x.ElementAt(primaryKeyIndex)).Where(x => x.Count() > 1).Select(x => x.Key);
            if (duplicatedPrimaryKeyList.Count() > 0)
                throw new System.ApplicationException(string.Format("{0}{3}duplicate primary key [{1}] found: \n{2}", Path.GetFileName(filePath), System.Net.WebUtility.HtmlEncode(allLinesFromImportFile.ElementAt(0).ElementAt(primaryKeyIndex)), string.Join(separatorString, duplicatedPrimaryKeyList.Select(x => System.Net.WebUtility.HtmlEncode(x))), separatorString));
        }

        /// <summary>
        /// Only string-typed mappings are measured; for example MEANING with DbColumnLength 20 and
        /// a 21-character value at list index 2 gives "Row [3] column [MEANING]'s length exceed the
        /// db setting.".
        /// </summary>
        protected void CheckAllLinesColumnValueLengthExceed(IEnumerable<IEnumerable<string>> allLinesFromImportFile, List<ColumnMapping> columnMappingList)
        {
            var invalidMessage = new List<string>();
            for (var i = 1; i < allLinesFromImportFile.Count(); i++)
            {
                foreach (var stringColumnTypeMapping in columnMappingList.Where(x => x.ColumnType.Equals(typeof(string))))
                {

                    if (allLinesFromImportFile.ElementAt(i).ElementAt(stringColumnTypeMapping.ColumnIndex).Length > stringColumnTypeMapping.DbColumnLength)
                        invalidMessage.Add(string.Format("Row [{0}] column [{1}]'s length exceed the db setting.", i + 1, stringColumnTypeMapping.FriendlyName));
                }
            }

            if (invalidMessage.Count > 0)
                throw new System.ApplicationException(string.Format("{0}{2}{1}", Path.GetFileName(filePath), string.Join(separatorString, invalidMessage), separatorString));
        }

        /// <summary>
        /// Every mapping is tested on every data row, so one bad cell adds one message and a row
        /// can contribute several.
        /// </summary>
        protected void CheckAllLinesColumnHasValidType(IEnumerable<IEnumerable<string>> allLinesFromImportFile, List<ColumnMapping> columnMappingList)
        {
            var invalidMesssage = new List<string>();
            for (var i = 1; i < allLinesFromImportFile.Count(); i++)
            {
                foreach (var columnMapping in columnMappingList)
                {
                    if (!IsValidateDataType(allLinesFromImportFile.ElementAt(i).ElementAt(columnMapping.ColumnIndex), columnMapping.ColumnType, columnMapping.FriendlyName))
                    {
                        invalidMesssage.Add(string.Format("Row [{0}] column [{1}]'s data is invalid.", i + 1, columnMapping.FriendlyName));
                    }
                }
            }

            if (invalidMesssage.Count > 0)
                throw new System.ApplicationException(string.Format("{0}{1}{2}", Path.GetFileName(filePath), separatorString, string.Join(separatorString, invalidMesssage)));

        }

        /// <summary>
        /// A value is valid when the type's TypeConverter parses it without throwing;
        /// ConvertFromString uses the current culture, so dates and decimals depend on it. Any
        /// exception, not just format errors, yields false. Virtual so subclasses can apply their
        /// own rules per column.
        /// </summary>
        protected virtual bool IsValidateDataType(string input, Type targetType, string columnFriendlyName)
        {
            try
            {
                TypeDescriptor.GetConverter(targetType).ConvertFromString(input);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Index 0 of the result is the header row, which the Check methods rely on when they start
        /// at 1.
        /// </summary>
        protected List<string[]> GetAllLinesFromImportFileWithHeader(string filePath)
        {

            var lineList = new List<string[]>();
            using (var reader = new CsvReader(filePath))
            {
                foreach (var row in reader.RowEnumerator)
                {
                    lineList.Add(row);
                }

            }

            return lineList;
        }

        protected List<string[]> GetAllLinesFromImportFileWithoutHeader(string filePath)
        {

            var lineList = new List<string[]>();
            using (var reader = new CsvReader(filePath))
            {
                foreach (var row in reader.RowEnumerator)
                {
                    // Drops the row read while reader.RowIndex equals 1; every other row is kept
                    // in file order.
                    if (reader.RowIndex != 1)
                        lineList.Add(row);
                }

            }

            return lineList;
        }

        /// <summary>
        /// Reads only the first row and stops; for an empty file the result is a one-element array
        /// holding null, which then matches no mapping.
        /// </summary>
        protected string[] GetImportFileHeader(string filePath)
        {
            var header = new string[1];
            using (var reader = new CsvReader(filePath))
            {
                foreach (var row in reader.RowEnumerator)
                {
                    // The cast throws InvalidCastException if a row is not a string array.
                    header = (string[])row;
                    break;
                }

            }

            return header;
        }

        /// <summary>
        /// Mutates the passed-in mapping objects by setting ColumnIndex. Names must match
        /// FriendlyName exactly, case included; for example header ["TAG","CODE"] gives TAG index 0
        /// and CODE index 1. A header name repeated twice adds the same object twice, both entries
        /// holding the later index.
        /// </summary>
        protected List<ColumnMapping> AssignColumnIndexForColumnMappingList(string[] importFileHeader, List<ColumnMapping> columnMappingList)
        {

            var result = new List<ColumnMapping>();

            for (var i = 0; i < importFileHeader.Length; i++)
            {
                var mapping = columnMappingList.Where(x => x.FriendlyName.Equals(importFileHeader.ElementAt(i))).FirstOrDefault();
                if (mapping != null)
                {
                    mapping.ColumnIndex = i;
                    result.Add(mapping);
                }
            }

            return result;
        }

    }
}
