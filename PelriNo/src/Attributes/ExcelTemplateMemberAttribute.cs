/*
 * Property-level marker carrying an Excel number format and a column index that stays -1 unless
 * set.
 */
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class ExcelTemplateMemberAttribute : Attribute
    {
        public string NumberFormat { get; set; }
        public int Index { get; set; }
        public ExcelTemplateMemberAttribute() { Index = -1; }

    }
}
