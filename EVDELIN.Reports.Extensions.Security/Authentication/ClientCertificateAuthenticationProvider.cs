using System.Web;

namespace EVDELIN.Reports.Extensions.Security.Authentication
{
    /// <summary>
    /// Identifies the user by the common name of the request's client certificate; IsUIEnabled and
    /// RedirectUrl are set in the Spring configuration.
    /// </summary>
    public class ClientCertificateAuthenticationProvider : IAuthenticationProvider
    {
        public bool IsUIEnabled { get; set; }

        public string RedirectUrl { get; set; }

        public string GetUsername(HttpContext context)
        {
            // Empty when the request has no client certificate, whose Subject is then empty.
            return HttpClientCertificateUtility.GetCommonName(context.Request.ClientCertificate);
        }

        public string GetRedirectUrl(HttpContext context)
        {
            return RedirectUrl;
        }
    }
}
