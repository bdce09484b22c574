/*
 * Pairs a value-type value with its display text for a drop-down list; null and reference-type
 * values are rejected when the item is built.
 */
using System;

namespace PelriNo.Common
{
    public class DropDownValueItem
    {
        public DropDownValueItem(
            object value,
            string display)
        {
            if (null == value)
                throw new ArgumentNullException("value");

            // Boxed values such as an int or an enum pass, while a string is a reference type and
            // throws.
            if (!value.GetType().IsValueType)
                throw new InvalidOperationException("Value must be value type");

            Value = value;
            DisplayText = display;
        }

        public object Value { get; set; }
        public string DisplayText { get; set; }
    }
}
