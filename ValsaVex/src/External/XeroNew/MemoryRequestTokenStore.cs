/*
 * Keeps tokens in memory, keyed by UserId. XeroApiHelper passes it to PartnerMvcAuthenticator
 * alongside the database store.
 */
using System.Collections.Generic;
using Xero.Api.Infrastructure.Interfaces;
using Xero.Api.Example.Applications.Partner;
using Xero.Api.Infrastructure.OAuth;

namespace ValsaVex.External.XeroNew
{
    public class MemoryRequestTokenStore : ITokenStore
    {
        /// <summary>
        /// The field is static, so every instance shares one dictionary for the life of the
        /// process, and its contents are lost on restart.
        /// </summary>
        private static readonly IDictionary<string, IToken> _tokens = new System.Collections.Concurrent.ConcurrentDictionary<string, IToken>();

        public IToken Find(string userId)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                return null;
            }

            IToken token;
            _tokens.TryGetValue(userId, out token);

            return token;
        }

        public void Add(IToken token)
        {
            // Adding a token for a UserId that is already present replaces the earlier token.
            _tokens[token.UserId] = token;
        }

        public void Delete(IToken token)
        {
            if (_tokens.ContainsKey(token.UserId))
            {
                _tokens.Remove(token.UserId);
            }
        }
    }
}
