// Stand-in for the vendor's application framework (DevExpress.ExpressApp.DC): the attributes the
// business objects carry (display name, default property, domain component and logic).
using System;

namespace DevExpress.ExpressApp.DC
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class XafDisplayNameAttribute : Attribute
    {
        public XafDisplayNameAttribute(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class XafDefaultPropertyAttribute : Attribute
    {
        public XafDefaultPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class DomainComponentAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class NonPersistentDcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DomainLogicAttribute : Attribute
    {
        public DomainLogicAttribute(Type interfaceType) { InterfaceType = interfaceType; }
        public Type InterfaceType { get; }
    }
}
