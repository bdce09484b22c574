/*
 * Attribute that carries one boolean, fixed by its constructor and read back through Value.
 */
using System;

namespace PelriNo.Common
{
    public class IsOutputTaxAttribute : Attribute
    {
        readonly bool value;

        public IsOutputTaxAttribute(bool value)
        {
            this.value = value;
        }

        public bool Value
        {
            get { return value; }
        }
    }
}
