/*
 * Exposes the XPO collection of DocumentInfo records kept for a document.
 */
using DevExpress.Xpo;
using PelriNo.BO;

namespace PelriNo.Interfaces
{
    public interface IPrintedControl
    {
        XPCollection<DocumentInfo> DocumentInfo { get; }
    }
}
