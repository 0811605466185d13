/*
 * Reports Services authentication that takes the caller's identity from the current web request
 * and hands principal-name and logon checks to a security provider. The provider is resolved once,
 * in the constructor, and the logon and principal-name calls go through it. GetUserInfo always
 * assigns its identity, even when no request, no user or an exception is present.
 */
using System;
using System.Security.Principal;
using Microsoft.ReportingServices.Interfaces;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using EVDELIN.Framework.Logging;
using EVDELIN.Reports.Extensions.Security.Authorization;

namespace EVDELIN.Reports.Extensions.Security.Authentication
{
    /// <summary>
    /// Implements the Reporting Services <see cref="IAuthenticationExtension"/>
    /// </summary>
    public class AuthenticationExtension : IAuthenticationExtension
    {
        /// <summary>
        /// Set only in the constructor; every validation call depends on it.
        /// </summary>
        private EVDELIN.Reports.Extensions.Security.Authorization.ISecurityProvider securityProvider;


        public AuthenticationExtension()
        {
            securityProvider = ProviderFactory.GetProvider<EVDELIN.Reports.Extensions.Security.Authorization.ISecurityProvider>();
        }

        #region IAuthenticationExtension Members

        /// <summary>
        /// Any failure to read the request user falls back to an unnamed GenericIdentity, so the
        /// caller never receives a null identity.
        /// </summary>
        public void GetUserInfo(out System.Security.Principal.IIdentity userIdentity, out IntPtr userId)
        {
            try
            {
                if ((HttpContext.Current != null) && (HttpContext.Current.User != null))
                {
                    userIdentity = HttpContext.Current.User.Identity;                    
                }
                else
                {
                    userIdentity = new GenericIdentity(string.Empty);
                }
            }
            catch (Exception)
            {
                userIdentity = new GenericIdentity(string.Empty);
            }

            // No native user token is supplied; the pointer is always zero.
            userId = IntPtr.Zero;
        }

        public bool IsValidPrincipalName(string principalName)
        {
            return securityProvider.IsValidPrincipalName(principalName);
        }

        public bool LogonUser(string userName, string password, string authority)
        {

            // The authority is passed through unchanged; DNNSecurityProvider, for example, only
            // checks that the username exists when the authority is "ClientCertificate".
            return securityProvider.IsValidCredentials(userName, password, authority);

        }       

        public string LocalizedName
        {
            get { return null; }
        }

        #endregion IAuthenticationExtension Members

        #region IExtension Members

        /// <summary>
        /// The configuration string is ignored.
        /// </summary>
        public void SetConfiguration(string configuration)
        {
            //we let the web.config configure this extension
        }       

        #endregion IExtension Members


    }
}
