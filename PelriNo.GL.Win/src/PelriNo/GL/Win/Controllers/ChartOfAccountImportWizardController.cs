/*
 * Adds an "Import from..." action to chart-of-account tree list views at any nesting level. The
 * action loads GL accounts from Excel through the import wizard. Execute opens a separate object
 * space for GLAccount and shows the wizard modally. It then refreshes the list view and its object
 * space so the imported accounts appear.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using System.Linq;
using System.Windows.Forms;
using PelriNo.BO.GL;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp.Xpo;
using PelriNo.ImportExport.Win.Wizard;
using static PelriNo.ImportExport.Win.Wizard.ExcelmportWizard;
using ListView = DevExpress.ExpressApp.ListView;

namespace PelriNo.GL.Win.Controllers
{
    public class ChartOfAccountImportWizardController : ViewController<ListView>
    {
        private SimpleAction _ImportChartOfAccountAction;
        public ChartOfAccountImportWizardController()
        {
            TargetViewNesting = Nesting.Any;
            this.TargetObjectType = typeof(PelriNo.BO.GL.ChartOfAccountTreeDataItem);
            // The action is registered in the "Export" category under the id
            // "ImportChartOfAccount".
            _ImportChartOfAccountAction = new SimpleAction(this, "ImportChartOfAccount", "Export");
            this._ImportChartOfAccountAction.Caption = "Import from...";
            this._ImportChartOfAccountAction.ImageName = "Import";
            _ImportChartOfAccountAction.Execute += new SimpleActionExecuteEventHandler(
this.ImportAction_Execute);
        }


        void ImportAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // The wizard works in its own object space, not in the list view's.
            IObjectSpace objectSpace = Application.CreateObjectSpace(typeof(GLAccount));
            ShowWizard(objectSpace);
            // ShowDialog blocks until the wizard closes, so both refreshes run after the import is
            // done.
            View.Refresh();
            View.ObjectSpace.Refresh();
        }
        /// <summary>
        /// The object space passed in must be an XPObjectSpace, because it is cast to one for the
        /// wizard.
        /// </summary>
        public void ShowWizard(IObjectSpace objectSpace)
        {
            ITypeInfo tInfo = XafTypesInfo.Instance.FindTypeInfo(typeof(GLAccount));

            ExcelmportWizard wizard = new ExcelmportWizard((XPObjectSpace)objectSpace, tInfo, Application, null);
            wizard.BatchCommitCount = 0;            
            wizard.ShowDialog();
            
        }

        public SimpleAction ImportChartOfAccountAction
        {
            get { return _ImportChartOfAccountAction; }
        }
    }
}
