/*
 * Supplies the column mapping lists that drive BaseImportHelper's header matching and checks, one
 * static factory per import kind. Every call builds new ColumnMapping objects, which matters
 * because AssignColumnIndexForColumnMappingList writes ColumnIndex into them, so separate imports
 * never share indexes. FriendlyName is the exact header text a CSV must use, FieldName the target
 * field, ColumnType the type IsValidateDataType converts to, and DbColumnLength the limit
 * CheckAllLinesColumnValueLengthExceed applies to string columns. The first four lists are
 * identical, twelve columns each with TAG and START DATE both flagged as primary key; the
 * plan-template import list differs in keys and adds two optional columns.
 */
using System;
using System.Collections.Generic;
using ValsaVex.Tool;

namespace ValsaVex.Tool.Import
{
    public class ColumnMappingPool
    {

        /// <summary>
        /// Twelve columns: string CODE, MEANING, DESCRIPTION, TAG and ATTRIBUTE2-5, Boolean
        /// ENABLED, DateTime START DATE and END DATE, decimal ATTRIBUTE1.
        /// </summary>
        public static List<ColumnMapping> GetColumnMappingListOfPlanTemplateCommission()
        {
            // The header must read "START DATE" with a space, while FieldName is STARTDATE; the
            // same holds for END DATE. CODE is the only column without IsMandatory and, though
            // typed string, sets no DbColumnLength, so the length check compares it against
            // whatever ReportFields leaves in that property.
            return new List<ColumnMapping>() 
                {
                new ColumnMapping(){FieldName="CODE",FriendlyName="CODE",ColumnType=typeof(string)},
                new ColumnMapping(){FieldName="MEANING",FriendlyName="MEANING",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="DESCRIPTION",FriendlyName="DESCRIPTION",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=250},
                new ColumnMapping(){FieldName="TAG",FriendlyName="TAG",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20, IsPrimaryKey =true},
                new ColumnMapping(){FieldName="ENABLED",FriendlyName="ENABLED",ColumnType=typeof(Boolean),IsMandatory=true},
                new ColumnMapping(){FieldName="STARTDATE",FriendlyName="START DATE",ColumnType=typeof(DateTime),IsMandatory=true,IsPrimaryKey =true},
                new ColumnMapping(){FieldName="ENDDATE",FriendlyName="END DATE",ColumnType=typeof(DateTime),IsMandatory=true},
                new ColumnMapping(){FieldName="ATTRIBUTE1",FriendlyName="ATTRIBUTE1",ColumnType=typeof(decimal),IsMandatory=true},
                new ColumnMapping(){FieldName="ATTRIBUTE2",FriendlyName="ATTRIBUTE2",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="ATTRIBUTE3",FriendlyName="ATTRIBUTE3",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="ATTRIBUTE4",FriendlyName="ATTRIBUTE4",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=50},
                new ColumnMapping(){FieldName="ATTRIBUTE5",FriendlyName="ATTRIBUTE5",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=100}
            };

        }
        /// <summary>
        /// Same twelve columns, types, lengths and two key flags as the commission list.
        /// </summary>
        public static List<ColumnMapping> GetColumnMappingListOfPlanTemplateBonus1()
        {

            // ENABLED values must parse through BooleanConverter and ATTRIBUTE1 through the
            // decimal converter, or CheckAllLinesColumnHasValidType reports the cell.
            return new List<ColumnMapping>() 
                {
                new ColumnMapping(){FieldName="CODE",FriendlyName="CODE",ColumnType=typeof(string)},
                new ColumnMapping(){FieldName="MEANING",FriendlyName="MEANING",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="DESCRIPTION",FriendlyName="DESCRIPTION",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=250},
                new ColumnMapping(){FieldName="TAG",FriendlyName="TAG",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20,IsPrimaryKey =true},
                new ColumnMapping(){FieldName="ENABLED",FriendlyName="ENABLED",ColumnType=typeof(Boolean),IsMandatory=true},
                new ColumnMapping(){FieldName="STARTDATE",FriendlyName="START DATE",ColumnType=typeof(DateTime),IsMandatory=true,IsPrimaryKey =true},
                new ColumnMapping(){FieldName="ENDDATE",FriendlyName="END DATE",ColumnType=typeof(DateTime),IsMandatory=true},
                new ColumnMapping(){FieldName="ATTRIBUTE1",FriendlyName="ATTRIBUTE1",ColumnType=typeof(decimal),IsMandatory=true},
                new ColumnMapping(){FieldName="ATTRIBUTE2",FriendlyName="ATTRIBUTE2",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="ATTRIBUTE3",FriendlyName="ATTRIBUTE3",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="ATTRIBUTE4",FriendlyName="ATTRIBUTE4",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=50},
                new ColumnMapping(){FieldName="ATTRIBUTE5",FriendlyName="ATTRIBUTE5",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=100}
            };
        }
        /// <summary>
        /// Same definition again, so a change to one of the first four lists has to be repeated in
        /// the others to keep them alike.
        /// </summary>
        public static List<ColumnMapping> GetColumnMappingListOfPlanTemplateBonus2()
        {
            // Length limits are 20 for MEANING, TAG, ATTRIBUTE2 and ATTRIBUTE3, 50 for ATTRIBUTE4,
            // 100 for ATTRIBUTE5 and 250 for DESCRIPTION.
            return new List<ColumnMapping>() 
                {
                new ColumnMapping(){FieldName="CODE",FriendlyName="CODE",ColumnType=typeof(string)},
                new ColumnMapping(){FieldName="MEANING",FriendlyName="MEANING",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="DESCRIPTION",FriendlyName="DESCRIPTION",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=250},
                new ColumnMapping(){FieldName="TAG",FriendlyName="TAG",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20,IsPrimaryKey =true},
                new ColumnMapping(){FieldName="ENABLED",FriendlyName="ENABLED",ColumnType=typeof(Boolean),IsMandatory=true},
                new ColumnMapping(){FieldName="STARTDATE",FriendlyName="START DATE",ColumnType=typeof(DateTime),IsMandatory=true,IsPrimaryKey =true},
                new ColumnMapping(){FieldName="ENDDATE",FriendlyName="END DATE",ColumnType=typeof(DateTime),IsMandatory=true},
                new ColumnMapping(){FieldName="ATTRIBUTE1",FriendlyName="ATTRIBUTE1",ColumnType=typeof(decimal),IsMandatory=true},
                new ColumnMapping(){FieldName="ATTRIBUTE2",FriendlyName="ATTRIBUTE2",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="ATTRIBUTE3",FriendlyName="ATTRIBUTE3",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="ATTRIBUTE4",FriendlyName="ATTRIBUTE4",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=50},
                new ColumnMapping(){FieldName="ATTRIBUTE5",FriendlyName="ATTRIBUTE5",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=100}
            };
        }
        /// <summary>
        /// Same twelve columns with TAG and START DATE both marked IsPrimaryKey, so
        /// CheckColumnMappingListHasPrimaryKey passes for it.
        /// </summary>
        public static List<ColumnMapping> GetColumnMappingListOfPlanTemplateRebate()
        {
            // Built fresh per call like the others; the returned objects are mutated during header
            // matching.
            return new List<ColumnMapping>() 
                {
                new ColumnMapping(){FieldName="CODE",FriendlyName="CODE",ColumnType=typeof(string)},
                new ColumnMapping(){FieldName="MEANING",FriendlyName="MEANING",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="DESCRIPTION",FriendlyName="DESCRIPTION",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=250},
                new ColumnMapping(){FieldName="TAG",FriendlyName="TAG",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20,IsPrimaryKey =true},
                new ColumnMapping(){FieldName="ENABLED",FriendlyName="ENABLED",ColumnType=typeof(Boolean),IsMandatory=true},
                new ColumnMapping(){FieldName="STARTDATE",FriendlyName="START DATE",ColumnType=typeof(DateTime),IsMandatory=true,IsPrimaryKey =true},
                new ColumnMapping(){FieldName="ENDDATE",FriendlyName="END DATE",ColumnType=typeof(DateTime),IsMandatory=true},
                new ColumnMapping(){FieldName="ATTRIBUTE1",FriendlyName="ATTRIBUTE1",ColumnType=typeof(decimal),IsMandatory=true},
                new ColumnMapping(){FieldName="ATTRIBUTE2",FriendlyName="ATTRIBUTE2",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="ATTRIBUTE3",FriendlyName="ATTRIBUTE3",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="ATTRIBUTE4",FriendlyName="ATTRIBUTE4",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=50},
                new ColumnMapping(){FieldName="ATTRIBUTE5",FriendlyName="ATTRIBUTE5",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=100} 
            };

        }

