/*
 * Property-level attribute, one per property, that holds another member's name as an unchecked
 * string, readable through MemberName.
 */
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ObjectMemberAttribute : System.Attribute
    {
        private readonly string _memberName;
        public ObjectMemberAttribute(string memberName)
        {
            this._memberName = memberName;
        }

        public string MemberName { get { return _memberName; } }
    }
}
