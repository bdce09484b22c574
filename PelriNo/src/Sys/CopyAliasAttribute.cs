using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// Name under which the marked class's values are copied to or from another document.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class CopyAliasAttribute : Attribute
    {
        public string Alias { get; private set; }

        public CopyAliasAttribute(string alias)
        {
            Alias = alias;
        }
    }
}
