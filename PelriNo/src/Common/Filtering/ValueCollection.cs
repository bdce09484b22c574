using System.Collections.Generic;

namespace PelriNo.Common.Filtering
{
    /// <summary>
    /// The values picked in a field filter.
    /// </summary>
    public class ValueCollection : List<object>
    {
    }
}
