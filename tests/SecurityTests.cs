using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using EVDELIN.Reports.Extensions.Security;
using EVDELIN.Reports.Extensions.Security.Authentication;
using EVDELIN.Reports.Extensions.Security.Authorization;
using Xunit;

namespace Tests
{
    public class SecurityTests
    {
        [Fact]
        public void AuthenticationExtensionChecksPrincipalsAndLogsOnCertificateUsers()
        {
            AuthenticationExtension extension = new AuthenticationExtension();
            extension.SetConfiguration(null);

            Assert.True(extension.IsValidPrincipalName("Everyone"));
            Assert.True(extension.IsValidPrincipalName("1.Report Readers"));
            Assert.True(extension.IsValidPrincipalName("jane.doe"));
            Assert.False(extension.IsValidPrincipalName("Report Readers"));
            Assert.True(extension.LogonUser("John.Smith", null, "ClientCertificate"));
            Assert.False(extension.LogonUser("Nobody", null, "ClientCertificate"));
        }

        [Fact]
        public void GetUserInfoNamesTheRequestsUser()
        {
            Assert.Equal(new[] { "", "John.Smith" }, HostedApplication.Create<InRequest>().UserNames());
        }

        [Fact]
        public void DnnSecurityProviderListsCurrentRolesAndSuperUsers()
        {
            DNNSecurityProvider provider = (DNNSecurityProvider)ProviderFactory.GetProvider<ISecurityProvider>();
            Assert.Equal(new[] { "0.Registered Users", "1.Registered Users", "Everyone" }, provider.ListRoles("John.Smith"));
            Assert.Equal(new[] { "Everyone" }, provider.ListRoles("Jane.Doe"));
            Assert.Equal(new[] { "host" }, provider.ListAdministrators());
        }

        [Fact]
        public void HttpClientCertificateUtilityReadsNamesFromTheSubject()
        {
            Assert.Equal(new[] { "John.Smith", "John", "Smith", "", "" }, HostedApplication.Create<InRequest>().CertificateNames());
        }

        public class InRequest : MarshalByRefObject
        {
            public string[] UserNames()
            {
                AuthenticationExtension extension = new AuthenticationExtension();
                IIdentity outside;
                IIdentity inside;
                IntPtr userId;
                extension.GetUserInfo(out outside, out userId);

                HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
                HttpContext.Current.User = new GenericPrincipal(new GenericIdentity("John.Smith"), null);
                extension.GetUserInfo(out inside, out userId);
                return new[] { outside.Name, inside.Name };
            }

            public string[] CertificateNames()
            {
                HttpClientCertificate certificate = new HttpContext(new CertificateRequest("CN=John.Smith,O=Org")).Request.ClientCertificate;
                HttpClientCertificate noName = new HttpContext(new CertificateRequest("O=Org")).Request.ClientCertificate;
                return new[]
                {
                    HttpClientCertificateUtility.GetCommonName(certificate),
                    HttpClientCertificateUtility.GetFirstName(certificate),
                    HttpClientCertificateUtility.GetLastName(certificate),
                    HttpClientCertificateUtility.GetCommonName(noName),
                    HttpClientCertificateUtility.GetLastName(noName),
                };
            }
        }

        private class CertificateRequest : SimpleWorkerRequest
        {
            private readonly string subject;

            public CertificateRequest(string subject) : base("Default.aspx", "", TextWriter.Null)
            {
                this.subject = subject;
            }

            public override string GetServerVariable(string name)
            {
                return name == "CERT_FLAGS" ? "1" : name == "CERT_SUBJECT" ? subject : base.GetServerVariable(name);
            }
        }
    }
}
