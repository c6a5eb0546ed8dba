using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Web.Configuration;
using System.Web.UI;
using System.Data.SqlClient;
using System.Web.SessionState;

using ValsaVex.Web.Api;

namespace ValsaVex.Web
{
    /// <summary>
    /// Provides CRUD operations for web application and session states.
    /// </summary>
    /// <remarks>
    /// The cache manager manipulates values of the web application states and user session states.
    /// </remarks>
    /// <example>
    /// <code>
    /// ***   Include this namespace first    ***
    /// using ValsaVex.Web;
    /// 
    /// ***   Set some values    ***
    /// session[CacheManager.Instance.GetUniqueName(this, "topicID")] = this.TopicId;
    /// session[CacheManager.Instance.GetUniqueName(this, "searchMethod")] = this.SearchMethod;
    /// 
    /// ***   Get those values    ***
    /// if (session[CacheManager.Instance.GetUniqueName(this, "topicID")] != null)
    ///     this.TopicId = (string)session[CacheManager.Instance.GetUniqueName(this, "topicID")];
    /// 
    /// if (session[CacheManager.Instance.GetUniqueName(this, "searchMethod")] != null)
    ///     this.SearchMethod = (SqlSearchMethod) session[CacheManager.Instance.GetUniqueName(this, "searchMethod")];
    /// </code>
    /// </example>
    public class CacheManager
    {
        /// <summary>
        /// Stores the name to the application states. 
        /// </summary>
        private const string appNameFormat = "{0}.{1}";

        /// <summary>
        /// Store the name to the session states.
        /// </summary>
        private const string sessionNameFormat = "{0}.{1}.{2}";

        /// <summary>
        /// A dictionary that stores names and values of the states.
        /// </summary>
        private Dictionary<string, object> container;

        /// <summary>
        /// Prevent the cache manager instance for get instated more than once. 
        /// Guarantee that only a single instance is ever created of this class.
        /// </summary>
        static private CacheManager singleton;


