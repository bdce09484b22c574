/*
 * Carries the data source, row and position of a row deletion plus a Cancel flag; Row also has a
 * public setter, so only Position is fixed.
 */
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class RowDeletingEventArgs : EventArgs
    {
        public RowDeletingEventArgs(IDbSetBase datasource, object row, int position)
        {
            Row = row;
            DataSource = datasource;
            Position = position;
        }

        public IDbSetBase DataSource { get; set; }
        public int Position { get; private set; }
        public object Row { get; set; }
        public bool Cancel { get; set; }
    }
}
