/*
 * Property-level attribute, at most one per property, that records a
 * PelriNo.Common.ColumnFixedStyle value for that property's column; the value is set once in the
 * constructor and read through FixedStyle.
 */
using DevExpress.Utils;
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ColumnFixedStyleAttribute : Attribute
    {
        private PelriNo.Common.ColumnFixedStyle _FixedStyle;

        public ColumnFixedStyleAttribute(PelriNo.Common.ColumnFixedStyle fixedStyle)
        {
            this._FixedStyle =  fixedStyle;
        }
     

        public PelriNo.Common.ColumnFixedStyle FixedStyle
        {
            get
            {
                return this._FixedStyle;
            }
        }
    
    }
}
