namespace ValsaVex.Maintenance.Data
{
	using System.Data.Linq.Mapping;
	using System.Data.Linq;

	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class AccCat2
	{
		
		private int _ID;
		
		private string _Description;
		
		private string _ShortDesc;
		
		private string _EpayLocalImg;
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ID", DbType="int NOT NULL", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public int ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				if ((this._ID != value))
				{
					this._ID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Description", DbType="nvarchar(15) NULL", CanBeNull=true)]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this._Description = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ShortDesc", DbType="nvarchar(7) NULL", CanBeNull=true)]
		public string ShortDesc
		{
			get
			{
				return this._ShortDesc;
			}
			set
			{
				if ((this._ShortDesc != value))
				{
					this._ShortDesc = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="EpayLocalImg", DbType="nvarchar(800) NULL", CanBeNull=true)]
		public string EpayLocalImg
		{
			get
			{
				return this._EpayLocalImg;
			}
			set
			{
				if ((this._EpayLocalImg != value))
				{
					this._EpayLocalImg = value;
				}
			}
		}
	}
}
#pragma warning restore 1591
