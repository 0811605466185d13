using System.Configuration;

namespace EVDELIN.Reports.Extensions.Security.Authentication
{
    public static class ReportServerUtility
    {
        /// <summary>
        /// The URL of Report Server's web service on the given machine, from the appSettings
        /// pattern "ReportServerUrl", where {0} stands for the machine name.
        /// </summary>
        public static string GetReportServerUrl(string machineName)
        {
            return string.Format(ConfigurationManager.AppSettings["ReportServerUrl"], machineName);
        }
    }
}
