// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Security): the security
// strategy, the user with roles and the permission requests the program asks about.
using System;
using System.Collections.Generic;

namespace DevExpress.ExpressApp.Security
{
    public interface IPermissionRequest
    {
        object GetHashObject();
    }

    public interface IPermissionDictionary { }

    public interface IPermissionRequestProcessor
    {
        bool IsGranted(IPermissionRequest permissionRequest);
    }

    public interface ISecurityRole { }

    public interface ISecurityUserWithRoles
    {
        IList<ISecurityRole> Roles { get; }
    }

    public static class SecurityOperations
    {
        public const string Read = "Read", Write = "Write", Create = "Create", Delete = "Delete", Navigate = "Navigate";
    }

    /// <summary>A request for an operation on a type (optionally an object and a member).</summary>
    public class PermissionRequest : IPermissionRequest
    {
        public PermissionRequest(IObjectSpace objectSpace, Type objectType, string operation, object targetObject, string memberName)
        {
            ObjectSpace = objectSpace; ObjectType = objectType; Operation = operation; TargetObject = targetObject; MemberName = memberName;
        }
        public IObjectSpace ObjectSpace { get; }
        public Type ObjectType { get; }
        public string Operation { get; }
        public object TargetObject { get; }
        public string MemberName { get; }
        public object GetHashObject() => ObjectType?.FullName + "/" + Operation + "/" + MemberName;
    }

    public interface ISecurityStrategyBase
    {
        object User { get; }
        object UserId { get; }
        string UserName { get; }
        bool IsGranted(IPermissionRequest permissionRequest);
    }

    /// <summary>The security of a logged-on user: a request is granted when no registered processor refuses it and a stored user is granted it.</summary>
    public class SecurityStrategy : ISecurityStrategyBase
    {
        public static IList<Type> AdditionalSecuredTypes { get; } = new List<Type>();

        public object User { get; set; }
        public object UserId { get; set; }
        public string UserName { get; set; }
        public IList<IPermissionRequestProcessor> RequestProcessors { get; } = new List<IPermissionRequestProcessor>();

        public virtual bool IsGranted(IPermissionRequest permissionRequest)
        {
            foreach (IPermissionRequestProcessor processor in RequestProcessors)
                if (!processor.IsGranted(permissionRequest)) return false;
            return !(User is Strategy.SecuritySystemUser user) || user.IsGranted(permissionRequest);
        }
    }
}

namespace DevExpress.ExpressApp
{
    using DevExpress.ExpressApp.Security;

    /// <summary>The application's security: the current user and whether a request is granted (all is, when no security is set).</summary>
    public static class SecuritySystem
    {
        public static ISecurityStrategyBase Instance { get; private set; }

        public static void SetInstance(ISecurityStrategyBase security) { Instance = security; }

        public static object CurrentUser => Instance?.User;
        public static object CurrentUserId => Instance?.UserId;
        public static string CurrentUserName => Instance?.UserName;

        public static bool IsGranted(IPermissionRequest permissionRequest) => Instance == null || Instance.IsGranted(permissionRequest);
    }
}
