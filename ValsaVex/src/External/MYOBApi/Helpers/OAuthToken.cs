/*
 * Plain holder for a token response's values, which OAuthInfo reads through its pass-through
 * properties.
 */
namespace ValsaVex.External.MYOBApi.Helpers
{
    public class OAuthToken
    {
        public string AccessToken { get; set; }

        public int ExpiresIn { get; set; }

        public string RefreshToken { get; set; }

        public string TokenType { get; set; }

        public string Scope { get; set; }
    }
}
