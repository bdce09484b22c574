/*
 * Attribute for fields that stores one TaxType value, set only by its constructor.
 */
using System;
namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class TaxTypeAttribute : Attribute
    {
        public TaxTypeAttribute(TaxType type)
        {
            TaxType = type;
        }
        public TaxType TaxType { get; private set; }
    }
}
