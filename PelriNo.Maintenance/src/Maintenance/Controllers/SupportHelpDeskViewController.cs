/*
 * Adds a Help Desk action to the main window. Running it hands a fixed web address to
 * Process.Start, which opens it with the system's default handler.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Data.Filtering;
using System.Diagnostics;

namespace PelriNo.Maintenance.Controllers
{
    public class SupportHelpDeskViewController : WindowController
    {
        private SimpleAction _ActionHelpDesk;

        public SupportHelpDeskViewController()
        {
            TargetWindowType = WindowType.Main;
            _ActionHelpDesk = new SimpleAction(this, "Help Desk", PredefinedCategory.View) {ImageName = "BO_Position" };
            _ActionHelpDesk.Execute += _ActionHelpDesk_Execute;
        }

        private void _ActionHelpDesk_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // Nothing is awaited or checked; if no handler can start, Process.Start throws from
            // this handler.
            Process.Start("https://support.helpdesk.example/support/home");
        }
    }
}
