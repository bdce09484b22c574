/*
 * Exposes a transaction form's object space, controllers, grid and layout objects, and the
 * document it edits, typed as IDocumentBase.
 */
using DevExpress.ExpressApp;
using System.Collections;

namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    public interface ITransactionBaseForm
    {
        IObjectSpace ObjectSpace { get; }
        IList Controllers { get; }
        object MasterGridView { get; }
        object HeaderLayout { get; }
        object DetailGridView { get; }

        IDocumentBase DataSource { get; }
    }
}
