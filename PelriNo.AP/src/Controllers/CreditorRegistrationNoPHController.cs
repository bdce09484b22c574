/*
 * For installations with country code PH only, gives the creditor detail view's RegistrationNo
 * field an edit mask that groups input into three blocks of three, separated by hyphens.
 */
using DevExpress.ExpressApp;
using PelriNo.BO.AP;
using PelriNo.Common;
using PelriNo.Sys;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo;

namespace PelriNo.AP.Controllers
{
    public class CreditorRegistrationNoPHController : ViewController<DetailView>
    {
        public CreditorRegistrationNoPHController()
        {
            TargetObjectType = typeof(PelriNo.BO.AP.Creditors);
        }
        protected override void OnActivated()
        {
            if (PelriNo.Sys.GlobalData.CountryCode != "PH" || View == null)
                return;

            PropertyEditor editorregistrationNO = View.FindItem("RegistrationNo") as PropertyEditor;
            editorregistrationNO.EditMask = "###-###-###";

            base.OnActivated();
        } 
    }
}
