/*
 * Attribute for properties that holds one integer, set in the constructor. At most one can be
 * applied to a property.
 */
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class IncrementalSearchIndex : Attribute
    {
        int _Index;

        public IncrementalSearchIndex(int index)
        {
            this._Index = index;
        }

        public int Index
        {
            get { return _Index; }
        }
    }
}
