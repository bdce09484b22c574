// Stand-in for eXpand (Xpand.*): the namespaces that the program's files import while using none
// of their types. Each needs a type to exist for the compiler; these internal markers are that.
namespace Xpand.Persistent.Base.General.Model.Properties { internal static class NamespaceMarker { } }
namespace Xpand.Persistent.Base.General.Model.Attributes { internal static class NamespaceMarker { } }
namespace Xpand.Persistent.Base.General.CustomAttributes { internal static class NamespaceMarker { } }
namespace Xpand.Persistent.Base.Xpo { internal static class NamespaceMarker { } }
namespace Xpand.Persistent.Base.UserModel { internal static class NamespaceMarker { } }
namespace Xpand.Persistent.Base.ModelAdapter { internal static class NamespaceMarker { } }
namespace Xpand.Persistent.BaseImpl { internal static class NamespaceMarker { } }
namespace Xpand.Utils.Helpers { internal static class NamespaceMarker { } }
namespace Xpand.Utils.Attributes { internal static class NamespaceMarker { } }
namespace Xpand.ExpressApp.ModelDifference { internal static class NamespaceMarker { } }
