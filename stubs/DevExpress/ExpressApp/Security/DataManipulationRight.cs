// Stand-in for the vendor's application framework (DevExpress.ExpressApp): whether the current
// user may change objects of a type (a member, an object), asked of the security system.
using System;
using DevExpress.ExpressApp.Security;

namespace DevExpress.ExpressApp
{
    public static class DataManipulationRight
    {
        public static bool CanEdit(Type objectType, string memberName, object targetObject, CollectionSourceBase collectionSource, IObjectSpace objectSpace)
            => SecuritySystem.IsGranted(new PermissionRequest(objectSpace, objectType, SecurityOperations.Write, targetObject, memberName));
    }
}
