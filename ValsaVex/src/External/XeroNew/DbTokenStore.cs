/*
 * Lets the Xero library keep its access tokens in the database. Each call opens a
 * DbTokenRepository for one key: the group name on lookup, and the token's UserId on add and
 * delete. So the same string, such as "Payroll:T" for a timesheet connection, reaches all three.
 */
using Xero.Api.Infrastructure.Interfaces;
using Xero.Api.Example.Applications.Partner;
using Xero.Api.Infrastructure.OAuth;
using ValsaVex.External.Xero;

namespace ValsaVex.External.XeroNew
{
    public class DbTokenStore : ITokenStore
    {
        public IToken Find(string groupName)
        {
            // A blank name returns null, and so does a group with no stored tokens.
            if (string.IsNullOrWhiteSpace(groupName))
            {
                return null;
            }

            var tokenRepository = new DbTokenRepository(groupName);
            var xeroTokens = tokenRepository.GetXeroTokens();
            
            if (xeroTokens == null)
                return null;

            var appSettings = new Settings();

            return new Token
            {
                UserId = xeroTokens.UserId,
                OrganisationId = xeroTokens.OrganisationId,
                ConsumerKey = xeroTokens.ConsumerKey,
                ConsumerSecret = xeroTokens.ConsumerSecret,
                TokenKey = xeroTokens.TokenKey,
                TokenSecret = xeroTokens.TokenSecret,
                ExpiresAt = xeroTokens.ExpiresAt,
                Session = xeroTokens.Session,
                SessionExpiresAt = xeroTokens.SessionExpiresAt
            };
        }

        public void Add(IToken token)
        {
            var tokenRepository = new DbTokenRepository(token.UserId);
            tokenRepository.SaveXeroTokens(token);
        }

        public void Delete(IToken token)
        {
            var tokenRepository = new DbTokenRepository(token.UserId);
            // Only the token's UserId is used; its other fields do not affect what is deleted.
            tokenRepository.DeleteXeroTokens();
        }
    }
}
