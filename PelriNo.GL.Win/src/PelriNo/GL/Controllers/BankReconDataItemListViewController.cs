/*
 * Adds an Open Document action to lists of bank reconciliation rows. The action is enabled only
 * with exactly one row selected, and it passes the current row to the subclass to open.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using PelriNo.GL.BO;

namespace PelriNo.GL.Controllers
{
    /// <summary>
    /// Opens what a bank reconciliation line comes from.
    /// </summary>
    public abstract class BankReconDataItemListViewController : ViewController<ListView>
    {
        protected BankReconDataItemListViewController()
        {
            TargetObjectType = typeof(BankReconDataItem);
            var open = new SimpleAction(this, "BankReconOpenSource", PredefinedCategory.View)
            {
                Caption = "Open Document",
                SelectionDependencyType = SelectionDependencyType.RequireSingleObject
            };
            open.Execute += (s, e) => ProcessCurrent((BankReconDataItem)View.CurrentObject);
        }

        /// <summary>
        /// Receives the current row; how its source is opened is left to the subclass.
        /// </summary>
        protected abstract void ProcessCurrent(BankReconDataItem dataItem);
    }
}
