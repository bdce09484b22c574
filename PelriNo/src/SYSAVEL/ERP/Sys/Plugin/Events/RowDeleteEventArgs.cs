/*
 * Carries the data source, the deleted row and its position; Row and Position are fixed at
 * construction, while DataSource can still be reassigned.
 */
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class RowDeleteEventArgs : EventArgs
    {
        public RowDeleteEventArgs(IDbSetBase datasource, object row, int position)
        {
            Row = row;
            Position = position;
            DataSource = datasource;
        }

        public IDbSetBase DataSource { get; set; }
        public int Position { get; private set; }
        public object Row { get; private set; }
    }
}
