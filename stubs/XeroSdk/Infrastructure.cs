// Stand-in for the Xero API SDK: infrastructure types (tokens, consumer, user, mappers, rate
// limiter, errors) with only the members the ValsaVex library calls. Written from those calls.
using System;
using System.Collections.Generic;
using Xero.Api.Infrastructure.Interfaces;
using Xero.Api.Infrastructure.Model;

namespace Xero.Api.Infrastructure.Interfaces
{
    public interface IToken
    {
        string UserId { get; set; }
        string OrganisationId { get; set; }
        string ConsumerKey { get; set; }
        string ConsumerSecret { get; set; }
        string TokenKey { get; set; }
        string TokenSecret { get; set; }
        DateTime? ExpiresAt { get; set; }
        string Session { get; set; }
        DateTime? SessionExpiresAt { get; set; }
    }

    public interface ITokenStore
    {
        IToken Find(string user);
        void Add(IToken token);
        void Delete(IToken token);
    }

    public interface IConsumer
    {
        string ConsumerKey { get; }
        string ConsumerSecret { get; }
    }

    public interface IUser
    {
        string Name { get; }
    }

    /// <summary>Gives the access token a call is signed with; throws when there is none.</summary>
    public interface IAuthenticator
    {
        IToken GetToken(IConsumer consumer, IUser user);
    }

    /// <summary>The web (redirect) side of the OAuth connection.</summary>
    public interface IMvcAuthenticator
    {
    }

    public interface IJsonObjectMapper
    {
    }

    public interface IXmlObjectMapper
    {
    }

    public interface IRateLimiter
    {
        void WaitUntilLimit();
    }
}

namespace Xero.Api.Infrastructure.OAuth
{
    public class Consumer : IConsumer
    {
        public Consumer(string consumerKey, string consumerSecret)
        {
            ConsumerKey = consumerKey;
            ConsumerSecret = consumerSecret;
        }

        public string ConsumerKey { get; private set; }
        public string ConsumerSecret { get; private set; }
    }

    public class Token : IToken
    {
        public string UserId { get; set; }
        public string OrganisationId { get; set; }
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string TokenKey { get; set; }
        public string TokenSecret { get; set; }
        public DateTime? ExpiresAt { get; set; }
        public string Session { get; set; }
        public DateTime? SessionExpiresAt { get; set; }
    }
}

namespace Xero.Api.Infrastructure.Model
{
    public class ApiUser : IUser
    {
        public string Name { get; set; }
    }

    public class ValidationError
    {
        public string Message { get; set; }
    }
}

namespace Xero.Api.Infrastructure.Exceptions
{
    /// <summary>The document(s) were refused; nothing was saved.</summary>
    public class ValidationException : Exception
    {
        public ValidationException(List<ValidationError> errors)
            : base("A validation exception occurred: " + string.Join("; ", errors.ConvertAll(e => e.Message)))
        {
            ValidationErrors = errors;
        }

        public List<ValidationError> ValidationErrors { get; private set; }
    }

    /// <summary>No valid access token for the organisation (never connected, or the session ended).</summary>
    public class UnauthorizedException : Exception
    {
        public UnauthorizedException(string message) : base(message) { }
    }
}

namespace Xero.Api.Infrastructure.RateLimiter
{
    /// <summary>Allows at most a number of calls per time window, waiting when it is used up.</summary>
    public class RateLimiter : IRateLimiter
    {
        readonly TimeSpan window;
        readonly int calls;
        readonly Queue<DateTime> recent = new Queue<DateTime>();

        public RateLimiter() : this(TimeSpan.FromMinutes(1), 60)
        {
        }

        public RateLimiter(TimeSpan window, int calls)
        {
            this.window = window;
            this.calls = calls;
        }

        public void WaitUntilLimit()
        {
            lock (recent)
            {
                var now = DateTime.UtcNow;
                while (recent.Count > 0 && now - recent.Peek() >= window) recent.Dequeue();
                if (recent.Count >= calls)
                {
                    var wait = window - (now - recent.Peek());
                    if (wait > TimeSpan.Zero) System.Threading.Thread.Sleep(wait);
                    recent.Dequeue();
                }
                recent.Enqueue(DateTime.UtcNow);
            }
        }
    }
}

namespace Xero.Api.Serialization
{
    public class DefaultMapper : IJsonObjectMapper, IXmlObjectMapper
    {
    }
}
