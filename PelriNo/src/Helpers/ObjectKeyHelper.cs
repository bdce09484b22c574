using System;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Tells a document key from a document code given as text.
    /// </summary>
    public static class ObjectKeyHelper
    {
        /// <summary>
        /// The key (a Guid) the text holds; null when the text is not a key, such as a code.
        /// </summary>
        public static object ConvertToKey(string keyOrUniqueCode)
        {
            Guid key;
            if (Guid.TryParse(keyOrUniqueCode, out key))
                return key;
            return null;
        }
    }
}
