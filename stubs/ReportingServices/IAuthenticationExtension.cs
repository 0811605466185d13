// Stand-in for Reporting Services' Microsoft.ReportingServices.Interfaces assembly, which is not
// served: only the two interfaces that AuthenticationExtension implements.
using System;
using System.Security.Principal;

namespace Microsoft.ReportingServices.Interfaces
{
    public interface IExtension
    {
        string LocalizedName { get; }
        void SetConfiguration(string configuration);
    }

    public interface IAuthenticationExtension : IExtension
    {
        void GetUserInfo(out IIdentity userIdentity, out IntPtr userId);
        bool IsValidPrincipalName(string principalName);
        bool LogonUser(string userName, string password, string authority);
    }
}
