/*
 * Attribute for classes with an Enabled flag, which the parameterless constructor sets to true. It
 * also has optional ViewId and ActionId strings that stay null unless set as named arguments.
 */
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ProcessCurrentObjectAttribute : Attribute
    {
        public ProcessCurrentObjectAttribute() : this(true) { }
        public ProcessCurrentObjectAttribute(bool enabled)
        {
            this.Enabled = enabled;
        }

        public bool Enabled { get; private set; }
        public string ViewId { get; set; }
        public string ActionId { get; set; }
    }
}
