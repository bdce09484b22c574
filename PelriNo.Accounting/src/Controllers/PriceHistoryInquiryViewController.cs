/*
 * Adds an Inquiry button to the views toolbar for objects implementing IPriceHistoryInquiry.
 * Pressing it calls that object's own Inquiry method.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using PelriNo.Interfaces;
using PelriNo.BO;

namespace PelriNo.Accounting.Controllers
{
    public class PriceHistoryInquiryViewController : ViewController
    {
        private SimpleAction _ActionAPPriceHistoryInquiry;

        public PriceHistoryInquiryViewController()
        {
            TargetObjectType = typeof(IPriceHistoryInquiry);
            _ActionAPPriceHistoryInquiry = new SimpleAction(this, "PriceHistoryInquiry", PredefinedCategory.ViewsToolBar);
            _ActionAPPriceHistoryInquiry.Caption = "Inquiry";
            // The action is enabled only when exactly one object is selected, so e.CurrentObject
            // in Execute is that single object.
            _ActionAPPriceHistoryInquiry.SelectionDependencyType = SelectionDependencyType.RequireSingleObject;
            _ActionAPPriceHistoryInquiry.Execute += new SimpleActionExecuteEventHandler(_ActionAPPriceHistoryInquiry_Execute);
        }

        void _ActionAPPriceHistoryInquiry_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            IPriceHistoryInquiry priceHistoryInquiry = e.CurrentObject as IPriceHistoryInquiry;
            // A current object that does not implement the interface is ignored.
            if (priceHistoryInquiry != null)
            {
                priceHistoryInquiry.Inquiry();
            }
        }

        /// <summary>
        /// Gives outside code access to the action instance created in the constructor.
        /// </summary>
        public DevExpress.ExpressApp.Actions.SimpleAction ActionAPPriceHistoryInquiry
        {
            get { return _ActionAPPriceHistoryInquiry; }
        }
    }
}
