// Stand-in for Report Server's web service (Reporting Services is not served): its LogonUser
// operation, doing Report Server's part. It creates the authentication extension as Report Server
// does, asks it to log the user on, and on success issues the forms authentication cookie; on
// failure it answers with a SOAP fault.
using System.Web.Security;
using System.Web.Services;
using System.Web.Services.Protocols;
using EVDELIN.Reports.Extensions.Security.Authentication;

namespace ReportServerStandIn
{
    [WebService(Namespace = ReportServerProxy.ReportingServicesNamespace)]
    public class ReportService2005 : WebService
    {
        [WebMethod]
        public void LogonUser(string userName, string password, string authority)
        {
            AuthenticationExtension extension = new AuthenticationExtension();
            extension.SetConfiguration(null);
            if (!extension.LogonUser(userName, password, authority))
                throw new SoapException("Logon failed for " + userName + ".", SoapException.ClientFaultCode);
            FormsAuthentication.SetAuthCookie(userName, false);
        }
    }
}
