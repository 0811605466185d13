using System.Web.Security;

namespace EVDELIN.Reports.Extensions.Security.UI
{
    /// <summary>
    /// Handles the login process for users of Report Server
    /// </summary>
    public class ReportServerLoginProvider : ILoginProvider
    {
        public void LoginUser(string username)
        {
            // Passing false makes the forms cookie session-only, not persistent.
            FormsAuthentication.SetAuthCookie(username, false);
        }
    }
}
