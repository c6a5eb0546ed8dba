/*
 * Maps a saved request token (callback URL, consumer key, token, secret and refresh token) to
 * tblXeroRequestToken. Its Save and Delete methods act on the whole table through the
 * ClientContext inherited from DataManager. Both first empty the table with TRUNCATE. Save then
 * inserts this instance, so after a Save the table holds only this row.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.External.Xero.Data
{
    [Table(Name = "tblXeroRequestToken")]
    public class XeroRequestTokens : DataManager
    {
        [Column(Name = "requestTokenID", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int RequestTokenId { get; set; }
        [Column(Name = "callbackURL", DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string CallbackUrl { get; set; }
        [Column(Name = "consumerKey", DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ConsumerKey { get; set; }
        [Column(Name = "token", DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Token { get; set; }
        [Column(Name = "tokenSecret", DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string TokenSecret { get; set; }
        [Column(Name = "refreshToken", DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string RefreshToken { get; set; }

        public void Save()
        {
            var context = ClientContext;
            var tableName = GetType().GetTableName();
            // The table name is wrapped in square brackets. TRUNCATE removes every row in the
            // table, not only the one matching this instance.
            var truncateQuery = string.Format("TRUNCATE TABLE [{0}]", tableName);
            context.ExecuteCommand(truncateQuery);
            // Flushes any changes already pending on the context before this row is queued for
            // insert.
            context.SubmitChanges();
            context.XeroRequestTokens.InsertOnSubmit(this);
            context.SubmitChanges();
        }

        public void Delete()
        {
            var context = ClientContext;
            var tableName = GetType().GetTableName();
            var truncateQuery = string.Format("TRUNCATE TABLE [{0}]", tableName);
            context.ExecuteCommand(truncateQuery);
            // Delete empties the table no matter which instance it is called on.
            context.SubmitChanges();
        }
    }
}
