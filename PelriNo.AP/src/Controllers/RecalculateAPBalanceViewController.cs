/*
 * Adds a Recalculate Balance action to root Creditors list views that rewrites each selected
 * supplier's CurrentBalance from the GL. For each selected creditor it uses direct SQL to sum
 * foreign debits minus credits on the creditor's GL account. It then writes the negated figure to
 * the Creditors table, copies it to the in-memory object and refreshes the view. The action needs
 * edit rights on Creditors and asks for confirmation first.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Xpo;
using System.Collections;
using System.Collections.Generic;
using PelriNo.BO.AP;

namespace PelriNo.AP.Controllers
{
    // For more information: https://documentation.devexpress.com/eXpressAppFramework/CustomDocument112621.aspx.

    public class RecalculateAPBalanceViewController : ViewController<ListView>
    {
        private SimpleAction _ActionRecalculateAPBalance;

        public RecalculateAPBalanceViewController()
        {
            this.TargetObjectType = typeof(Creditors);
            TargetViewNesting = Nesting.Root;
            _ActionRecalculateAPBalance = new SimpleAction(this, "Recalculate Supplier's Balance", DevExpress.Persistent.Base.PredefinedCategory.View);
            _ActionRecalculateAPBalance.ImageName = "Action_Calculate";
            _ActionRecalculateAPBalance.Caption = "Recalculate Balance";
            _ActionRecalculateAPBalance.ToolTip = "Recalculate Supplier's Balance";
            _ActionRecalculateAPBalance.ConfirmationMessage = "Selected supplier's balance will be recalculated. Do you want to continue?";
            _ActionRecalculateAPBalance.Execute += _ActionRecalculateAPBalance_Execute;
        }

        protected override void UpdateActionActivity(DevExpress.ExpressApp.Actions.ActionBase action)
        {
            base.UpdateActionActivity(action);
            action.Active.SetItemValue("Has Rights", DataManipulationRight.CanEdit(typeof(Creditors), null, null, null , ObjectSpace));
        }
        private void _ActionRecalculateAPBalance_Execute(object sender, DevExpress.ExpressApp.Actions.SimpleActionExecuteEventArgs e)
        {
            IList objs = View.SelectedObjects;
            // With no selected rows the handler does nothing.
            if (objs.Count > 0)
            {
                // A standalone Session runs the SQL outside the view's object space and is
                // disposed after the loop.
                using (Session vSession = new Session())
                {
                    foreach (object v in objs)
                    {
                        Creditors selectedCreditors = v as Creditors;
                        decimal vCurrentBalance = decimal.Zero;
                        // IsNull wraps each sum, so an account with no matching rows yields 0
                        // rather than NULL. Cancelled rows, post-dated cheque rows and rows with
                        // TransactionTypeId 8 are left out.
                        object result = vSession.ExecuteScalar("Select IsNull(Sum(DebitForeign),0) - IsNull(Sum(CreditForeign),0) From GLTransactions " +
                            "Where GLAccountId = @GLAccountId And IsCancelled = 0 And IsPostDatedCheque = 0 And TransactionTypeId != 8", new string[] { "@GLAccountId" }, new object[] { selectedCreditors.GLAccount.Id });
                        // Any non-decimal scalar leaves the balance at zero.
                        if (result is decimal) vCurrentBalance = (decimal)result;

                        // The stored balance is the negated GL figure: debits of 100 and credits
                        // of 250 give -150, which is saved as 150.
                        vSession.ExecuteNonQuery("Update Creditors Set CurrentBalance = @Bal Where GLAccountId = @GLAccountId", new string[] { "@GLAccountId", "@Bal" }, new object[] { selectedCreditors.GLAccount.Id, -1 * vCurrentBalance });
                        selectedCreditors.CurrentBalance = -1 * vCurrentBalance;
                        View.Refresh();
                    }
                }
            }
            }
    }
}
