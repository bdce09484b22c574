using DevExpress.ExpressApp.Security;

namespace PelriNo.Sys.Security
{
    /// <summary>
    /// Asks the security system whether the current user may carry out a named operation that
    /// belongs to no one class, such as viewing unit costs or changing a transferred document.
    /// </summary>
    public class OperationPermissionRequest : IPermissionRequest
    {
        public OperationPermissionRequest(string operation)
        {
            Operation = operation;
        }

        public string Operation { get; private set; }

        /// <summary>
        /// Requests for the same operation are answered alike.
        /// </summary>
        public object GetHashObject()
        {
            return Operation;
        }
    }
}
