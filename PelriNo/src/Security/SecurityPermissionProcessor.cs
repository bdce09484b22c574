/*
 * Base for permission processors: subclasses decide PermissionRequest grants against the
 * dictionary given to the constructor, which they read through Permissions.
 */
using DevExpress.ExpressApp.Security;

namespace PelriNo.Security;

public abstract class SecurityPermissionProcessor : IPermissionRequestProcessor
{
    private readonly IPermissionDictionary _permissions;
    protected abstract bool IsGranted(PermissionRequest permissionRequest, IPermissionDictionary permissions);
    protected SecurityPermissionProcessor(IPermissionDictionary permissions)
    {
        _permissions = permissions;
    }
    protected IPermissionDictionary Permissions
    {
        get { return _permissions; }
    }
    bool IPermissionRequestProcessor.IsGranted(IPermissionRequest permissionRequest)
    {
        if (permissionRequest is PermissionRequest)
        {
            return IsGranted((PermissionRequest)permissionRequest, _permissions);
        }
        // Requests of any other type are granted without asking the subclass.
        return true;
    }
}
