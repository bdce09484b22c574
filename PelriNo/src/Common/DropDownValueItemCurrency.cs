/*
 * Holds one drop-down entry made of a required value and two display texts, one for each column.
 * Only the constructor checks for null; the two display texts may be null, and the public setters
 * skip the check.
 */
using System;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp;

namespace PelriNo.Common
{
    public class DropDownValueItemCurrency
    {
        public DropDownValueItemCurrency(object value, string displayA, string displayB)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            this.Value = value;
            this.DisplayTextfirstCol = displayA;
            this.DisplayTextSecondCol = displayB;
        }

        public object Value { get; set; }

        public string DisplayTextfirstCol { get; set; }

        public string DisplayTextSecondCol { get; set; }
    }

}
