/*
 * Attribute for classes that stores one property name as a plain string, set once in the
 * constructor. Nothing here checks that the named property exists.
 */
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class MasterMemberAttribute : System.Attribute
    {
        string _MasterPropertyName;

        public MasterMemberAttribute(string masterPropertyName)
        {
            _MasterPropertyName = masterPropertyName;
        }


        public string MasterPropertyName
        {
            get { return _MasterPropertyName; }
        }
    }
}
