// Stand-in for the vendor's application framework (DevExpress.ExpressApp): whether the current
// user may read, edit or navigate to objects of a type, asked of the security system.
using System;
using DevExpress.ExpressApp.Security;

namespace DevExpress.ExpressApp
{
    public static class DataManipulationRight
    {
        public static bool CanRead(Type objectType, string memberName, object targetObject, object collectionSource, IObjectSpace objectSpace)
            => SecuritySystem.IsGranted(new PermissionRequest(objectSpace, objectType, SecurityOperations.Read, targetObject, memberName));

        public static bool CanEdit(Type objectType, string memberName, object targetObject, object collectionSource, IObjectSpace objectSpace)
            => SecuritySystem.IsGranted(new PermissionRequest(objectSpace, objectType, SecurityOperations.Write, targetObject, memberName));

        public static bool CanNavigate(Type objectType, object targetObject, IObjectSpace objectSpace)
            => SecuritySystem.IsGranted(new PermissionRequest(objectSpace, objectType, SecurityOperations.Navigate, targetObject, null));
    }
}
