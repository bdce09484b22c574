// Stand-in for the vendor's application framework (DevExpress.Persistent.*): the namespaces that the
// program's files import while using none of their types. Each needs a type to exist for the
// compiler; these internal markers are that.
namespace DevExpress.Persistent.Base.Security { internal static class NamespaceMarker { } }
namespace DevExpress.Persistent.Base.SecurityService { internal static class NamespaceMarker { } }
namespace DevExpress.Persistent.BaseImpl.Security { internal static class NamespaceMarker { } }
