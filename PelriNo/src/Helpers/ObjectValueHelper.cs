using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Reads a member of a persistent object by name.
    /// </summary>
    public static class ObjectValueHelper
    {
        /// <summary>
        /// The member's value; default(T) when the object's class has no such member or the value
        /// is null.
        /// </summary>
        public static T FindMemberValue<T>(this IXPSimpleObject obj, string memberName)
        {
            XPMemberInfo member = obj.ClassInfo.FindMember(memberName);
            object value = member?.GetValue(obj);
            return value == null ? default(T) : (T)value;
        }
    }
}
