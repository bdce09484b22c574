// Stand-in for the vendor's object cloner (DevExpress.Persistent.Base): copies a persistent object
// into a new object of a target class in the same session, with its aggregated details.
using System;
using System.Collections;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Persistent.Base
{
    public class Cloner
    {
        /// <summary>
        /// A new object of the target type with the source's persistent, writable, non-key members
        /// (NonCloneable ones left out); each object of an aggregated collection is cloned in turn,
        /// into the clone's collection (not first to its source's owner).
        /// </summary>
        public virtual object CloneTo(object sourceObject, Type targetType) => CloneTo(sourceObject, targetType, null);

        object CloneTo(object sourceObject, Type targetType, string ownerMember)
        {
            Session session = ((IXPSimpleObject)sourceObject).Session;
            XPClassInfo sourceInfo = session.GetClassInfo(sourceObject.GetType());
            XPClassInfo targetInfo = session.GetClassInfo(targetType);
            object clone = targetInfo.CreateNewObject(session);
            foreach (XPMemberInfo member in sourceInfo.Members)
            {
                if (member.IsKey || member.Name == ownerMember || member.HasAttribute(typeof(NonCloneableAttribute))) continue;
                XPMemberInfo target = targetInfo.Members.FirstOrDefault(m => m.Name == member.Name);
                if (target == null) continue;
                if (member.IsAssociationList)
                {
                    if (!member.IsAggregated || !(target.GetValue(clone) is IList details)) continue;
                    foreach (object detail in ((IEnumerable)member.GetValue(sourceObject)).Cast<object>().ToList())
                        details.Add(CloneTo(detail, detail.GetType(), member.GetAssociatedMember()?.Name));
                }
                else if (member.IsPersistent && !member.IsReadOnly && !target.IsReadOnly)
                    target.SetValue(clone, member.GetValue(sourceObject));
            }
            return clone;
        }
    }
}
