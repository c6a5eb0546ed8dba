/*
 * Checks administrator credentials against the ByPass table and returns a small Administrator
 * object without the password. The password is encrypted with the default DES encryptor and
 * compared with the stored value, so stored passwords must be in that same encrypted form.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;

using ValsaVex.Data;
using ValsaVex.Internal.Security.Data;
using ValsaVex.Db;

namespace ValsaVex.Internal.Security
{
    public class Administrator : IUnique<int>
    {
        private int id;
        private string username;      
        private bool isActive;       


        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }


    }

    public class AuthManager
    {
        #region Methods

        public static Administrator Authenticate(string username, string password)
        {
            if (String.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");                
            }

            var encPassword = SecurityTool.Encrypt(password, SecurityTool.CreateDefaultDesEncryptor());

            using (CpContext dbContext = DbFactory.Instance.CreateDataContext<CpContext>())
            {
                try
                {
                    // First throws when no row matches, and the catch turns that into null; any
                    // other failure, such as a database error, also returns null. IsActive is
                    // copied but not checked, so callers must test it themselves.
                    var administrator = dbContext.ByPasses.Where(u => u.Username == username && u.Password == encPassword)
                        .Select(u => new Administrator { Id = u.Id, Username = u.Username, IsActive = u.IsActive }).First();

                    return administrator;
                }
                catch (Exception)
                {
                    return null;
                }
            }

        }

        #endregion
    }
}
