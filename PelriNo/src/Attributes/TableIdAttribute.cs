/*
 * Attribute that stores one TableType value. No AttributeUsage is declared, so the defaults apply:
 * any target, and a single instance per target.
 */
using System;
using PelriNo.Common;

namespace PelriNo.Attributes
{
    public class TableIdAttribute: System.Attribute
    {
        TableType _TableType;

        public TableIdAttribute(TableType tableType)
        {
          this._TableType  = tableType ;
        }

        public TableType TableType
        {
            get { return _TableType; }
        }
    }
}
