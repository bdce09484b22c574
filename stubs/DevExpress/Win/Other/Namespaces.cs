// Stand-in for namespaces of the vendor's Windows UI that the program's files name in a using
// directive without using a type from them: each holds only an internal anchor, so that the
// directive compiles.
namespace DevExpress.XtraBars.Docking2010 { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraBars.Docking { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.DXErrorProvider { internal static class NamespaceAnchor { } }
namespace DevExpress.Utils.Win { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraReports { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraReports.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraReports.Parameters { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraReports.Templates { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraPrinting.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.ExpressApp.Win.Controls { internal static class NamespaceAnchor { } }
namespace DevExpress.ExpressApp.Trees { internal static class NamespaceAnchor { } }
namespace DevExpress.ExpressApp.TreeListEditors { internal static class NamespaceAnchor { } }
