using System;

namespace PelriNo.Attributes
{
    /// <summary>
    /// The marked member is one of the amounts a renewal charge is worked out from.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class RenewalChargesMemberAttribute : Attribute
    {
    }
}
