/*
 * Reports progress for a table and document code; Percentage is fixed by the constructor, while
 * Exception is not set there and stays null until assigned.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events.DataObjectEvent
{
    public class ProgressChangedEventArgs : EventArgs
    {
        int _percentage;
        /// <summary>
        /// Arguments come in the order percentage, table name, document code.
        /// </summary>
        public ProgressChangedEventArgs(int percentage, string tableName, string documentCode)
        {
            _percentage = percentage;
            DocumentCode = documentCode;
            TableName = tableName;
        }

        public string TableName { get; set; }
        public string DocumentCode { get; set; }
        public Exception Exception { get; set; }
        public int Percentage
        {
            get { return _percentage; }
        }
    }
}
