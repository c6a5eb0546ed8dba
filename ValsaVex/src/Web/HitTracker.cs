using System;
using System.Linq;
using System.Web;
using System.Text;
using System.Web.Configuration;
using System.Web.UI;
using System.Security.Cryptography;
using System.Web.SessionState;

namespace ValsaVex.Web
{
    /// <summary>
    /// Provides the <c>Url</c> to the .aspx page and tracks the number of hits for each item.
    /// </summary>
    /// <example>
    /// <code>
    /// ** Setting the HitTracker instance **
    /// HitTracker hitTracker = new HitTracker("Topic.aspx");
    /// hitTracker.CustodianType = typeof(Topic);
    ///
    /// ** Get an <c>Url</c> to the .aspx page for the topic item**
    /// this.Url = hitTracker.GetUrl(topic);
    /// 
    /// ** Increment the hit count for the requested item. **
    /// hitTracker.Hit(Request);
    /// 
    /// </code>
    /// </example>
    public class HitTracker
    {
        /// <summary>
        /// GetUrl writes Id and Custodian into the query string and Hit reads them back, so the two
        /// sides must use the same names.
        /// </summary>
        public struct ParamNames
        {
            /// <summary>
            /// Name of the Id querystring.
            /// </summary>
            public const string Id = "i";

            /// <summary>
            /// Name of the Type querystring.
            /// </summary>
            public const string Type = "t";

            /// <summary>
            /// Name of the custodian type querystring.
            /// </summary>
            public const string Custodian = "c";
        }

        /// <summary>
        /// Url to the .aspx page where to navigate to redirect the item.
        /// </summary>
        protected string url;

        /// <summary>
        /// Provides the means for tallying hits.
        /// </summary>
        protected IHitCustodian custodian;

        /// <summary>
        /// Id of the item for which to tally the hit count.
        /// </summary>
        protected string id;

        /// <summary>
        /// Host and IP address of the user track the hit
        /// </summary>
        protected string userHostAddress;

