/*
 * Maps ReportFields rows through LINQ to SQL, where a bare Column attribute binds a property to
 * the column of the same name. EntityPropertyName and DbColumnLength have no attribute, so they
 * are never loaded or saved.
 */
using System.Data.Linq.Mapping;
namespace ValsaVex.Reports.Data
{
    [Table(Name="ReportFields")]
	public class ReportFields
	{
		[Column]
		public	int ID{get;set;}
		[Column]
		public	int TableID {get;set;}
		[Column]
		public	string FieldName{get;set;}
		[Column]
		public	string FriendlyName{get;set;}
		[Column]
		public	string FieldType{get;set;}
		[Column]
		public bool IsMandatory {get;set;}
		[Column]
		public bool IsPrimaryKey {get;set;}
		public string EntityPropertyName{get;set;}
		public int? DbColumnLength{get;set;}
		[Column]
		public bool IsUnique{get;set;}
	}
}
