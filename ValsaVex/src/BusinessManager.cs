/*
 * Base class for business managers that holds who is acting and on which screen, an Auditor for
 * logging, and two lazily created LINQ to SQL data contexts, one from CreateClientDataContext and
 * one from CreateDataContext. Subclasses work through ClientContext and MainContext, and either
 * can be replaced through its setter so several managers share one context. CreateLazyInstance
 * defers building a manager until first use, and Log records actions under the current ScreenName.
 */
using System;
using ValsaVex.Db;
using System.Data.Linq;
using ValsaVex.Security;
using System.Web;

namespace ValsaVex
{
    public abstract class BusinessManager
    {
        DataContext _clientContext;
        DataContext _mainContext;
        User user { get; set; }
        string UserName { get; set; }
        
        Auditor auditor { get; set; }
        string BranchCode { get; set; }
        public string ScreenName { get; set; }
        public string SuperUserID { get; set; }

        /// <summary>
        /// Leaves user, UserName and ScreenName unset, so CurrentUser is null and Log passes a null
        /// screen name.
        /// </summary>
        public BusinessManager()
        {
            this.auditor = new Auditor();
        }

        /// <summary>
        /// Stores names and codes only; no User object is attached, so CurrentUser stays null and
        /// the Auditor is built without a user.
        /// </summary>
        public BusinessManager(string userName, string branchcode = "", string screenname = "", string superuserid = "")
        {
            this.auditor = new Auditor();
            this.UserName = userName;
            this.BranchCode = branchcode;
            this.ScreenName = screenname;
            this.SuperUserID = superuserid;
        }

        public BusinessManager(User user)
        {
            this.user = user;
            this.auditor = new Auditor(user);
        }

        public BusinessManager(User user, string screenName)
            : this(user)
        {
            this.ScreenName = screenName;
        }

        public Auditor Auditor
        {
            get
            {
                return auditor;
            }
        }

        public User CurrentUser
        {
            get { return user; }
        }

        /// <summary>
        /// HttpRuntime.AppDomainAppId is set only inside an ASP.NET application domain, so this is
        /// false in desktop or test hosts.
        /// </summary>
        public Boolean IsWebApp
        {
            get { return (HttpRuntime.AppDomainAppId == null) ? false : true; }
        }

        protected DataContext ClientContext
        {
            get
            {
                if (_clientContext == null)
                {
                    _clientContext = DbFactory.Instance.CreateClientDataContext();
                }
                return _clientContext;
            }
            set
            {
                _clientContext = value;
            }
        }

        protected DataContext MainContext
        {
            get
            {
                if (_mainContext == null)
                {
                    _mainContext = DbFactory.Instance.CreateDataContext();
                }
                return _mainContext;
            }
            set
            {
                _mainContext = value;
            }
        }

        /// <summary>
        /// Chooses the constructor by which arguments are given: user and screenName use the (User,
        /// string) constructor, user alone the (User) one, and anything else the parameterless one,
        /// so a screenName without a user is ignored. The instance is created on the first read of
        /// Value, and a missing matching public constructor fails only then.
        /// </summary>
        public static Lazy<TManager> CreateLazyInstance<TManager>(User user = null, string screenName = null) where TManager : BusinessManager
        {
            if (user != null && screenName != null)
            {
                return new Lazy<TManager>(() =>
                {
                    return (TManager)Activator.CreateInstance(typeof(TManager), user, screenName);
                });
            }
            else if (user != null)
            {
                return new Lazy<TManager>(() =>
                {
                    return (TManager)Activator.CreateInstance(typeof(TManager), user);
                });
            }

            return new Lazy<TManager>(() =>
            {
                return Activator.CreateInstance<TManager>();
            });
        }

        /// <summary>
        /// Hands the context to the Auditor only; this manager's own ClientContext is not changed.
        /// </summary>
        public virtual void ShareClientContext(CpContext clientContext)
        {
            this.auditor.ClientContext = clientContext;
        }

        /// <summary>
        /// Logs the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="details">The details.</param>
        public void Log(LogAction action, String details, String reason = "")
        {
            this.auditor.Log(action, this.ScreenName, details, reason, null);
        }
    }
}
