using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// Pairs the marked member with the member of another document it is copied to or from.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class CopyMemberAliasAttribute : Attribute
    {
        public string MemberName { get; private set; }

        public string Alias { get; private set; }

        public CopyMemberAliasAttribute(string memberName, string alias)
        {
            MemberName = memberName;
            Alias = alias;
        }
    }
}
