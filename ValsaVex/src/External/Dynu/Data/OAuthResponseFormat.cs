namespace ValsaVex.External.Dynu.Data
{
    /// <summary>
    /// Token details returned by the OAuth request
    /// </summary>
    public class OAuthResponseFormat
    {
        /// <summary>
        /// Filled by field name from the token response; ExpiresIn is kept as text.
        /// </summary>
        public object Roles;
        public string Scope = "";
        public string AccessToken = "";
        public string TokenType = "";
        public string ExpiresIn = "";
    }
}
