using EVDELIN.Reports.Extensions.Security.Authentication;

namespace EVDELIN.Reports.Extensions.Security.UI
{
    /// <summary>
    /// Handles the login process for users of Report Manager
    /// (logs on to the Report Server web service)
    /// </summary>
    public class ReportManagerLoginProvider : ILoginProvider
    {
        public void LoginUser(string username)
        {
            ReportServerProxy proxy = new ReportServerProxy();
            proxy.Url = ReportServerUtility.GetReportServerUrl("localhost");
            // This logs on to the local Report Server web service with the ClientCertificate
            // authority, which sends no password.
            proxy.LogonUser(username, string.Empty, "ClientCertificate");
        }
    }
}
