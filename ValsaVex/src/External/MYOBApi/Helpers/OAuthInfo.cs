/*
 * Holds the OAuth endpoints, client key and secret, redirect URI and scope, along with the current
 * token. The read-only properties pass the token's values through and return an empty string while
 * Token is null, so callers can show them without checking.
 */
namespace ValsaVex.External.MYOBApi.Helpers
{
    public class OAuthInfo
    {
        public string AuthorizationUrl { get; set; }

        public string TokenUrl { get; set; }

        public string Key { get; set; }

        public string Secret { get; set; }

        public string RedirectUri { get; set; }

        public string Scope { get; set; }

        public OAuthToken Token { get; set; }

        #region Properties(Token)
        /// <summary>
        /// Reading these properties never touches Token while it is null.
        /// </summary>
        public string AccessToken
        {
            get
            {
                if (Token != null)
                {
                    return Token.AccessToken;
                }

                return string.Empty;
            }
        }

        public string RefreshToken
        {
            get
            {
                if (Token != null)
                {
                    return Token.RefreshToken;
                }

                return string.Empty;
            }
        }

        public string ExpiresIn
        {
            get
            {
                if (Token != null)
                {
                    // The integer is printed with "ms" appended, so 3600 becomes "3600ms".
                    return Token.ExpiresIn.ToString() + "ms";
                }

                return string.Empty;
            }
        }


        public string TokenType
        {
            get
            {
                if (Token != null)
                {
                    return Token.TokenType;
                }

                return string.Empty;
            }
        }

        #endregion
    }
}
