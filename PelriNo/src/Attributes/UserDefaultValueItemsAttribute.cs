/*
 * Has the same shape as UserDefaultValueAttribute: a members string and a type string, repeatable
 * on one class. It is a separate type, so lookups by type keep the two apart.
 */
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class UserDefaultValueItemsAttribute : Attribute
    {
        public string Members { get; }
        public string Type { get; }

        public UserDefaultValueItemsAttribute(string members, string type)
        {
            this.Members = members;
            this.Type = type;
        }

    }
}
