// Stand-in for the home page of Report Server and Report Manager (Reporting Services is not
// served): as Report Server does on each request, it asks the authentication extension's
// GetUserInfo who the user is, and shows that name.
using System;
using System.Security.Principal;
using System.Web.UI;
using EVDELIN.Reports.Extensions.Security.Authentication;

namespace ReportServerStandIn
{
    public class HomePage : Page
    {
        protected string UserName
        {
            get
            {
                IIdentity identity;
                IntPtr userId;
                new AuthenticationExtension().GetUserInfo(out identity, out userId);
                return identity.Name;
            }
        }
    }
}
