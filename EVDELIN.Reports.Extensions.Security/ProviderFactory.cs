using Spring.Context.Support;

namespace EVDELIN.Reports.Extensions.Security
{
    /// <summary>
    /// Resolves a provider from the Spring context by the name of its interface, for example
    /// "ISecurityProvider".
    /// </summary>
    public static class ProviderFactory
    {
        public static T GetProvider<T>()
        {
            return (T)ContextRegistry.GetContext().GetObject(typeof(T).Name);
        }
    }
}
