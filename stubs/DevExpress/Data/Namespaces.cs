// Stand-in for the vendor's object layer (DevExpress.Data): namespaces that the project's files
// name in using directives without using a type of them.
namespace DevExpress.Data.ExpressionEditor { internal static class NamespaceAnchor { } }
namespace DevExpress.Data.Helpers { internal static class NamespaceAnchor { } }
namespace DevExpress.Data.Linq { internal static class NamespaceAnchor { } }
namespace DevExpress.Data.Linq.Helpers { internal static class NamespaceAnchor { } }
namespace DevExpress.Xpo.Metadata.Helpers { internal static class NamespaceAnchor { } }
namespace DevExpress.Xpo.XtraCrud { internal static class NamespaceAnchor { } }
