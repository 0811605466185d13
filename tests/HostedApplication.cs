using System;
using System.IO;
using System.Web.Hosting;

namespace Tests
{
    /// <summary>
    /// Creates a test's host object inside a hosted ASP.NET application whose web.config is the
    /// tests' config file: a test that makes an HttpContext does so there, since System.Web then
    /// reads configuration as a site does.
    /// </summary>
    internal static class HostedApplication
    {
        public static T Create<T>() where T : MarshalByRefObject
        {
            string site = Path.Combine(Path.GetTempPath(), "evdelin-hosted-application");
            string bin = Directory.CreateDirectory(Path.Combine(site, "bin")).FullName;
            foreach (string assembly in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(assembly, Path.Combine(bin, Path.GetFileName(assembly)), true);
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, Path.Combine(site, "web.config"), true);
            return (T)ApplicationHost.CreateApplicationHost(typeof(T), "/", site);
        }
    }
}
