// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Model): marks a model
// property (of a rule's properties interface) as one that must have a value.
using System;

namespace DevExpress.ExpressApp.Model
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredAttribute : Attribute { }
}
