using System.Collections.Generic;

namespace PelriNo.Common.Filtering
{
    /// <summary>
    /// The field filters offered when items are picked for a transfer.
    /// </summary>
    public class FieldFilterInfoCollection : List<IFieldFilterInfo>
    {
    }
}
