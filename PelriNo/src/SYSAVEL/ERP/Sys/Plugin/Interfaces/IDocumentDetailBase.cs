/*
 * Detail row set that links back to its owning document and lists field names to sum.
 */
using System.Collections.Generic;


namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    public interface IDocumentDetailBase : IDbSetBase, ISupportPosition
    {
        IDocumentBase Document { get; }

        List<string> SumFields { get; }

        void DetachDetails();
    }
}
