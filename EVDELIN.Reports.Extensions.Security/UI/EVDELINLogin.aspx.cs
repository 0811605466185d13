/*
 * Login page for the report sites, built on two providers resolved in OnInit. On load, the page
 * either shows the form or, when the UI is off, logs the user in straight away. In both paths the
 * authentication provider reads the username from the current request. A non-empty name is passed
 * to the login provider, and the user is then redirected to a local ReturnUrl or the site root.
 * When no name is found, the form path shows a message and the auto path redirects to a URL chosen
 * by the provider.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EVDELIN.Framework.Logging;

namespace EVDELIN.Reports.Extensions.Security.UI
{
    /// <summary>
    /// Login page for the report sites.
    /// </summary>
    public class EVDELINLogin : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected System.Web.UI.WebControls.Panel pnlForm;
        protected System.Web.UI.WebControls.Label lblMessage;
        protected System.Web.UI.WebControls.Button btnSubmit;

        private Authentication.IAuthenticationProvider authenticationProvider;
        private ILoginProvider loginProvider;

        protected override void OnInit(EventArgs e)
        {
            try
            {
                // If resolution fails, the error is logged and the fields stay null. Page_Load
                // then fails inside its own try block and reports the error there.
                loginProvider = ProviderFactory.GetProvider<ILoginProvider>();
                authenticationProvider = ProviderFactory.GetProvider<Reports.Extensions.Security.Authentication.IAuthenticationProvider>();
            }
            catch (Exception ex)
            {
                Log.Fatal(Log.GetSource(), ex.ToString());
            }

            base.OnInit(e);
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                if (authenticationProvider.IsUIEnabled)
                {
                    DisplayLoginForm();                    
                }
                else
                {                    
                    TryAutoLogin();                    
                }
            }
            catch (Exception ex)
            {
                // Response.Redirect ends the response by throwing ThreadAbortException, so that
                // exception is not written out or logged as an error.
                if ( !ex.GetType().Equals( typeof( System.Threading.ThreadAbortException )))
                {
                    Response.Write("Error :" + ex.Message);
                    Log.Fatal(Log.GetSource(), ex.ToString());
                }
            }
        }

        protected void btnSubmit_Click(object sender, System.EventArgs e)
        {
            // The username comes from the provider reading the request, not from any field on this
            // page.
            string username = authenticationProvider.GetUsername(HttpContext.Current);
            if (!string.IsNullOrEmpty(username))
            {
                loginProvider.LoginUser(username);
                RedirectAuthenticatedUser();
            }
            else
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Invalid username or password.";
            }
            
        }

        private void TryAutoLogin()
        {            
            string username = authenticationProvider.GetUsername(HttpContext.Current);
            if (!string.IsNullOrEmpty(username))
            {
                loginProvider.LoginUser(username);
                RedirectAuthenticatedUser();                
            }
            else
            {
                // Used only when the UI is disabled and no username could be found.
                string url = authenticationProvider.GetRedirectUrl(HttpContext.Current);
                Response.Redirect(url);
            }            
        }

        private void RedirectAuthenticatedUser()
        {
            string returnUrl = Request.QueryString["ReturnUrl"];
            // Only a path on this site is followed; any other return address goes to the home page.
            if (returnUrl != null && returnUrl.StartsWith("/") && !returnUrl.StartsWith("//") && !returnUrl.StartsWith("/\\"))
            {
                // A path such as "/Reports/Pages/Folder.aspx" is followed, while "//host/x" or
                // "/\host" falls through to the home page.
                Response.Redirect(returnUrl);                 
            }
            else
            {
                // "~/" resolves to the application root.
                Response.Redirect( "~/" );
            }            
        }

        private void DisplayLoginForm()
        {
            // The form panel is shown only on this path.
            pnlForm.Visible = true;
        }
    }
}
