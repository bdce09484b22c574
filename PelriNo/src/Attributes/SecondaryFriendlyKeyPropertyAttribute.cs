/*
 * Subclass of DevExpress's FriendlyKeyPropertyAttribute that only forwards the member name to its
 * base.
 */
using DevExpress.Persistent.Base;

namespace PelriNo.Attributes
{
    public class SecondaryFriendlyKeyPropertyAttribute : FriendlyKeyPropertyAttribute
    {
        public SecondaryFriendlyKeyPropertyAttribute(string memberName) : base(memberName) { }
    }
}
