using System;
using System.Net;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace EVDELIN.Reports.Extensions.Security.Authentication
{
    /// <summary>
    /// Client of Report Server's web service for its LogonUser operation.
    /// </summary>
    [WebServiceBinding(Name = "ReportingServiceSoap", Namespace = ReportServerProxy.ReportingServicesNamespace)]
    public class ReportServerProxy : SoapHttpClientProtocol
    {
        public const string ReportingServicesNamespace = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices";

        public ReportServerProxy()
        {
            CookieContainer = new CookieContainer();
        }

        /// <summary>
        /// Logs the user on to Report Server, then hands the cookies it set (its forms
        /// authentication ticket) on to the current response, so that the browser carries them.
        /// </summary>
        [SoapDocumentMethod]
        public void LogonUser(string userName, string password, string authority)
        {
            Invoke("LogonUser", new object[] { userName, password, authority });

            foreach (Cookie cookie in CookieContainer.GetCookies(new Uri(Url)))
            {
                HttpCookie httpCookie = new HttpCookie(cookie.Name, cookie.Value);
                httpCookie.Path = cookie.Path;
                HttpContext.Current.Response.Cookies.Add(httpCookie);
            }
        }
    }
}
