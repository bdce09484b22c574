/*
 * Attribute, once per property and inherited, that holds document-code settings: table, code,
 * date, counter, project, cost-centre and location field names, a format table type and target
 * criteria. Nothing is defaulted.
 */
using System;

namespace PelriNo.Common
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class AutoDocCodeAttribute : Attribute
    {
        public string TableName { get; set; }

        public string DateField { get; set; }

        public string CodeField { get; set; }

        public string ProjectField { get; set; }

        public string CostCentreField { get; set; }

        public string LocationField { get; set; }

        public string CounterField { get; set; }

        public TableType FormatTableType { get; set; }

        public string TargetCriteria { get; set; }
    }
}
