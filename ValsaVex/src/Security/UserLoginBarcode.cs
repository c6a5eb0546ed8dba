/*
 * Builds and checks login barcodes made of the company id, a delimiter, a slice of a hash of the
 * company password, a delimiter and the user id, with the total length fixed by Length. ToString
 * fills in missing company or user details from the database before formatting. Parse(string)
 * splits a scanned barcode into the two ids, rebuilds the barcode from them and accepts it only
 * when the rebuilt text equals the input. Parse(User) just wraps an existing user and its company.
 */
using ValsaVex.Db;
using System;
using System.Text;

namespace ValsaVex.Security
{
    public class UserLoginBarcode
    {
        public const int DefaultLength = 15;

        public const string DefaultDelimiter = "$";

        /// <summary>
        /// Null means unset, so the properties fall back to the defaults.
        /// </summary>
        private string delimiter = null;
        private int? length = null;

        public Company Company { get; set; }

        public User User { get; set; }

        public string Delimiter
        {
            get
            {
                if (this.delimiter == null)
                {
                    return DefaultDelimiter;
                }
                return this.delimiter;
            }
            set
            {
                this.delimiter = value;
            }
        }

        public int Length
        {
            get
            {
                if (!this.length.HasValue)
                {
                    return DefaultLength;
                }
                return this.length.Value;
            }
            set
            {
                this.length = value;
            }
        }

        /// <summary>
        /// If any needed field is missing, the data is reloaded first. part holds both delimiters
        /// around the ids, so mid is exactly the room left for the hash. Example: company 12, user
        /// 345, delimiter "$" and length 15 give part "12$$345" of 7 characters, so mid is 8 and
        /// the result is "12$" plus the first 8 hash characters plus "$345", 15 characters in all.
        /// </summary>
        public override string ToString()
        {
            if (this.Company == null || this.Company.Id <= 0 ||
                string.IsNullOrEmpty(this.Company.Code) || string.IsNullOrEmpty(this.Company.Password) ||
                this.User == null || this.User.Id <= 0 ||
                string.IsNullOrEmpty(this.User.Username) || string.IsNullOrEmpty(this.User.Password))
            {
                this.LoadData();
            }

            string part = string.Format("{1}{0}{0}{2}", this.Delimiter, this.Company.Id, this.User.Id);
            string hash = Hash(this.Company.Password);
            int mid = this.Length - part.Length;
            string middle = hash.Substring(0, mid);
            return string.Format("{1}{0}{2}{0}{3}", this.Delimiter, this.Company.Id, middle, this.User.Id);
        }

        /// <summary>
        /// Hashes the ASCII bytes of the text with SHA-512, turns the hash back into a string
        /// through ASCII, and appends each character's code as uppercase hex without padding, so
        /// the length of the result depends on the character values.
        /// </summary>
        private static string Hash(string text)
        {
            var asciiBytes = System.Text.ASCIIEncoding.ASCII.GetBytes(text);
            var sha = new System.Security.Cryptography.SHA512Managed();
            var hash = sha.ComputeHash(asciiBytes);
            var decAscii = System.Text.ASCIIEncoding.ASCII.GetString(hash);
            string hex = string.Empty;
            int length = decAscii.Length;
            for (int i = 0; i < length; i++)
            {
                char code = decAscii[i];
                hex += "" + System.Convert.ToInt32(code).ToString("X");
            }
            return hex;
        }

        /// <summary>
        /// Reloads the company by id when the id is positive, otherwise by code, then reads the
        /// user by id or else by username. The client connection name is switched to the company
        /// code before the UserList is constructed, because its data context is created in the
        /// constructor. The finally block restores the previous name even when a lookup throws.
        /// </summary>
        private void LoadData()
        {
            int cId = this.Company.Id;
            string cCode = this.Company.Code;
            bool hasCId = cId > 0;
            bool hasCCode = !string.IsNullOrEmpty(cCode);

            var cList = new CompanyList();
            if (hasCId)
            {
                this.Company = cList.GetById(cId);
            }
            else if (hasCCode)
            {
                this.Company = cList.GetByCode(cCode);
            }


            string clientConnectionName = DbFactory.Instance.ClientConnectionName;
            DbFactory.Instance.ClientConnectionName = this.Company.Code;
            try
            {
                int uId = this.User.Id;
                string uUsername = this.User.Username;
                bool hasUId = uId > 0;
                bool hasUUsername = !string.IsNullOrEmpty(uUsername);

                var uList = new UserList();
                if (hasUId)
                {
                    this.User = uList.GetById(uId);
                }
                else if (hasUUsername)
                {
                    this.User = uList.GetByUsername(uUsername);
                }
            }
            finally
            {
                DbFactory.Instance.ClientConnectionName = clientConnectionName;
            }
        }

        /// <summary>
        /// Does no database work. The checks ensure that ToString has a username and a company code
        /// to look up by when ids are missing.
        /// </summary>
        public static UserLoginBarcode Parse(User user)
        {
            user.ThrowIfNull<ArgumentNullException>("user");
            user.Username.ThrowIfNullOrEmpty<ArgumentException>("username is null or empty");
            user.Company.ThrowIfNull<ArgumentNullException>("user.Company");
            user.Company.Code.ThrowIfNullOrEmpty<ArgumentException>("company login code is null or empty");

            UserLoginBarcode bar = new UserLoginBarcode();
            bar.User = user;
            bar.Company = user.Company;
            return bar;
        }

        /// <summary>
        /// Accepts only text that splits on the delimiter into exactly three parts, with integer
        /// ids first and last and a middle that ToString reproduces. Because the new object holds
        /// only ids, ToString runs LoadData, so a valid parse also loads the company and the user.
        /// Any failure inside, including a failed lookup or a mismatch, surfaces as the same "not a
        /// valid barcode" ArgumentException.
        /// </summary>
        public static UserLoginBarcode Parse(string barcode,
            string delimiter = DefaultDelimiter, int length = DefaultLength)
        {
            barcode.ThrowIfNullOrEmpty<ArgumentException>("barcode is null or empty");
            delimiter.ThrowIfNullOrEmpty<ArgumentException>("delimited is null or empty");

            int cId, uId;
            ArgumentException notvalidbarcodeException = new ArgumentException("not a valid barcode");
            string[] parts = barcode.Split(new string[] { delimiter }, StringSplitOptions.None);
            if (parts == null || parts.Length != 3)
            {
                throw notvalidbarcodeException;
            }

            try
            {
                cId = int.Parse(parts[0]);
                uId = int.Parse(parts[2]);

                var bar = new UserLoginBarcode();

                bar.User = new User();
                bar.User.Id = uId;

                bar.Company = new Company();
                bar.Company.Id = cId;
                bar.Delimiter = delimiter;
                bar.Length = length;

                if (bar.ToString() != barcode)
                {
                    throw notvalidbarcodeException;
                }
                return bar;
            }
            catch (Exception)
            {
                throw notvalidbarcodeException;
            }
        }
    }
}
