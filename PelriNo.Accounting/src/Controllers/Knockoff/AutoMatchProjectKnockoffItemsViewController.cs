/*
 * Adds Auto Match and Clear Match popup actions to PayForProject detail views. Auto Match asks the
 * current object to spread its unmatched amount across items, and Clear Match asks it to unmatch
 * everything. Each then refreshes the view so the changed items show.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using PelriNo.Common;

namespace PelriNo.Accounting.Controllers.Knockoff
{
    public class AutoMatchProjectKnockoffItemsViewController : ViewController<DetailView>
    {
        SimpleAction _ActionAutoMatch;
        SimpleAction _ActionClearMatch;

        public AutoMatchProjectKnockoffItemsViewController() : base()
        {
            this.TargetObjectType = typeof(PayForProject);

            // The id strings name the actions in the model; the captions are what users see.
            this._ActionAutoMatch = new SimpleAction(this, "Auto Match Project", PredefinedCategory.PopupActions)
            {
                Caption = "Auto Match",
                ToolTip = "Auto match unmatched amount to all items"
            };
            _ActionAutoMatch.Execute += _ActionAutoMatch_Execute;

            this._ActionClearMatch = new SimpleAction(this, "Clear Match Project", PredefinedCategory.PopupActions)
            {
                Caption = "Clear Match",
                ToolTip = "Clear all matched items"
            };
            _ActionClearMatch.Execute += _ActionClearMatch_Execute;

        }



        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void OnActivated()
        {

            base.OnActivated();

        }



        private void _ActionClearMatch_Execute(object sender, SimpleActionExecuteEventArgs e)
        {

            if (View.CurrentObject is PayForProject obj)
            {
                obj.UnmatchedAll();
            }

            // The refresh runs even when the current object is not a PayForProject.
            View.Refresh();
        }

        private void _ActionAutoMatch_Execute(object sender, SimpleActionExecuteEventArgs e)
        {

            // MatchItems repeats the type test itself, so this check only decides whether to call
            // it.
            if (View.CurrentObject is PayForProject obj)
                MatchItems();


        }

        private void MatchItems()
        {

            if (View.CurrentObject is PayForProject obj)
            {
                obj.AutoMatch();
            }

            View.Refresh();
        }

        /// <summary>
        /// Exposes the Auto Match action to code outside this controller.
        /// </summary>
        public SimpleAction ActionAutoMatch { get => _ActionAutoMatch; }
    }
}
