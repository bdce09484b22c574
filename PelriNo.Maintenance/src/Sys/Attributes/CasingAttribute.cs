using System;
using PelriNo.Sys.Common;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// The character casing that the marked code format member is typed in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CasingAttribute : Attribute
    {
        public CasingAttribute(CharacterCasing casing)
        {
        }
    }
}
