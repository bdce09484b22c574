// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Model): the attribute that
// sets a model property (caption, display format, edit mask, allow edit, ...) of a class or member.
using System;

namespace DevExpress.ExpressApp.Model
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class ModelDefaultAttribute : Attribute
    {
        public ModelDefaultAttribute(string propertyName, string propertyValue)
        {
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }
        public string PropertyName { get; }
        public string PropertyValue { get; }
    }
}
