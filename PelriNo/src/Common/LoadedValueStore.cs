/*
 * Keeps property values in a dictionary keyed by name, so callers can ask whether a property was
 * loaded and read it back typed.
 */
using System.Collections.Generic;

namespace PelriNo.Common
{
    public class LoadedValueStore
    {
        private readonly Dictionary<string, object> _loadedValues = new Dictionary<string, object>();

        public void Clear()
        {
            _loadedValues.Clear();
        }

        public bool IsPropertyLoaded(string propertyName)
        {
            return _loadedValues.ContainsKey(propertyName);
        }

        public T GetPropertyValue<T>(string propertyName)
        {
            object valueObj = null;
            if (_loadedValues.ContainsKey(propertyName))
                valueObj = _loadedValues[propertyName];

            // A missing key or a stored null gives default(T), for example 0 for int. A stored
            // value of another type makes the cast throw InvalidCastException.
            return (valueObj != null) ? (T)valueObj : default(T);
        }

        public void SetPropertyValue<T>(string propertyName, T propertyValue)
        {
            _loadedValues[propertyName] = propertyValue;
        }
    }
}