        /// <summary>
        /// Initializes a new instance of the <see cref="HitTracker" /> class.
        /// </summary>
        public HitTracker() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="HitTracker" /> class.
        /// </summary>
        /// <param name="url">Url to target .aspx page.</param>
        public HitTracker(string url)
        {
            // The url may keep its own query string; GetUrl adds its parameters to that query.
            this.url = url;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HitTracker" /> class.
        /// </summary>
        /// <param name="page">The pointer to the .aspx page.</param>
        public HitTracker(Page page)
            : this(page.Request.Url.AbsoluteUri) { }

        /// <summary>
        /// Gets or sets the type of the custodian
        /// </summary>
        /// <value>The type of the field.</value>
        public Type CustodianType
        {
            // Throws NullReferenceException when no custodian has been set yet.
            get { return this.custodian.GetType(); }
            set
            {
                // A null value also fails this check and raises ArgumentException.
                if (!typeof(IHitCustodian).IsAssignableFrom(value))
                {
                    throw new ArgumentException(value + " type must be a derived class of IHitCustodian class");
                }

                // Each set builds a new custodian, so the type needs a public parameterless
                // constructor or Activator throws MissingMethodException.
                this.custodian = (IHitCustodian)Activator.CreateInstance(value);
            }
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// Gets or sets the user host address.
        /// </summary>
        /// <value>The user host address.</value>
        public string UserHostAddress
        {
            get { return this.userHostAddress; }
            set { this.userHostAddress = value; }
        }

        /// <summary>
        /// Decodes a string to a <code>System.Type</code> (<code>Type</code> in Visual Basic).
        /// </summary>
        /// <param name="custodian">The custodian name to be decoded.</param>
        /// <returns>The custodian <code>System.Type</code> (<code>Type</code> in Visual Basic).</returns>
        public static Type Decode(string custodian)
        {
            //convert from Base 64 String to Byte
            Byte[] decodedBytes = Convert.FromBase64String(custodian.Replace(' ', '+'));

            //Convert Byte into chara and whola string will be this.
            string typeName = Encoding.UTF8.GetString(decodedBytes);
            return Type.GetType(typeName) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
        }

        /// <summary>
        /// Encodes a <code>System.Type</code> (<code>Type</code> in Visual Basic) to a string to make it safely for url.
        /// </summary>
        /// <param name="custodian">The custodian <code>System.Type</code> (<code>Type</code> in Visual Basic) to be encoded.</param>
        /// <returns>An encoded string custodian name.</returns>
        public static string Encode(Type custodian)
        {
            //Encode each character from this whole String into byte
            byte[] encodedBytes = Encoding.UTF8.GetBytes(custodian.FullName);
            // Only FullName is encoded, without the assembly name. Decode looks it up in the
            // calling assembly and mscorlib, then in the other loaded assemblies.
            return Convert.ToBase64String(encodedBytes);
        }

        /// <summary>
        /// Gets the the name of the current custodian type
        /// </summary>
        /// <returns>Name of the <c>custodian</c> type</returns>
        public string GetEncodedCustodianName()
        {
            return Encode(this.custodian.GetType());
        }

        /// <summary>
        /// Gets the <c>Url</c> to the .aspx page from which to redirect the user.
        /// </summary>
        /// <typeparam name="T">Type of the <c>Id</c>.</typeparam>
        /// <param name="item">Item from which to redirect.</param>
        /// <returns>A string representation of the <c>Url</c> to the .aspx page.</returns>
        /// <exception cref="System.InvalidOperationException">The custodian type is not set.</exception>
        public string GetUrl<T>(IUnique<T> item)
        {
            // CustodianType must be set before this overload is called.
            if (this.custodian == null)
            {
                throw new InvalidOperationException("custodian type is not set");
            }

            return this.GetUrl<T>(item, this.custodian.GetType());
        }

        /// <summary>
        /// Gets the <c>Url</c> to the .aspx page from which to redirect the user.
        /// </summary>
        /// <typeparam name="T">Type of the <c>Id</c>.</typeparam>
        /// <param name="item">Item from which to redirect.</param>
        /// <param name="type">Type of the custodian.</param>
        /// <returns>A string representation of the <c>Url</c> to the .aspx page.</returns>
        public string GetUrl<T>(IUnique<T> item, Type type)
        {
            // Id is read before the url check, so a null item or a null Id throws even when the
            // url is empty.
            string key = item.Id.ToString();
            // With no target url no link is built, and the result is an empty string.
            if (String.IsNullOrEmpty(this.url))
            {
                return string.Empty;
            }

            // Pairs already in the url are kept. StringDictionary.Add throws ArgumentException if
            // the url already has an "i" or "c" parameter.
            UrlBuilder builder = new UrlBuilder(url);
            builder.QueryString.Add(HitTracker.ParamNames.Id, key);
            string encodedTypeName = Encode(type);
            builder.QueryString.Add(HitTracker.ParamNames.Custodian, encodedTypeName);

            return builder.ToString();
        }

        /// <summary>
        /// Sets the id and type for the current hit.
        /// </summary>
        /// <param name="request">The current HTTP request.</param>
        /// <returns>The result of incrementing the hit counter.</returns>
        /// <exception cref="System.InvalidProgramException">Query strings could not be found in the request.</exception>
        public string Hit(HttpRequest request)
        {
            // Params looks in the query string first, then form fields, cookies and server
            // variables.
            string id = request.Params[HitTracker.ParamNames.Id];
            string custodian = request.Params[HitTracker.ParamNames.Custodian];

            if (String.IsNullOrEmpty(id))
            {
                throw new InvalidProgramException(string.Format("Missing value of the request parameter {0}", HitTracker.ParamNames.Id));
            }
            if (String.IsNullOrEmpty(custodian))
            {
                throw new InvalidProgramException(string.Format("Missing value of the request parameter {0}", HitTracker.ParamNames.Custodian));
            }

            // Each hit replaces the custodian with a new instance of the type named in the
            // request.
            this.CustodianType = Decode(custodian);
            // The hit is recorded against the client address of this request, not the
            // UserHostAddress property.
            return this.custodian.IncrementHitCounter(id, request.UserHostAddress);
        }

         /// <summary>
        /// Tally a single visit
        /// </summary> 
        public string Hit()
        {
            // Custodian, Id and UserHostAddress must all be set first; they are checked in this
            // order, so only the first one missing is reported.
            if (this.custodian == null)
            {
                throw new InvalidOperationException("Custodian is not set");
            }
            if (string.IsNullOrEmpty(id))
            {
                throw new InvalidOperationException("Id is not set set");
            }
            if (String.IsNullOrEmpty(this.userHostAddress))
            {
                throw new InvalidOperationException("userHostAddress is not set");
            }
            return this.custodian.IncrementHitCounter(id, this.userHostAddress);
        }
    }
}
