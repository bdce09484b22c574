/*
 * Hooks the detail view's object space so that, each time it is about to commit, a derived
 * controller's check of the imported services runs first. The handler is added on activation and
 * removed on deactivation, so it runs only while the view is active.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using PelriNo.Interfaces;

namespace PelriNo.GST.Controllers
{
    /// <summary>
    /// Before a document with imported services is saved, decides whether their journal entry is
    /// posted.
    /// </summary>
    public abstract class ImportedServicePostingViewController : ViewController<DetailView>
    {
        protected ImportedServicePostingViewController()
        {
            TargetObjectType = typeof(IImportedService);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            ObjectSpace.Committing += ObjectSpace_Committing;
        }

        protected override void OnDeactivated()
        {
            ObjectSpace.Committing -= ObjectSpace_Committing;
            base.OnDeactivated();
        }

        private void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            ValidatingImportedServices(e);
        }

        /// <summary>
        /// Derived controllers can set e.Cancel to true to stop the commit.
        /// </summary>
        protected abstract void ValidatingImportedServices(CancelEventArgs e);
    }
}
