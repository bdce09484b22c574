/*
 * Describes one layout element built from a DataColumnInfo, with settable EditorType, Visible and
 * Cancel.
 */
using DevExpress.Data;
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class LayoutElementEventArgs : EventArgs
    {
        public LayoutElementEventArgs(DataColumnInfo dataInfo)
        {
            DataInfo = dataInfo;
        }

        /// <summary>
        /// Reads DataInfo.Name on every call, so it is null while DataInfo is null and follows any
        /// later change to DataInfo.
        /// </summary>
        public string PropertyName => this.DataInfo == null ? null : this.DataInfo.Name;
        public DataColumnInfo DataInfo { get; set; }
        public Type EditorType { get; set; }
        public bool Visible { get; set; }
        public bool Cancel { get; set; }
    }
}
