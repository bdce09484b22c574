/*
 * Two independent property-level attributes, each allowed once per property, that carry a
 * DevExpress horizontal alignment: one named for the column, one for its cells. Each stores the
 * value passed to its constructor and exposes it read-only through HorzA, so a property may carry
 * either, both or neither.
 */
using DevExpress.Utils;
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ColumnHAlignmentAttribute : Attribute
    {
        private DevExpress.Utils.HorzAlignment _HorzA;

        public ColumnHAlignmentAttribute(DevExpress.Utils.HorzAlignment horzA)
        {
            this._HorzA = horzA;
        }
     

        public DevExpress.Utils.HorzAlignment HorzA
        {
            get
            {
                return this._HorzA;
            }
        }
    
    }

    /// <summary>
    /// Same shape as ColumnHAlignmentAttribute; setting one of the two does not imply the other.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class CellHAlignmentAttribute : Attribute
    {
        private DevExpress.Utils.HorzAlignment _HorzA;

        public CellHAlignmentAttribute(DevExpress.Utils.HorzAlignment horzA)
        {
            this._HorzA = horzA;
        }


        public DevExpress.Utils.HorzAlignment HorzA
        {
            get
            {
                return this._HorzA;
            }
        }

    }
}
