/*
 * Attribute, once per property and inherited, that holds the names used for an automatic account
 * code: a format-string property, a table and code field, and parent-account and account-name
 * items that default to ControlAccount and CompanyName.
 */
using System;

namespace PelriNo.Common
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class AutoAccountCodeAttribute : Attribute
    {
        public AutoAccountCodeAttribute(string formatStringProperty)
        {
            ParentAccountItem = "ControlAccount";
            AccountNameItem = "CompanyName";
            FormatStringProperty = formatStringProperty;
        }

        public string FormatStringProperty { get; set; }

        public string ParentAccountItem { get; set; }

        public string AccountNameItem { get; set; }

        public string TableName { get; set; }

        public string CodeField { get; set; }
    }
}
