using System;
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

        public void DoExecute(object sender)
        {
            Execute?.Invoke(sender, new ActionExecuteEventArgs());
        }
    }
}