        /// <summary>
        /// Creates the static data members and container.
        /// </summary>
        private CacheManager()
        {
            // The dictionary is created once, with the single instance.
            this.container = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets te single instance of the cache manager.
        /// </summary>
        /// <value>The singleton instance.</value>
        static public CacheManager Instance
        {
            get
            {
                // The instance is created on first access and reused after; the check and the
                // assignment are not done under a lock.
                if (singleton == null)
                    singleton = new CacheManager();

                return singleton;
            }
        }

        /// <summary>
        /// Gets a value from the application state given a key and an array of arguments.
        /// </summary>
        /// <param name="applicationState">Application state.</param>
        /// <param name="key">The key or name of the value to be retrieved.</param>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param>
        /// <returns>Storage value.</returns>
        public object Get(HttpApplicationState applicationState, string key, params object[] args)
        {
            // The name is "key.hash". For example, key "topic" with a single arg whose hash code
            // is 255 gives "topic.FF", and no args gives "topic.0".
            string appName = GetUniqueName(key, args);

            // Reading does not lock application state; a missing name returns null.
            return applicationState[appName];
        }

        /// <summary>
        ///  Gets a value from the user session states given a key and an array of arguments.
        /// </summary>
        /// <param name="session">The client session object.</param>
        /// <param name="key">The key or name of the value to be retrieved.</param>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="session">The client session object</paramref> is <code>null</code> (<code>Nothing</code> in Visual Basic).</exception>
        public object Get(HttpSessionState session, string key, params object[] args)
        {
            // A null session is rejected before any name is built.
            session.ThrowIfNull<ArgumentNullException>("session");

            string sessionName = GetUniqueName(key, args);

            return session[sessionName];
        }

        /// <summary>
        ///  Gets a value from the user control session states given a key and an array of arguments.
        /// </summary>
        /// <param name="control">The user control object.</param>
        /// <param name="key">The key or name of the value to be retrieved.</param>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param>
        /// <returns>The value from the session state.</returns>
        public object Get(UserControl control, string key, params object[] args)
        {
            // Control names are lowercased, so Insert, Get and Remove for a control must all use
            // this overload to reach the same entry.
            string sessionName = GetUniqueName(control, key, args);

            // Depends on HttpContext.Current, so this only works inside a request that has session
            // state; otherwise Current or Session is null and the call throws
            // NullReferenceException.
            return HttpContext.Current.Session[sessionName];
        }

        /// <summary>
        /// Composite value from key + arguments.
        /// </summary>
        /// <param name="key">The key or name of the value to be retrieved.</param>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param>
        /// <returns>A name or key as a result of composition of the key and the arguments.</returns>
        public string GetUniqueName(string key, params object[] args)
        {
            // The key is used as given, without lowercasing, so "Topic" and "topic" build
            // different names here.
            return String.Format(appNameFormat, key,
                GetUniqueName(args));
        }

        /// <summary>
        /// Composite value from user control or session + key + arguments.
        /// </summary>
        /// <param name="control">The user control object.</param>
        /// <param name="key">The key or name of the value to be retrieved.</param>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param>
        /// <returns>A name or key as a result of composition of the key and the arguments.</returns>
        public string GetUniqueName(UserControl control, string key, params object[] args)
        {
            // The name is keyed on the control's type, not on the instance, so two controls of the
            // same type with the same key and args share one session entry. For example, type A.B
            // with key "TopicID" and no args gives "a.b.topicid.0".
            return String.Format(sessionNameFormat, control.GetType().FullName.ToLower(), key.ToLower(),
                GetUniqueName(args));
        }

        /// <summary>
        /// Gets a unique hash value from an array of arguments.
        /// </summary>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param>
        /// <returns>A hash value to be use as a key to the states. </returns>
        public string GetUniqueName(params object[] args)
        {
            // Hash codes are sorted and joined with '-', so args (a, b) and (b, a) give the same
            // name, and distinct integer args, e.g. (1, 4) and (2, 3), give distinct names.
            int intResult = 0;
            string[] parts = new string[args.Length];

            for (int i = 0; i < args.Length; i++)
            {
                // A null argument throws NullReferenceException.
                parts[i] = args[i].GetHashCode().ToString("X");
            }
            Array.Sort(parts, StringComparer.Ordinal);

            // Hex of each signed hash code: -1 prints as "FFFFFFFF", and an empty args array gives "0".
            return args.Length == 0 ? intResult.ToString("X") : String.Join("-", parts);
        }

        /// <summary>
        /// Inserts a value into the application state given a key and an array of arguments.
        /// </summary>
        /// <param name="applicationState">The Application state.</param>
        /// <param name="key">The key or name of the value to be retrieved.</param>
        /// <param name="value">The value to be inserted into the application state.</param>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param> 
        public void Insert(HttpApplicationState applicationState, string key, object value, params object[] args)
        {
            string appName = GetUniqueName(key, args);

            // The lock makes writes from concurrent requests go one at a time; UnLock must follow
            // every Lock or other writers stay blocked.
            applicationState.Lock();

            applicationState[appName] = value;

            applicationState.UnLock();
        }

        /// <summary>
        /// Inserts a value into the user session states given a key and an array of arguments.
        /// </summary>
        /// <param name="session">The client session object.</param>
        /// <param name="key">The key or name of the value to be retrieved.</param>
        /// <param name="value">The value to be inserted into the session state.</param>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="session">The client session object</paramref> is <code>null</code> (<code>Nothing</code> in Visual Basic).</exception>
        public void Insert(HttpSessionState session, string key, object value, params object[] args)
        {
            session.ThrowIfNull<ArgumentNullException>("session");

            string sessionName = GetUniqueName(key, args);

            // Session state belongs to one user, so no lock is taken here.
            session[sessionName] = value;
        }

        /// <summary>
        /// Inserts a value into the user control session state given a key and an array of arguments.
        /// </summary>
        /// <param name="control">The web user control object.</param>
        /// <param name="key">The key or name of the value to be retrieved.</param>
        /// <param name="value">The value to be inserted into the session state.</param>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param>
        /// <remarks>The key is <c>l.case</c>'d to use dictionary comparison that is not case-sensitive, 
        /// and to guard against the same key typed using different casing.</remarks>
        public void Insert(UserControl control, string key, object value, params object[] args)
        {
            string sessionName = GetUniqueName(control, key, args);

            // Same HttpContext.Current requirement as the control overload of Get.
            HttpContext.Current.Session[sessionName] = value;
        }

        /// <summary>
        /// Removes the value from the application state given its key and array of arguments.
        /// </summary>
        /// <param name="applicationState">Application state.</param>
        /// <param name="key">Name of the data.</param>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param>
        public void Remove(HttpApplicationState applicationState, string key, params object[] args)
        {
            string appName = GetUniqueName(key, args);

            // Removing a name that is not present does nothing.
            applicationState.Remove(appName);
        }

        /// <summary>
        /// Removes the value from the session state given its key and array of arguments.
        /// </summary>
        /// <param name="session">The client session object.</param>
        /// <param name="key">The key or name of the value to be retrieved.</param>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="session">The client session object</paramref> is <code>null</code> (<code>Nothing</code> in Visual Basic).</exception>
        public void Remove(HttpSessionState session, string key, params object[] args)
        {
            session.ThrowIfNull<ArgumentNullException>("session");

            string sessionName = GetUniqueName(key, args);

            // Removing a name that is not present does nothing.
            session.Remove(sessionName);
        }

        /// <summary>
        /// Removes the value from the session state given its key and array of arguments.
        /// </summary>
        /// <param name="control">The web user control object.</param>
        /// <param name="key">Key.</param>
        /// <param name="args">An array argument used to distinguish duplicate keys. Use <code>GetHashCode()</code> method 
        /// which provides good hashing for strings: that the probability of collision is 1/(2^32), a bit less than the probability of just getting the same string twice.</param>
        public void Remove(UserControl control, string key, params object[] args)
        {
            string sessionName = GetUniqueName(control, key, args);

            // Same HttpContext.Current requirement as the control overload of Get.
            HttpContext.Current.Session.Remove(sessionName);
        }
    }
}
