using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The login flows through the sites that stubs/start runs, as a browser with or without a
    /// client certificate goes through them.
    /// </summary>
    public class SiteTests
    {
        private const string Run = "/tmp/evdelin/";
        private const string Https = "https://localhost:8443";
        // The forms authentication cookie: .ASPXAUTH, or .MONOAUTH under Mono.
        private const string FormsCookie = @"Set-Cookie: \.[A-Z]+AUTH=";
        private const string ReportServerLogin = Https + "/ReportServer/EVDELINLogin.aspx?ReturnUrl=";

        [Fact]
        public void ReportManagerLogsACertificateUserOnThroughReportServer()
        {
            string jar = Path.GetTempFileName();
            string page = Curl(Certificate("john") + " -L -c " + jar + " -b " + jar + " " + Https + "/Reports/EVDELINLogin.aspx");
            Assert.Contains("Location: /Reports/", page);
            Assert.Contains("Logged in as John.Smith", page);
        }

        [Fact]
        public void ReportManagerShowsAndLogsTheErrorForAnUnknownUser()
        {
            string page = Curl(Certificate("unknown") + " " + Https + "/Reports/EVDELINLogin.aspx");
            Assert.Contains("Error :System.Web.Services.Protocols.SoapException: Logon failed for Unknown.User.", page);

            using (SqlConnection connection = new SqlConnection("Data Source=127.0.0.1,14330;Initial Catalog=Reports;User ID=sa;Password=sa"))
            {
                SqlCommand command = new SqlCommand("SELECT COUNT(*) FROM Log WHERE Type = 'Fatal' AND Message LIKE @Message", connection);
                command.Parameters.AddWithValue("@Message", "%Logon failed for Unknown.User.%");
                connection.Open();
                Assert.NotEqual(0L, command.ExecuteScalar());
            }
        }

        [Fact]
        public void ReportManagerRedirectsWithoutACertificate()
        {
            Assert.Contains("Location: /ReportServer/EVDELINLogin.aspx\r\n", Curl(Https + "/Reports/EVDELINLogin.aspx"));
        }

        [Fact]
        public void ReportServerFormLogsInOnSubmitWithACertificate()
        {
            string withCertificate = Submit(Certificate("john"));
            Assert.Contains("Location: /ReportServer/\r\n", withCertificate);
            Assert.Matches(FormsCookie, withCertificate);
            // A return address off the site is not followed.
            Assert.Contains("Location: /ReportServer/\r\n", Submit(Certificate("john"), "https%3a%2f%2fexample.org%2f"));

            string without = Submit("");
            Assert.DoesNotMatch(FormsCookie, without);
            Assert.Contains("Invalid username or password.", without);
        }

        [Fact]
        public void WebServiceLogonUserChecksPasswordsThroughMembership()
        {
            string accepted = LogonUser("John.Smith", "john-secret");
            Assert.Contains("LogonUserResponse", accepted);
            Assert.Matches(FormsCookie, accepted);

            string refused = LogonUser("John.Smith", "wrong");
            Assert.Contains("<faultcode>soap:Client</faultcode>", refused);
            Assert.DoesNotMatch(FormsCookie, refused);
        }

        private static string Submit(string certificate, string returnUrl = "%2fReportServer%2f")
        {
            string form = Curl(certificate + " " + ReportServerLogin + returnUrl);
            Assert.Contains("id=\"btnSubmit\"", form);
            string fields = "";
            foreach (Match field in Regex.Matches(form, "name=\"(__[A-Z]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields += " --data-urlencode \"" + field.Groups[1].Value + "=" + field.Groups[2].Value + "\"";
            return Curl(certificate + fields + " --data-urlencode \"btnSubmit=Log in\" " + ReportServerLogin + returnUrl);
        }

        private static string LogonUser(string userName, string password)
        {
            string envelope = "<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body>"
                + "<LogonUser xmlns='http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices'>"
                + "<userName>" + userName + "</userName><password>" + password + "</password><authority></authority></LogonUser></soap:Body></soap:Envelope>";
            return Curl("-H \"Content-Type: text/xml; charset=utf-8\" -H \"SOAPAction: http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices/LogonUser\""
                + " --data \"" + envelope + "\" http://127.0.0.1:8080/ReportServer/ReportService2005.asmx");
        }

        private static string Certificate(string name)
        {
            return "--cert " + Run + "certs/" + name + ".crt --key " + Run + "certs/" + name + ".key";
        }

        private static string Curl(string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("curl", "-s -D - --cacert " + Run + "certs/ca.crt " + arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process curl = Process.Start(start))
            {
                string output = curl.StandardOutput.ReadToEnd();
                curl.WaitForExit();
                return output;
            }
        }
    }
}
