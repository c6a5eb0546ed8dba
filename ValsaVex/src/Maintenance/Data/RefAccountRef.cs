/*
 * Maps the RefAccountRef table to an entity holding an account reference string, its creation date
 * and a flag marking it as a freight reference.
 */
using System.Data.Linq.Mapping;
using System;

namespace ValsaVex.Maintenance.Data
{
	[Table(Name="RefAccountRef")]
	public class RefAccountRef
	{
		[Column(Name="ID", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public int Id { get; set; }
		
		[Column(DbType="varchar(50) NULL", UpdateCheck=UpdateCheck.Never)]
		public string AccountRef { get; set; }
		
		[Column(DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
		public DateTime DateCreated { get; set; }
		
		[Column(DbType="bit NULL", UpdateCheck=UpdateCheck.Never)]
		public bool IsFreightRef { get; set; }
	}
}
