// Stand-in for the vendor's application framework (DevExpress.ExpressApp.*): the namespaces that the
// program's files import while using none of their types. Each needs a type to exist for the
// compiler; these internal markers are that.
namespace DevExpress.ExpressApp.Security.Xpo { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Security.ObjectPermissions { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Layout { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Filtering { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Model.DomainLogics { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Model.Core { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Model.NodeGenerators { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Reports { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Data { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Notifications { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.I18n { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Xpo.DB { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Attributes { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Trees { internal static class NamespaceMarker { } }
namespace DevExpress.ExpressApp.Util { internal static class NamespaceMarker { } }
