using ValsaVex.Security.Data;

namespace ValsaVex.Security
{
    /// <summary>
    /// Told by Auditor when a user's login cookie is written or removed.
    /// </summary>
    public interface IUsrCookiesObserver
    {
        void Notify(UsrCookies data);

        void Notify(UsrCookies data, string groupname);
    }
}
