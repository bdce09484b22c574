/*
 * Hooks the object space's Committing event for detail views of IDocBase documents. Before each
 * commit, it finds the DocumentInfo whose DocumentId equals the document's Id, or creates one, and
 * passes the document to TrackDocumentModification. The handler is added on activation and removed
 * on deactivation.
 */
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using PelriNo.BO;
using System.ComponentModel;

namespace PelriNo.Accounting.Controllers
{
    public class DocumentUserInfoController : ViewController<DetailView>
    {
        public DocumentUserInfoController()
        {
            TargetObjectType = typeof(IDocBase);
        }

        protected override void OnActivated()
        {
            ObjectSpace.Committing += ObjectSpace_Committing;
            base.OnActivated();
        }

        void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            var os = sender as IObjectSpace;
            // A document being deleted gets no tracking record.
            if (os.IsDeletedObject(View.CurrentObject)) return;

                var cO = View.CurrentObject as IDocBase;
                if (cO != null)
                {
                    var documentInfo = os.FindObject<PelriNo.BO.DocumentInfo>(new BinaryOperator("DocumentId", cO.Id));
                    // The record is created in the object space that is committing, so the commit
                    // in progress includes it.
                    if (documentInfo == null) documentInfo = os.CreateObject<PelriNo.BO.DocumentInfo>();
                    documentInfo.TrackDocumentModification(cO);
                }
        }

        protected override void OnDeactivated()
        {
            ObjectSpace.Committing -= ObjectSpace_Committing;
            base.OnDeactivated();
        }
    }
}
