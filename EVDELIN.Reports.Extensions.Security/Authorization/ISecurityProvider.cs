namespace EVDELIN.Reports.Extensions.Security.Authorization
{
    /// <summary>
    /// Answers the authentication extension's questions about users and roles.
    /// </summary>
    public interface ISecurityProvider
    {
        bool IsValidPrincipalName(string principalName);
        bool IsValidCredentials(string userName, string password, string authority);
    }
}
