using System;
using System.Collections.Specialized;
using System.Web;

namespace ValsaVex.Web
{
    /// <summary>
    /// Provides and builds a well named complex <code>System.Uri</code> implemented by the <code>System.UriBuilder</code> (<code>UriBuilder</code> in Visual Basic)
    /// </summary>
    /// <example>
    /// <code>
    /// UrlBuilder builder = new UrlBuilder(url);
    /// builder.QueryString.Add("mode", "edit");
    /// builder.Navigate();
    /// </code>
    /// </example>
    public class UrlBuilder : UriBuilder
    {
        /// <summary>
        /// The query string split into name=value pairs
        /// </summary>
        private StringDictionary queryString;

        /// <summary>
        /// Gets the querystring StringDictionary for fast access
        /// </summary>
        public StringDictionary QueryString
        {
            // Constructors that do not parse a URL leave the dictionary null until first access.
            get
            {
                if (queryString == null)
                    queryString = new StringDictionary();
                return queryString;
            }
        }

        /// <summary>
        /// Gets or sets the name of the page from the path
        /// </summary>
        /// <value>The name of the page.</value>
        public string PageName
        {
            get
            {
                // Text after the last '/'. For example, "/shop/Topic.aspx" gives "Topic.aspx", and
                // a path ending in '/' gives an empty string.
                string path = this.Path;
                return path.Substring(path.LastIndexOf("/") + 1);
            }
            set
            {
                string path = this.Path;
                // Keeps the path up to the last '/'. For example, "/shop/Topic.aspx" set to
                // "Item.aspx" becomes "/shop/Item.aspx". A path with no '/' makes Substring throw
                // ArgumentOutOfRangeException.
                path = path.Substring(0, path.LastIndexOf("/"));
                this.Path = path + "/" + value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlBuilder" /> class.
        /// </summary>
        public UrlBuilder() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlBuilder" /> class.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public UrlBuilder(string uri) : base(uri) { PopulateQueryString(); }

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlBuilder" /> class.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public UrlBuilder(Uri uri) : base(uri) { PopulateQueryString(); }

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlBuilder" /> class.
        /// </summary>
        /// <param name="scheme">The scheme.</param>
        /// <param name="host">The host.</param>
        public UrlBuilder(string scheme, string host) : base(scheme, host) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlBuilder" /> class.
        /// </summary>
        /// <param name="scheme">The scheme.</param>
        /// <param name="host">The host.</param>
        /// <param name="port">The port.</param>
        public UrlBuilder(string scheme, string host, int port) : base(scheme, host, port) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlBuilder" /> class.
        /// </summary>
        /// <param name="scheme">The scheme.</param>
        /// <param name="host">The host.</param>
        /// <param name="port">The port.</param>
        /// <param name="path">The path.</param>
        public UrlBuilder(string scheme, string host, int port, string path) : base(scheme, host, port, path) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlBuilder" /> class.
        /// </summary>
        /// <param name="scheme">The scheme.</param>
        /// <param name="host">The host.</param>
        /// <param name="port">The port.</param>
        /// <param name="path">The path.</param>
        /// <param name="extraValue">The extra value.</param>
        public UrlBuilder(string scheme, string host, int port, string path, string extraValue) : base(scheme, host, port, path, extraValue) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlBuilder" /> class.
        /// </summary>
        /// <param name="page">The current page.</param>
        public UrlBuilder(System.Web.UI.Page page) : base(page.Request.Url.AbsoluteUri) { PopulateQueryString(); }

        /// <summary>
        /// this returns an absolute uri as a String
        /// </summary>
		/// <returns>it is a <see cref="System.String"/> (STRING) return type.</returns>
        public new string ToString()
        {
            // The query is rebuilt from the dictionary first so that edits show in the result. The
            // method is hidden with new, not overridden, so a call through a UriBuilder or object
            // reference skips this rebuild.
            GetQueryString();
            // The Uri property escapes characters as needed for AbsoluteUri.
            return Uri.AbsoluteUri;
        }

        /// <summary>
        /// Navigates this instance.
        /// </summary>
        public void Navigate()
        {
            this.Navigate(true);
        }

        /// <summary>
        /// Navigates the specified end response.
        /// </summary>
        /// <param name="endResponse">if set to <c>true</c> [end response].</param>
        public void Navigate(bool endResponse)
        {
            string url = this.ToString();
            // With endResponse true, Redirect ends the request by throwing ThreadAbortException,
            // so code after Navigate() does not run.
            HttpContext.Current.Response.Redirect(url, endResponse);
        }

        /// <summary>
        /// break the parent query string into pairs
        /// in the name=value collection for easy access
        /// </summary>
		/// <returns>it is a <see cref="System.Void"/> (VOID) return type.</returns>
        private void PopulateQueryString()
        {
            string qsValues = this.Query;

            // With no query the dictionary is left as it was, which may be null.
            if (qsValues == string.Empty || qsValues == null)
                return;

            if (queryString == null)
                queryString = new StringDictionary();
            else
                queryString.Clear();

            // UriBuilder.Query starts with '?', which is not part of the first name.
            qsValues = qsValues.Substring(1);
            string[] values = qsValues.Split('&');
            foreach (string value in values)
            {
                // Values are stored as written, without URL decoding. A part with no '=' gets an
                // empty value, and a repeated name keeps its last value.
                string[] nameValuePair = value.Split('=');
                // StringDictionary lowercases names, so "Mode=x" is stored and written back as
                // "mode=x".
                queryString[nameValuePair[0]] =
                    nameValuePair.Length > 1 ? nameValuePair[1] : string.Empty;
            }
        }

        /// <summary>
        /// rebuild the parent querystring using the
        /// name=Value pairs managed in this class
        /// </summary>
		/// <returns>it is a <see cref="System.Void"/> (VOID) return type.</returns>
        private void GetQueryString()
        {
            // Goes through the property so that a null dictionary is created, which gives a count
            // of 0.
            int qsCount = QueryString.Count;

            // If the query string is already empty just set an empty string and return
            if (qsCount == 0)
            {
                // Setting Query to empty removes the '?' from the result as well.
                this.Query = string.Empty;
                return;
            }

            // 3 steps to populate and assign so create three arrays
            string[] keys = new string[qsCount];
            string[] values = new string[qsCount];
            string[] nvPairs = new string[qsCount];

            // first get lists of the keys and values
            queryString.Keys.CopyTo(keys, 0);
            // Keys and Values come from the same underlying hashtable, so index i pairs up; the
            // order is not the order in which pairs were added.
            queryString.Values.CopyTo(values, 0);

            // then in a single loop build the
            // pairs with an equals sign
            // between each key and value
            for (int i = 0; i < qsCount; i++)
                nvPairs[i] = keys[i] + "=" + values[i];

            // and finally set the base.Query using
            // all the pairs delimited by an ampersand
            this.Query = string.Join("&", nvPairs);
        }
    }
}
