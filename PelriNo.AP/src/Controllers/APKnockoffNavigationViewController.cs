/*
 * Adds Previous and Next buttons to the batch knockoff detail view that step the knockoff's
 * Creditor through all creditors ordered by CompanyCode. Each click reads the current creditor,
 * queries the object space for the nearest code above or below it and assigns that creditor. With
 * no creditor yet, Next starts at the lowest code and Previous at the highest. At either end the
 * query finds nothing and the creditor is left unchanged.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using System.Linq;

using PelriNo.BO.AP;
using DevExpress.Data.Filtering;

namespace PelriNo.AP.Controllers
{
    public class APKnockoffNavigationViewController : DevExpress.ExpressApp.ViewController<DevExpress.ExpressApp.DetailView>
    {
        private SimpleAction _ActionNextAPKnockoff;
        private SimpleAction _ActionPreviousAPKnockoff;
        public APKnockoffNavigationViewController()
        {
            // The two buttons appear only in detail views of APBatchKnockoff objects.
            TargetObjectType = typeof(APBatchKnockoff);
            //SimpleAction: Previous
            _ActionPreviousAPKnockoff = new SimpleAction(this, "PreviousAPKnockoff", PredefinedCategory.RecordsNavigation);
            _ActionPreviousAPKnockoff.Caption = "Previous";
            _ActionPreviousAPKnockoff.ToolTip = "Previous Supplier";
            _ActionPreviousAPKnockoff.ImageName = "Prev";

            _ActionPreviousAPKnockoff.Execute += _ActionPreviousAPKnockoff_Execute;
            //SimpleAction: Next
            _ActionNextAPKnockoff = new SimpleAction(this, "NextAPKnockoff", PredefinedCategory.RecordsNavigation);
            _ActionNextAPKnockoff.Caption = "Next";
            _ActionNextAPKnockoff.ToolTip = "Next Supplier";
            _ActionNextAPKnockoff.ImageName = "Next";

            _ActionNextAPKnockoff.Execute += _ActionNextAPKnockoff_Execute;
        }
        private void _ActionNextAPKnockoff_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            APBatchKnockoff knockOff = View.CurrentObject as APBatchKnockoff;
            if (knockOff.Creditor == null)
            { //Next button first click, set current to 1st record.
                Creditors first = ObjectSpace.GetObjects<Creditors>().OrderBy(o => o.CompanyCode).FirstOrDefault();
                knockOff.Creditor = first;
            }
            else
            {
                // Only codes strictly greater than the current one are loaded, and the smallest of
                // them is taken. With codes A01, A02 and B10 and A02 selected, Next moves to B10,
                // and a further Next finds nothing and stays on B10.
                CriteriaOperator criteria = CriteriaOperator.Parse(string.Format("CompanyCode > '{0}'", knockOff.Creditor.CompanyCode));
                Creditors nextSupplier = ObjectSpace.GetObjects<Creditors>(criteria).OrderBy(o => o.CompanyCode).FirstOrDefault();

                if (nextSupplier != null)
                {
                    knockOff.Creditor = nextSupplier;
                }
            }
        }
        private void _ActionPreviousAPKnockoff_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            APBatchKnockoff knockOff = View.CurrentObject as APBatchKnockoff;
            if (knockOff.Creditor == null)
            { //Previous button first click, set current to last record.
                Creditors first = ObjectSpace.GetObjects<Creditors>().OrderByDescending(o => o.CompanyCode).FirstOrDefault();
                knockOff.Creditor = first;
            }
            else
            {
                // This mirrors the Next step: codes below the current one are taken largest first,
                // so from A02 Previous goes to A01.
                CriteriaOperator criteria = CriteriaOperator.Parse(string.Format("CompanyCode < '{0}'", knockOff.Creditor.CompanyCode));
                Creditors previousSupplier = ObjectSpace.GetObjects<Creditors>(criteria).OrderByDescending(o => o.CompanyCode).FirstOrDefault();

                if (previousSupplier != null)
                {
                    knockOff.Creditor = previousSupplier;
                }
            }
        }
    }
}
