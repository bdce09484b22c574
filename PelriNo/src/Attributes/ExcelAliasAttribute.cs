/*
 * Attributes that describe how a class and its properties map to Excel data: a class marker, a
 * per-property template entry with a number format and an index, and a per-property target name
 * held in MapTo. The summaries require the class marker and the mapping attribute to be paired
 * with the template member attribute.
 */
using DevExpress.ExpressApp.DC;
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class ExcelAliasTemplateMemberAttribute : Attribute
    {
        public string NumberFormat { get; set; }
        public int Index { get; set; }
        /// <summary>
        /// Index stays -1 unless the usage sets it, for example Index = 2.
        /// </summary>
        public ExcelAliasTemplateMemberAttribute() { Index = -1; }

    }
    /// <summary>
    /// MUST BE USED WITH <see cref="ExcelAliasTemplateMemberAttribute"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ExcelAliasClassAttribute : Attribute
    {

    }
    /// <summary>
    /// MUST BE USED WITH <see cref="ExcelAliasTemplateMemberAttribute"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class ExcelMappingAttribute : Attribute
    {
        public string MapTo { get; set; }
            public ExcelMappingAttribute(string mapTo)
        {
            this.MapTo = mapTo;
        }
    }
}