        /// <summary>
        /// Fourteen columns: here CODE is mandatory and the sole primary key, TAG and START DATE
        /// are not keys, and two string columns are added.
        /// </summary>
        public static List<ColumnMapping> GetColumnMappingListOfPlanTemplateImport()
        {

            // ATTRIBUTE8 and ATTRIBUTE9 are the only mappings with IsMandatory false besides none
            // other in this list; both allow up to 100 characters.
            return new List<ColumnMapping>() 
                {
                new ColumnMapping(){FieldName="CODE",FriendlyName="CODE",ColumnType=typeof(string),IsMandatory=true,IsPrimaryKey =true},
                new ColumnMapping(){FieldName="MEANING",FriendlyName="MEANING",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="DESCRIPTION",FriendlyName="DESCRIPTION",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=250},
                new ColumnMapping(){FieldName="TAG",FriendlyName="TAG",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="ENABLED",FriendlyName="ENABLED",ColumnType=typeof(Boolean),IsMandatory=true},
                new ColumnMapping(){FieldName="STARTDATE",FriendlyName="START DATE",ColumnType=typeof(DateTime),IsMandatory=true},
                new ColumnMapping(){FieldName="ENDDATE",FriendlyName="END DATE",ColumnType=typeof(DateTime),IsMandatory=true},
                new ColumnMapping(){FieldName="ATTRIBUTE1",FriendlyName="ATTRIBUTE1",ColumnType=typeof(decimal),IsMandatory=true},
                new ColumnMapping(){FieldName="ATTRIBUTE2",FriendlyName="ATTRIBUTE2",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="ATTRIBUTE3",FriendlyName="ATTRIBUTE3",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=20},
                new ColumnMapping(){FieldName="ATTRIBUTE4",FriendlyName="ATTRIBUTE4",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=50},
                new ColumnMapping(){FieldName="ATTRIBUTE5",FriendlyName="ATTRIBUTE5",ColumnType=typeof(string),IsMandatory=true,DbColumnLength=100},
                new ColumnMapping(){FieldName="ATTRIBUTE8",FriendlyName="ATTRIBUTE8",ColumnType=typeof(string),IsMandatory=false,DbColumnLength=100},
                new ColumnMapping(){FieldName="ATTRIBUTE9",FriendlyName="ATTRIBUTE9",ColumnType=typeof(string),IsMandatory=false,DbColumnLength=100} 
                };
        }
    }
}
