/*
 * Reads User objects from the Usr table of the client database: by id, by username, by a list of
 * usernames, or by active status. One repository with one client data context is created in the
 * constructor and reused by every query. Each query runs inside a no-lock transaction. Code that
 * needs another company's users sets DbFactory.Instance.ClientConnectionName before constructing a
 * UserList, as the barcode loader does.
 */
using System;
using System.Collections.Generic;
using ValsaVex.Db;
using ValsaVex.Security.Data;

namespace ValsaVex.Security
{
    public class UserList
    {
        private DbRepository<Usr> usrRepository = null;

        public UserList()
        {
            this.usrRepository = new DbRepository<Usr>(
                DbFactory.Instance.CreateClientDataContext());
        }

        /// <summary>
        /// Returns null when no user has this id.
        /// </summary>
        public User GetById(
            int id)
        {
            User u = null;

            using (DataManager.CreateNoLockTransaction())
            {
                u = usrRepository.SelectSingleOf<User>(UsrSelector.GetUser(),
                    UsrPredicate.IdIs(id));
                if (u == null)
                {
                    return null;
                }
            }
            return u;
        }

        /// <summary>
        /// A null or empty username throws ArgumentException; an unknown username returns null.
        /// </summary>
        public User GetByUsername(
            string username)
        {
            username.ThrowIfNullOrEmpty<ArgumentException>("username is null or empty");

            User u = null;
            using (DataManager.CreateNoLockTransaction())
            {
                u = usrRepository.SelectSingleOf<User>(UsrSelector.GetUser(),
                    UsrPredicate.UsernameIs(username));
                if (u == null)
                {
                    return null;
                }
            }
            return u;
        }

        /// <summary>
        /// A null list throws; an empty list returns a new empty list without touching the
        /// database.
        /// </summary>
        public IList<User> GetByUsernames(
            IList<string> usernames)
        {
            usernames.ThrowIfNull<ArgumentNullException>("usernames");

            if (usernames.Count == 0)
            {
                return new List<User>();
            }

            using (DataManager.CreateNoLockTransaction())
            {
                return usrRepository.SelectAllOf<User>(UsrSelector.GetUser(),
                    UsrPredicate.UsernamesAre(usernames));
            }
        }

        /// <summary>
        /// Uses the parameterless IsActive predicate, whereas ListOfUsersByActiveStatus passes the
        /// status explicitly.
        /// </summary>
        public IList<User> GetUserList()
        {
            using (DataManager.CreateNoLockTransaction())
            {
                return usrRepository.SelectAllOf<User>(UsrSelector.GetUser(),
                    UsrPredicate.IsActive());
            }
        }


        public IList<User> ListOfUsersByActiveStatus(bool activestatus)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                return usrRepository.SelectAllOf<User>(UsrSelector.GetUser(),
                    UsrPredicate.IsActive(activestatus));
            }
        }
    }
}
