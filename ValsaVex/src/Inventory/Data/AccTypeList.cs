/*
 * Maps the AccTypeList table for LINQ to SQL and supplies reusable filter and projection
 * expressions over it. Each static method builds an expression tree that callers combine in
 * IQueryable queries, so the comparisons can run in the database rather than in memory. Save
 * persists an instance through the ClientContext inherited from DataManager, and inserts it when
 * Id is still zero. The extension class turns loaded rows into Product objects by running the
 * GetProduct projection over an in-memory queryable.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;
using ValsaVex.Db;

namespace ValsaVex.Inventory.Data
{
    /// <summary>
    /// Every mapped column except Id uses UpdateCheck.Never, so LINQ to SQL leaves it out of the
    /// optimistic concurrency check, and an update succeeds regardless of changes other writers
    /// made to those columns.
    /// </summary>
    [Table(Name = "AccTypeList")]
    public class AccTypeList : DataManager
    {
        [Column(DbType = "NVarChar(30)", UpdateCheck = UpdateCheck.Never)]
        public string AccBarcode { get; set; }

        [Column(Name = "AccPAN", UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(30) NULL")]
        public string AccPan { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "money NOT NULL")]
        public decimal AccPurchPrice { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "varchar(50) NULL")]
        public string AccountRef { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal AccSalePrice { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public bool BarcodeInHouse { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL DEFAULT(0)")]
        public bool ByPassStk { get; set; }

        [Column(Name = "Colour", UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(15)")]
        public string Colour { get; set; }

        /// <summary>
        /// Gives a new, unsaved row non-null text for most string columns, zero GST and dimensions,
        /// and a fresh GUID, so an insert does not send nulls for those fields.
        /// </summary>
        public AccTypeList()
        {
            Colour = string.Empty;
            Gst = 0;
            // Round-tripping through the short date string drops the time of day, so DateCreated
            // holds today's date at midnight, parsed under the current culture.
            DateCreated = Convert.ToDateTime(DateTime.Now.ToShortDateString());
            Cat2 = string.Empty;
            Cat4 = string.Empty;
            Cat0 = string.Empty;
            AccountRef = string.Empty;
            Manufacturer = string.Empty;
            Cat3 = string.Empty;
            GUID = Guid.NewGuid();
            LastModified = Convert.ToDateTime(DateTime.Now.ToShortDateString());
            WebAddress = string.Empty;
            Location1 = string.Empty;
            Location2 = string.Empty;
            Weight = 0;
            Height = 0;
            Length = 0;
            Width = 0;
            ProdGroupId = string.Empty;
            // This later assignment is the one that stays, so a new instance starts with
            // LastModified null rather than the date set above.
            LastModified = null;
        }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime? DateCreated { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(255)")]
        public string Description { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public bool Discontinued { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public bool DisplayOnWeb { get; set; }

        [Column(Name = "GST", UpdateCheck = UpdateCheck.Never)]
        public decimal Gst { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "money NOT NULL")]
        public decimal GstFreeAmt { get; set; }

        /// <summary>
        /// The database identity value is filled in only after SubmitChanges inserts the row, and
        /// Save treats the default 0 as not yet stored.
        /// </summary>
        [Column(Name = "ID", DbType = "int IDENTITY(1,1) NOT NULL", IsDbGenerated = true, IsPrimaryKey = true)]
        public int Id { get; set; }

        [Column(Name = "Image", UpdateCheck = UpdateCheck.Never, DbType = "VarChar(100)")]
        public string Image { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(20)")]
        public string Location1 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(20)")]
        public string Location2 { get; set; }

        [Column(Name = "manufacturer", UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(50)")]
        public string Manufacturer { get; set; }

        [Column(Name = "MinRRP", UpdateCheck = UpdateCheck.Never, DbType = "decimal(18,2) NOT NULL")]
        public decimal MinRrp { get; set; }

        [Column(Name = "TYPE", UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(250)")]
        public string Type { get; set; }

        [Column(Name = "Prod_Group_Id", UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string ProdGroupId { get; set; }

        [Column(Name = "ProdSuit", UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(50)")]
        public string ProdSuit { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public short ReOrderLevel { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool RwdInd { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(50)")]
        public string SupName { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(30)")]
        public string SupProdCode { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public bool VIProduct { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public bool Special { get; set; }

        [Column(Name = "Cat2", UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(15)")]
        public string Cat2 { get; set; }

        [Column(Name = "Cat4", UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(5)")]
        public string Cat4 { get; set; }

        [Column(Name = "Cat0", CanBeNull = true, UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(15)")]
        public string Cat0 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public bool Serial { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public bool IsCreditNote { get; set; }

        [Column(Name = "Cat3", UpdateCheck = UpdateCheck.Never, DbType = "NVarChar(15)")]
        public string Cat3 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal ComPerc { get; set; }

        [Column(Name = "IsAddtoFranchises", UpdateCheck = UpdateCheck.Never)]
        public bool IsAddToFranchises { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Weight { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Height { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Width { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal? Length { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public Guid? GUID { get; set; }

        [Column(Name = "WebAddress", DbType = "VarChar(10000)", UpdateCheck = UpdateCheck.Never)]
        public string WebAddress { get; set; }

        [Column(Name = "WebDescription", DbType = "VarChar(10000)", UpdateCheck = UpdateCheck.Never)]
        public string WebDescription { get; set; }

        [Column(Name = "isstandardincludesavailable",
            DbType = "bit CONSTRAINT DF_acctypelist_isstandardincludesavailable  NOT NULL default(0)", UpdateCheck = UpdateCheck.Never)]
        public bool IsStandeardItemsAvailable { get; set; }

        [Column(Name = "ExtraGroupName", DbType = "NVarChar(15) null", UpdateCheck = UpdateCheck.Never)]
        public string ExtraGroupName { get; set; }

        [Column(Name = "lastModified", DbType = "datetime null", UpdateCheck = UpdateCheck.Never, CanBeNull = true)]
        public DateTime? LastModified { get; set; }

        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())",
            UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }

        [Column(DbType = "NVarChar(20)", UpdateCheck = UpdateCheck.Never)]
        public string ButtonColour { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public bool IsBundle { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public bool IsSpeedButton { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public bool OverrideRefProductGroup { get; set; }
        [Column(Name = "imageavailable", DbType = "bit not null default(0)", UpdateCheck = UpdateCheck.Never)]
        public bool ImageAvailable { get; set; }

        /// <summary>
        /// Builds the catalogue image address only when ImageAvailable is set, and otherwise
        /// returns an empty string. With base B, logincode L1 and barcode 123, the result is
        /// B?companylogincode=L1&amp;productbarcode=123, with both arguments inserted as given.
        /// </summary>
        public string ImageUri(string logincode, string barcode)
        {
            if (ImageAvailable)
            {
                return string.Format("{0}?companylogincode={1}&productbarcode={2}", CatalogueProductImageUri, logincode,
                    barcode);
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Matches a barcode exactly while ignoring case: the argument is lowercased once here and
        /// the column is lowercased inside the query. code must not be null, because ToLower is
        /// called on it before the expression is built.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> CodeIs(string code)
        {
            code = code.ToLower();
            return d => d.AccBarcode.ToLower() == code;
        }

        /// <summary>
        /// Reads the base image address from the app settings on every access. The
        /// ValsaVex.CatalogueImage.Url key must be present, because a missing key yields null and
        /// ToString then throws NullReferenceException.
        /// </summary>
        public static string CatalogueProductImageUri
        {
            get { return ConfigurationManager.AppSettings["ValsaVex.CatalogueImage.Url"].ToString(); }
        }

        /// <summary>
        /// Matches rows whose barcode equals any element of codes. LINQ to SQL turns Contains on a
        /// captured local collection into an IN list, and no case folding is applied here.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> CodesAre(IEnumerable<string> codes)
        {
            return d => codes.Contains(d.AccBarcode);
        }

        /// <summary>
        /// Matches a substring of the barcode while ignoring case, so code ab matches XAB12. Like
        /// CodeIs, it needs a non-null code.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> CodeLike(string code)
        {
            code = code.ToLower();
            return d => d.AccBarcode.ToLower().Contains(code);
        }

        /// <summary>
        /// Keeps rows whose ProdGroupId is one of names, building the same predicate as
        /// UnderCategories.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> CategorieNamesIn(List<string> names)
        {
            return d => names.Contains(d.ProdGroupId);
        }

        /// <summary>
        /// Wraps Product.Parse in an expression so the conversion can be passed to Select; the
        /// extension methods below run it over in-memory rows.
        /// </summary>
        public static Expression<Func<AccTypeList, Product>> GetProduct()
        {
            return d => Product.Parse(d);
        }

        public static Expression<Func<AccTypeList, string>> GetSupplierProductCode()
        {
            return d => d.SupProdCode;
        }

        /// <summary>
        /// A null or empty manufacturerName adds no manufacturer condition; otherwise Manufacturer
        /// must equal it exactly. Both branches require IsBundle and require text to appear within
        /// Type or Description.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> BundleMatches(string text, string manufacturerName = "")
        {
            if (string.IsNullOrEmpty(manufacturerName))
                return d => d.IsBundle == true && (d.Type.Contains(text) || d.Description.Contains(text));
            return d => d.IsBundle == true && (d.Type.Contains(text) || d.Description.Contains(text)) && d.Manufacturer == manufacturerName;
        }

        /// <summary>
        /// Only a non-empty value is trimmed and lowercased, so " AB " becomes ab and matches a
        /// Cat4 of "Ab ". A null or empty value is compared unchanged.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> Cat4Is(string value)
        {
            if (!string.IsNullOrEmpty(value))
                value = value.Trim().ToLower();
            return d => d.Cat4.Trim().ToLower().Equals(value);
        }

        /// <summary>
        /// True when Cat3 holds something other than spaces; IsCat4Set below applies the same test
        /// to Cat4.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> IsCat3Set()
        {
            return d => d.Cat3 != null && d.Cat3.Trim() != "";
        }

        public static Expression<Func<AccTypeList, bool>> IsCat4Set()
        {
            return d => d.Cat4 != null && d.Cat4.Trim() != "";
        }

        /// <summary>
        /// Rows without OverrideRefProductGroup always pass, and rows with it pass only when
        /// IsBundle is false. IsMaybeBundle and IsMaybeSpeedButton have the same shape, requiring
        /// IsBundle true and IsSpeedButton true respectively.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> IsMaybeNotBundle()
        {
            return d => d.OverrideRefProductGroup == false || (d.OverrideRefProductGroup == true && d.IsBundle == false);
        }

        public static Expression<Func<AccTypeList, bool>> IsMaybeBundle()
        {
            return d => d.OverrideRefProductGroup == false || (d.OverrideRefProductGroup == true && d.IsBundle == true);
        }

        public static Expression<Func<AccTypeList, bool>> IsMaybeSpeedButton()
        {
            return d => d.OverrideRefProductGroup == false || (d.OverrideRefProductGroup == true && d.IsSpeedButton == true);
        }

        /// <summary>
        /// Filters on ByPassStk != toggle: the default true keeps rows that do not bypass stock,
        /// while false returns only the rows that do.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> IsStockable(bool toggle = true)
        {
            return d => d.ByPassStk != toggle;
        }

        /// <summary>
        /// Applies the same text and manufacturer rules as BundleMatches, without the IsBundle
        /// condition.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> Matches(string text, string manufacturerName = "")
        {
            if (string.IsNullOrEmpty(manufacturerName))
                return d => d.Type.Contains(text) || d.Description.Contains(text);
            return d => (d.Type.Contains(text) || d.Description.Contains(text)) &&
                        d.Manufacturer == manufacturerName;
        }

        public static Expression<Func<AccTypeList, bool>> NameIs(string name)
        {
            return d => d.Type.Equals(name);
        }

        /// <summary>
        /// Names are trimmed and lowercased up front and materialised with ToList, so the captured
        /// list is fixed and the query compares against normalised text; null entries stay null.
        /// For example, " Widget " matches a Type of "WIDGET ".
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> NamesAre(IEnumerable<string> names)
        {
            names = names.Select(d => d == null ? d : d.Trim().ToLower()).ToList();
            return d => names.Contains(d.Type.Trim().ToLower());
        }

        /// <summary>
        /// The inverse of UnderCategories: keeps rows whose ProdGroupId is not in names.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> NotUnderCategories(List<string> names)
        {
            return d => names.Contains(d.ProdGroupId) == false;
        }

        public static Expression<Func<AccTypeList, bool>> SupProdCodesAre(IEnumerable<string> codes)
        {
            return d => codes.Contains(d.SupProdCode);
        }

        /// <summary>
        /// Lowercases a non-null code so the match ignores case; a null argument stays null and is
        /// compared as is.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> SupplierProductCodeIs(string supplierproductcode)
        {
            if (supplierproductcode != null)
                supplierproductcode = supplierproductcode.ToLower();
            return k => k.SupProdCode.ToLower() == supplierproductcode;
        }

        /// <summary>
        /// Trims a non-empty name and compares it with the trimmed SupName, so " ab " matches a
        /// SupName of "ab  "; case is not folded.
        /// </summary>
        public static Expression<Func<AccTypeList, bool>> SupplierNameIs(string name)
        {
            if (!string.IsNullOrEmpty(name))
                name = name.Trim();
            return d => d.SupName.Trim() == name;
        }

        public static Expression<Func<AccTypeList, bool>> UnderCategories(List<string> names)
        {
            return d => names.Contains(d.ProdGroupId);
        }

        /// <summary>
        /// Queues the instance for insert when Id is still 0, then submits. For a nonzero Id
        /// nothing is attached, so SubmitChanges writes only the changes the context already tracks
        /// for this object. After an insert, the context fills Id with the generated identity.
        /// </summary>
        public void Save()
        {
            var context = ClientContext;
            if (Id == 0)
            {
                context.AccTypeLists.InsertOnSubmit(this);
            }
            context.SubmitChanges();
        }
    }

    public static class AccTypeListExtensionMethods
    {
        /// <summary>
        /// Returns null for null input. Otherwise it wraps the row in a one-item list so the
        /// GetProduct expression runs in memory, and SingleOrDefault returns that single result.
        /// </summary>
        public static Product ToProduct(this AccTypeList data)
        {
            if (data == null) return null;
            return new List<AccTypeList> {data}
                .AsQueryable()
                .Select(AccTypeList.GetProduct())
                .SingleOrDefault();
        }

        /// <summary>
        /// A null list gives an empty list rather than null; otherwise each row is projected
        /// through GetProduct in memory, keeping the input order.
        /// </summary>
        public static IList<Product> ToProducts(this IList<AccTypeList> data)
        {
            if (data == null) return new List<Product>();
            return data.AsQueryable()
                .Select(AccTypeList.GetProduct())
                .ToList();
        }
    }
}
