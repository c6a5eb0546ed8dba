/*
 * Loads a Company from the WebUsers table by id or login code, then replaces its Name with the
 * CoName of the first Setup row read through a client data context for that company's code. The
 * WebUsers lookup runs in a no-lock transaction. The Setup read temporarily points the shared
 * DbFactory client connection name at the company code, under a static lock, and restores it
 * afterwards.
 */
using ValsaVex.Db;
using ValsaVex.Security.Data;
using System;

namespace ValsaVex.Security
{
    public class CompanyList
    {
        private DbRepository<WebUsers> webuserRepository = null;
        /// <summary>
        /// Static, so every CompanyList instance serializes its swaps of
        /// DbFactory.Instance.ClientConnectionName against the others.
        /// </summary>
        private static readonly object connectionNameLock = new object();

        public CompanyList()
        {
            this.webuserRepository = new DbRepository<WebUsers>(
                DbFactory.Instance.CreateDataContext());
        }

        /// <summary>
        /// Returns null when no company has this id. The name override runs after the first
        /// transaction is disposed, in a transaction of its own.
        /// </summary>
        public Company GetById(int id)
        {
            Company c = null;

            using (DataManager.CreateNoLockTransaction())
            {
                c = webuserRepository.SelectSingleOf<Company>(
                    WebUsersSelector.GetCompany(),
                    WebUsersPredicate.IdIs(id));

                if (c == null)
                {
                    return null;
                }
            }

            c = this.OverrideCompanyDetailFromSetupRepository(c);

            return c;
        }

        /// <summary>
        /// Filters with WebUsersPredicate.LoginCodeIs, so code is the login code; null or empty
        /// throws ArgumentException.
        /// </summary>
        public Company GetByCode(string code)
        {
            code.ThrowIfNullOrEmpty<ArgumentException>("code is null or empty");

            Company c = null;
            using (DataManager.CreateNoLockTransaction())
            {
                c = webuserRepository.SelectSingleOf<Company>(WebUsersSelector.GetCompany(),
                    WebUsersPredicate.LoginCodeIs(code));
                if (c == null)
                {
                    return null;
                }
            }

            c = this.OverrideCompanyDetailFromSetupRepository(c);

            return c;
        }

        /// <summary>
        /// A company with no code is returned unchanged. When the Setup query finds no row, the
        /// name from WebUsers is kept. The same object passed in is modified and returned.
        /// </summary>
        private Company OverrideCompanyDetailFromSetupRepository(Company company)
        {
            string code = company.Code;
            if (string.IsNullOrEmpty(code))
            {
                return company;
            }

            lock (connectionNameLock)
            {
                // Saves the current name so the finally block restores it even when the Setup
                // query throws. The client data context is created after the swap, while the
                // company code is set.
                string connectionName = DbFactory.Instance.ClientConnectionName;
                DbFactory.Instance.ClientConnectionName = code;
                try
                {
                    var repo = new DbRepository<ValsaVex.Data.Setup>(
                        DbFactory.Instance.CreateClientDataContext());

                    ValsaVex.Data.Setup setup = null;
                    using (DataManager.CreateNoLockTransaction())
                    {
                        setup = repo.SelectFirst();
                    }

                    if (setup != null)
                    {
                        company.Name = setup.CoName;
                    }
                }
                finally
                {
                    DbFactory.Instance.ClientConnectionName = connectionName;
                }
            }
            return company;
        }
    }
}
