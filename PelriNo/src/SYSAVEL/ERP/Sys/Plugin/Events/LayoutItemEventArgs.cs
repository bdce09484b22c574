/*
 * Carries a layout item, its control and its field name, all exposed read-only over private fields
 * set once by the constructor.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class LayoutItemEventArgs : EventArgs
    {
        private object _item;
        private object _control;
        private string _fieldName;

        public LayoutItemEventArgs(object item, object control, string fieldName)
        {
            _item = item;
            _control = control;
            _fieldName = fieldName;
        }

        public object Item
        {
            get { return _item; }
        }

        public string FieldName
        {
            get { return _fieldName; }
        }

        public object Control
        {
            get { return _control; }
        }
    }
}
