/*
 * Abstract base for data managers. It holds four user-related strings and two lazily created
 * CpContext instances: Context comes from the factory's CreateDataContext, and ClientContext comes
 * from CreateClientDataContext. GetTable sends the WebUsers and ValsavexWebSiteAdd types to
 * Context and every other type to ClientContext. Static helpers build Lazy managers through
 * reflection and open RequiresNew transaction scopes with ReadUncommitted isolation. The
 * SetClientContext extension gives every manager in a list one shared client context.
 */
using ValsaVex.Db;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Transactions;

namespace ValsaVex
{
    public abstract class DataManager
    {   
        /// <summary>
        /// These four fields are assigned only by the constructors below; the one-argument
        /// constructor leaves the last three null.
        /// </summary>
        protected string username;
        protected string branchcode;
        protected string screenname;
        protected string superuserid;

        public DataManager()
        {
        }

        public DataManager(string username)
        {
            this.username = username;
        }

        public DataManager(string username, string branchcode, string screenname, string superuserid)
        {
            this.username = username;
            this.branchcode = branchcode;
            this.screenname = screenname;
            this.superuserid = superuserid;
        }

        /// <summary>
        /// Backing field for Context; it stays null until the getter first runs or the setter
        /// assigns it.
        /// </summary>
        private CpContext context;

        public CpContext ClientContext
        {
            get
            {
                // The first read creates the context from the factory, and later reads return that
                // same instance until the setter replaces it. This lets several managers be
                // pointed at one shared context.
                if (this.clientContext == null) { this.clientContext = DbFactory.Instance.CreateClientDataContext<CpContext>(); }
                return this.clientContext;
            }
            set { this.clientContext = value; }
        }
        /// <summary>
        /// Separate context from the factory's CreateDataContext. It is used for WebUsers and
        /// ValsavexWebSiteAdd.
        /// </summary>
        public CpContext Context
        {
            get
            {
                if (this.context == null) { this.context = DbFactory.Instance.CreateDataContext<CpContext>(); }
                return this.context;
            }
            set { this.context = value; }
        }
        private CpContext clientContext;

        /// <summary>
        /// Nothing is constructed until Value is first read. A non-blank username selects a public
        /// constructor taking one string; null, empty or whitespace selects the parameterless one.
        /// If TManager lacks the chosen constructor, Activator throws when Value is read, not here.
        /// </summary>
        public static Lazy<TManager> CreateLazyInstance<TManager>(string username = null) where TManager : DataManager
        {
            Lazy<TManager> lazy;
            if (!string.IsNullOrWhiteSpace(username))
            {
                lazy = new Lazy<TManager>(() =>
                {
                    return (TManager)Activator.CreateInstance(typeof(TManager), new Object[] { username });
                });
            }
            else
            {
                lazy = new Lazy<TManager>(() =>
                {
                    return Activator.CreateInstance<TManager>();
                });
            }
            return lazy;
        }

        /// <summary>
        /// Same as the string overload, but the username comes from the user. A null user, or one
        /// with a blank Username, falls back to the parameterless constructor.
        /// </summary>
        public static Lazy<TManager> CreateLazyInstance<TManager>(User user = null) where TManager : DataManager
        {
            Lazy<TManager> lazy;
            if (user != null && !string.IsNullOrWhiteSpace(user.Username))
            {
                lazy = new Lazy<TManager>(() =>
                {
                    return (TManager)Activator.CreateInstance(typeof(TManager), new Object[] { user.Username });
                });
            }
            else
            {
                lazy = new Lazy<TManager>(() =>
                {
                    return Activator.CreateInstance<TManager>();
                });
            }
            return lazy;
        }

        /// <summary>
        /// RequiresNew starts a transaction independent of any ambient one, and ReadUncommitted
        /// lets reads proceed without waiting on other transactions' locks. The default timeout
        /// applies.
        /// </summary>
        public static TransactionScope CreateNoLockTransaction()
        {
            return new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted });
        }

        /// <summary>
        /// Same isolation as CreateNoLockTransaction, with the timeout raised to 15 minutes.
        /// </summary>
        public static TransactionScope CreateNoLockForLongWriteTransaction()
        {
            return new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted, Timeout = TimeSpan.FromMinutes(15) });
        }

        /// <summary>
        /// Same isolation, with a 180-minute timeout for long reads.
        /// </summary>
        public static TransactionScope CreateNoLockForLongReadTransactionData()
        {
            return new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted, Timeout = TimeSpan.FromMinutes(180) });
        }

        public System.Data.Linq.ITable GetTable(System.Type type)
        {
            // Only these two entity types are served from Context; a table of any other type comes
            // from ClientContext.
            if (type == typeof(ValsaVex.Security.Data.WebUsers) || type == typeof(ValsaVex.Data.ValsavexWebSiteAdd))
            {
                return this.Context.GetTable(type);
            }

            return this.ClientContext.GetTable(type);
        }
    }

    public static class DataManagerExtension
    {
        public static IList<TEntity> SetClientContext<TEntity>(this IList<TEntity> data, CpContext context)
            where TEntity : DataManager
        {
            // Both arguments are checked before any element is touched, so a null list or context
            // throws ArgumentNullException and nothing is changed.
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(data, "data");
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(context, "context");
            int x = data.Count;
            // Each manager receives the same context instance, so their queued changes are all
            // submitted through one DataContext.
            for (int i = 0; i < x; i++)
            {
                data[i].ClientContext = context;
            }
            return data;
        }
    }
}
