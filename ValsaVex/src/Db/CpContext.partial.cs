/*
 * Extends the LINQ to SQL data context with a one-string constructor, typed table accessors and
 * one stored-procedure call. Each table property is expression-bodied, so it calls GetTable for
 * its entity type on every access; which database table it reaches depends on that entity's own
 * mapping. DbFactory.CreateDataContext<T> needs exactly this kind of one-string constructor,
 * because it builds T by reflection. UpdateCustomerLoyalty sends its four arguments to a stored
 * procedure described by its attributes and returns the procedure's result.
 */
namespace ValsaVex.Db
{
  using ValsaVex.ApiMonitor.Data;
  using ValsaVex.Connex.Data;
  using ValsaVex.Data;
  using ValsaVex.Internal.Online;
  using ValsaVex.Internal.Sales.Data;
  using ValsaVex.LogError.Data;
  using ValsaVex.PaymentMaintenance.Data;
  using ValsaVex.Security.Data;
  using ValsaVex.Tool.CompanyRegistration.Data;
  using ValsaVex.Tool.UserAccountManagement.Data;
  using System.Data.Linq.Mapping;
  using System.Reflection;

  using Inventory.Data;
  using Reports.Data;
  using Sales.Data;

  public partial class CpContext
    {
        /// <summary>
        /// The string is normally a connection string, as DbFactory supplies from configuration;
        /// without this constructor Activator.CreateInstance in DbFactory cannot build this type.
        /// </summary>
        public CpContext(string fileOrServerOrConnection)
            : base(fileOrServerOrConnection)
        {
        }

        public System.Data.Linq.ITable<ConnexLicenseCount> ConnexLicenseCount => GetTable<ConnexLicenseCount>();

        public System.Data.Linq.ITable<ConnexRegisteredMachines> ConnexRegisteredMachines => GetTable<ConnexRegisteredMachines>();

        /// <summary>
        /// The tbl prefix exists only in the property name; the entity is EftposBranchMapping.
        /// </summary>
        public System.Data.Linq.ITable<EftposBranchMapping> tblEftposBranchMapping => GetTable<EftposBranchMapping>();
        public System.Data.Linq.ITable<PendingUserValidation> PendingUserValidation => GetTable<PendingUserValidation>();

        //user account management
        public System.Data.Linq.ITable<PasswordResetRequest> PasswordResetRequests => GetTable<PasswordResetRequest>();

        /// <summary>
        /// Property and entity names differ here, as with WebApiLogEntry and ApiUsageLog below;
        /// queries refer to the property name.
        /// </summary>
        public System.Data.Linq.ITable<ConnexLogRequests> ConnexLogRequest => GetTable<ConnexLogRequests>();

        /// <summary>
        /// Fully qualified because ValsaVex.Security.VersionInfo.Data is not among the usings.
        /// </summary>
        public System.Data.Linq.ITable<ValsaVex.Security.VersionInfo.Data.VersionInfo> VersionInfo => GetTable<ValsaVex.Security.VersionInfo.Data.VersionInfo>();


        public System.Data.Linq.ITable<GloabalApplicationSettings> GloabalApplicationSettings => GetTable<GloabalApplicationSettings>();

        public System.Data.Linq.ITable<TimesheetPaymentStructure> TimesheetPaymentStructure => GetTable<TimesheetPaymentStructure>();

        public System.Data.Linq.ITable<OnlinePaymentProviders> OnlinePaymentProviders => GetTable<OnlinePaymentProviders>();

        public System.Data.Linq.ITable<ReportGeneratorDetails> ReportGeneratorDetails => GetTable<ReportGeneratorDetails>();

        public System.Data.Linq.ITable<Advertisement> Advertisements => GetTable<Advertisement>();

        public System.Data.Linq.ITable<AdvertHitLog> AdvertHitLogs => GetTable<AdvertHitLog>();

        public System.Data.Linq.ITable<AllowedNetworkAddresses> AllowedNetworkAddresses => GetTable<AllowedNetworkAddresses>();

        public System.Data.Linq.ITable<Bundle> Bundles => GetTable<Bundle>();

        public System.Data.Linq.ITable<ValsavexWebSiteAdd> ValsavexWebSiteAdds => GetTable<ValsavexWebSiteAdd>();

        public System.Data.Linq.ITable<PhTypeList> PhTypeLists => GetTable<PhTypeList>();

        public System.Data.Linq.ITable<PHTypeDetails> PHTypeDetails => GetTable<PHTypeDetails>();

        public System.Data.Linq.ITable<Manufacturer> Manufacturer => GetTable<Manufacturer>();

        public System.Data.Linq.ITable<RefMbReconcile> RefMbReconciles => GetTable<RefMbReconcile>();

        public System.Data.Linq.ITable<SaleStatus> SaleStatus => GetTable<SaleStatus>();

        public System.Data.Linq.ITable<UserGrp> UserGrps => GetTable<UserGrp>();

        public System.Data.Linq.ITable<WebUsers> WebUsers => GetTable<WebUsers>();

        public System.Data.Linq.ITable<WebApiRequestResponseLog> WebApiLogEntry => GetTable<WebApiRequestResponseLog>();

        public System.Data.Linq.ITable<UserSetup> UserSetup => GetTable<UserSetup>();
        public System.Data.Linq.ITable<UserSalesReplist> UserSalesReplist => GetTable<UserSalesReplist>();
        public System.Data.Linq.ITable<UsrMain> UsrMain => GetTable<UsrMain>();
        public System.Data.Linq.ITable<ValsaVex.LogError.Data.ErrorLog> ErrorLog => GetTable<ValsaVex.LogError.Data.ErrorLog>();

        public System.Data.Linq.ITable<WebApiUsage> ApiUsageLog => GetTable<WebApiUsage>();

        public System.Data.Linq.ITable<OnlinePayment> OnlinePayment => GetTable<OnlinePayment>();

        /// <summary>
        /// The Function attribute names the procedure, and each Parameter attribute gives the SQL
        /// name and type that the matching C# argument is sent as.
        /// </summary>
        [Function(Name = "dbo.usp_cp_Sale_Loyalty_Update")]
        public int UpdateCustomerLoyalty(
            [Parameter(Name = "CustCode", DbType = "int")] int custCode,
            [Parameter(Name = "Prod_Group", DbType = "nvarchar(50)")] string prodGroup,
            [Parameter(Name = "Qty", DbType = "decimal(18, 2)")] decimal? qty,
            [Parameter(Name = "SalePrice", DbType = "decimal(18,2)")] decimal? salePrice)
        {
            // GetCurrentMethod hands over this method's metadata, so the arguments must follow the
            // declared parameter order; a null qty or salePrice goes to the procedure as NULL.
            var result = ExecuteMethodCall(this,
                (MethodInfo)(MethodInfo.GetCurrentMethod()),
                custCode, prodGroup, qty, salePrice);
            // ReturnValue here is the procedure's integer return value, not a row count or result
            // set.
            return (int)result.ReturnValue;
        }

        public System.Data.Linq.ITable<TokenAccessStore> TokenAccessStore => GetTable<TokenAccessStore>();
    }
}
