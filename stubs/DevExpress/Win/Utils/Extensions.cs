// Stand-in for the vendor's helper extensions (DevExpress.Utils.Extensions): the enumeration helper
// the program's objects and updaters call.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source) action(item);
        }
    }
}
