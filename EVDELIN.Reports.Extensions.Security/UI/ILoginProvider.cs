namespace EVDELIN.Reports.Extensions.Security.UI
{
    /// <summary>
    /// Logs an authenticated user on to a report site.
    /// </summary>
    public interface ILoginProvider
    {
        void LoginUser(string username);
    }
}
