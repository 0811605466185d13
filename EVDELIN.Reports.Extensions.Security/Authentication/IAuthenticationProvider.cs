using System.Web;

namespace EVDELIN.Reports.Extensions.Security.Authentication
{
    /// <summary>
    /// Tells the login page who the user is, whether to show the login form, and where to send a
    /// user it cannot identify.
    /// </summary>
    public interface IAuthenticationProvider
    {
        bool IsUIEnabled { get; }
        string GetUsername(HttpContext context);
        string GetRedirectUrl(HttpContext context);
    }
}
