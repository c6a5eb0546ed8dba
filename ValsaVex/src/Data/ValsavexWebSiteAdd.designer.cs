#pragma warning disable 1591

namespace ValsaVex.Data
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ValsavexWebSiteAdd")]
	public class ValsavexWebSiteAdd
	{
		
		private int _ID;
		
		private string _Home;
		
		private string _VideoTraining;
		
		private string _ContactUS;
		
		private string _AppForms;
		
		private string _PCSetup;
		
		private string _UpgradeNotice;
		
		private string _Help;
		
		private string _TermsAndCond;
		
		private string _CompAd;
		
		private string _Language;
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ID", Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Home", DbType="VarChar(MAX)")]
		public string Home
		{
			get
			{
				return this._Home;
			}
			set
			{
				if ((this._Home != value))
				{
					this._Home = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VideoTraining", DbType="VarChar(MAX)")]
		public string VideoTraining
		{
			get
			{
				return this._VideoTraining;
			}
			set
			{
				if ((this._VideoTraining != value))
				{
					this._VideoTraining = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ContactUS", Storage="_ContactUS", DbType="VarChar(MAX)")]
		public string ContactUs
		{
			get
			{
				return this._ContactUS;
			}
			set
			{
				if ((this._ContactUS != value))
				{
					this._ContactUS = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AppForms", DbType="VarChar(MAX)")]
		public string AppForms
		{
			get
			{
				return this._AppForms;
			}
			set
			{
				if ((this._AppForms != value))
				{
					this._AppForms = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PCSetup", Storage="_PCSetup", DbType="VarChar(MAX)")]
		public string PcSetup
		{
			get
			{
				return this._PCSetup;
			}
			set
			{
				if ((this._PCSetup != value))
				{
					this._PCSetup = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpgradeNotice", DbType="VarChar(MAX)")]
		public string UpgradeNotice
		{
			get
			{
				return this._UpgradeNotice;
			}
			set
			{
				if ((this._UpgradeNotice != value))
				{
					this._UpgradeNotice = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Help", DbType="VarChar(MAX)")]
		public string Help
		{
			get
			{
				return this._Help;
			}
			set
			{
				if ((this._Help != value))
				{
					this._Help = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TermsAndCond", DbType="VarChar(MAX)")]
		public string TermsAndCond
		{
			get
			{
				return this._TermsAndCond;
			}
			set
			{
				if ((this._TermsAndCond != value))
				{
					this._TermsAndCond = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompAd", DbType="VarChar(MAX)")]
		public string CompAd
		{
			get
			{
				return this._CompAd;
			}
			set
			{
				if ((this._CompAd != value))
				{
					this._CompAd = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Language", DbType="VarChar(50)")]
		public string Language
		{
			get
			{
				return this._Language;
			}
			set
			{
				if ((this._Language != value))
				{
					this._Language = value;
				}
			}
		}
	}
}
#pragma warning restore 1591
