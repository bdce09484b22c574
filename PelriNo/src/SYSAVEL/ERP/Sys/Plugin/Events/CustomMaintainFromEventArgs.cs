/*
 * Plain holder, not derived from EventArgs, whose assembly name, type name and form Type are empty
 * until assigned.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class CustomMaintainFromEventArgs
    {
        public string AssemblyName { get; set; }
        public string TypeFullName { get; set; }
        public Type FormType { get; set; }
    }
}
