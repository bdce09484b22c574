/*
 * Attribute for classes that pairs a members string with a setting-type string. AllowMultiple lets
 * one class carry several pairs, and neither string is parsed here.
 */
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class UserDefaultValueAttribute : Attribute
    {
        public UserDefaultValueAttribute(string members, string settingType)
        {
            this.Members = members;
            this.Type = settingType;
        }
        public string Members { get; }
        public string Type { get; }
    }
}
