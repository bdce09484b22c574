// Stand-in for the vendor's value managers (DevExpress.Persistent.Base): a value kept under a key
// for the running process.
using System.Collections.Concurrent;

namespace DevExpress.Persistent.Base
{
    public interface IValueManager<T>
    {
        T Value { get; set; }
    }

    public class SimpleValueManager<T> : IValueManager<T>
    {
        public T Value { get; set; }
    }

    public static class ValueManager
    {
        private static readonly ConcurrentDictionary<string, object> managers = new ConcurrentDictionary<string, object>();

        /// <summary>The manager of the key, one for the process.</summary>
        public static IValueManager<T> GetValueManager<T>(string key) =>
            (IValueManager<T>)managers.GetOrAdd(key, _ => new SimpleValueManager<T>());
    }
}
