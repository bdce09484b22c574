using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;

namespace PelriNo.Report.Core
{
    /// <summary>
    /// The current user's rights on the reports of a business object type: preview, print and
    /// export, each granted as an operation on that type.
    /// </summary>
    public static class ReportOperationRight
    {
        public static bool CanPreview(Type objectType) => IsGranted(objectType, "ReportPreview");

        public static bool CanPrint(Type objectType) => IsGranted(objectType, "ReportPrint");

        public static bool CanExport(Type objectType) => IsGranted(objectType, "ReportExport");

        private static bool IsGranted(Type objectType, string operation)
        {
            return SecuritySystem.IsGranted(new PermissionRequest(null, objectType, operation, null, null));
        }
    }
}
