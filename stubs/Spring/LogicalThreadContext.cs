// Stand-in for Spring.NET's LogicalThreadContext and HybridContextStorage (Spring.NET is not
// served): named data kept in the current request's HttpContext.Items inside a request, and per
// thread outside one.
using System;
using System.Collections;
using System.Web;

namespace Spring.Threading
{
    public static class LogicalThreadContext
    {
        /// <summary>
        /// Spring starts with a default storage; here the field is null until SetStorage runs.
        /// </summary>
        private static HybridContextStorage storage;

        public static void SetStorage(HybridContextStorage contextStorage)
        {
            storage = contextStorage;
        }

        public static object GetData(string name)
        {
            return storage.GetData(name);
        }

        public static void SetData(string name, object value)
        {
            storage.SetData(name, value);
        }

        public static void FreeNamedDataSlot(string name)
        {
            storage.FreeNamedDataSlot(name);
        }
    }

    public class HybridContextStorage
    {
        [ThreadStatic]
        private static Hashtable threadData;

        private static IDictionary Data
        {
            get
            {
                if (HttpContext.Current != null)
                    return HttpContext.Current.Items;
                // Spring uses CallContext outside a request; this stub uses a per-thread table.
                return threadData ?? (threadData = new Hashtable());
            }
        }

        public object GetData(string name)
        {
            return Data[name];
        }

        public void SetData(string name, object value)
        {
            Data[name] = value;
        }

        public void FreeNamedDataSlot(string name)
        {
            Data.Remove(name);
        }
    }
}
