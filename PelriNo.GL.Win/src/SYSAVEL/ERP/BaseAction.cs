using System;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using SYSAVEL.ERP.Sys.Utils.Interfaces;

namespace SYSAVEL.ERP
{
    /// <summary>
    /// An action of a form's navigation bar: what it does (Execute), and the right (Read, Write,
    /// Create, Delete, Print) on the form's persistent type that it needs; a null right needs none.
    /// </summary>
    public class BaseAction
    {
        public BaseAction(string rightName, string moduleName, string formName)
            : this(rightName, moduleName, formName, null)
        {
        }

        public BaseAction(string rightName, string moduleName, string formName, EventHandler<ActionExecuteEventArgs> execute)
        {
            RightName = rightName;
            ModuleName = moduleName;
            FormName = formName;
            Execute = execute;
        }

        public string RightName { get; }

        public string ModuleName { get; }

        public string FormName { get; }

        public string Caption { get; set; }

        public Type PersistentType { get; set; }

        public EventHandler<ActionExecuteEventArgs> Execute { get; set; }

        /// <summary>
        /// Runs the action when the user has its right on the persistent type.
        /// </summary>
        public void DoExecute(object sender)
        {
            if (RightName != null && PersistentType != null && !SecuritySystem.IsGranted(new PermissionRequest(null, PersistentType, RightName, null, null)))
            {
                MessageBox.Show(string.Format("You have no {0} right on {1}.", RightName, PersistentType.Name), FormName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Execute?.Invoke(sender, new ActionExecuteEventArgs());
        }
    }
}
