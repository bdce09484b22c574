/*
 * Manages the detail collections of a master business object by seeding empty collections with
 * numbered blank rows and later deleting blank rows left at the end. Detail collections are found
 * through XAF type metadata as list members whose element type implements IPosition.
 * InitDetailItems creates rows through the master's XPO session. RemoveEmptyRows deletes trailing
 * rows that IsEmptyItem judges blank, then renumbers the collection through
 * ObjectPositionHelper.SyncPosition. The master must implement ISessionProvider, because both
 * methods cast it to reach its session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp;
using PelriNo.Interfaces;

namespace PelriNo.Helpers
{
    public static class MasterDetailObjectHelper
    {
        /// <summary>
        /// A collection that already holds any row is skipped, so a repeat call adds nothing to it.
        /// New rows get Pos 1 to count: the default of 6 gives six blank lines, and a count of zero
        /// or less adds none.
        /// </summary>
        public static void InitDetailItems(IXPSimpleObject masterObject, int count = 6)
        {
            Session session = ((ISessionProvider)masterObject).Session;
            ITypeInfo masterTypeInfo = XafTypesInfo.Instance.FindTypeInfo(masterObject.GetType());
            IMemberInfo[] detailBindingPropertyInfos = masterTypeInfo.Members
                .Where(o => o.IsPublic && o.IsList && typeof(IPosition).IsAssignableFrom(o.ListElementType)).ToArray();
            foreach (IMemberInfo memberInfo in detailBindingPropertyInfos)
            {
                IList detailCollection = memberInfo.GetValue(masterObject) as IList;
                if (detailCollection.Count > 0)
                {
                    continue;
                }

                Type detailType = memberInfo.ListElementType;
                XPClassInfo classInfo = session.GetClassInfo(detailType);
                for (int i = 1; i <= count; i++)
                {
                    object item = classInfo.CreateNewObject(session);
                    if (item is IPosition)
                    {
                        ((IPosition)item).Pos = i;
                    }

                    // A new row takes the master's tax-inclusive setting only when both the master
                    // and the row implement ITaxInclusive.
                    if (masterObject is ITaxInclusive && item is ITaxInclusive)
                    {
                        ((ITaxInclusive)item).IsTaxInclusive = ((ITaxInclusive)masterObject).IsTaxInclusive;
                    }

                    detailCollection.Add(item);
                }
            }
        }

        public static void RemoveEmptyRows(IXPSimpleObject masterObject)
        {
            ITypeInfo masterTypeInfo = XafTypesInfo.Instance.FindTypeInfo(masterObject.GetType());
            // Unlike InitDetailItems, this match does not require the member to be public. It
            // takes any member whose type is a list and whose elements implement IPosition.
            IMemberInfo[] detailBindingPropertyInfos = masterTypeInfo.Members
                .Where(o => typeof(IList).IsAssignableFrom(o.MemberType) &&
                typeof(IPosition).IsAssignableFrom(o.ListElementType)).ToArray();
            foreach (IMemberInfo memberInfo in detailBindingPropertyInfos)
            {
                IList detailCollection = memberInfo.GetValue(masterObject) as IList;
                Type detailType = memberInfo.ListElementType;
                ITypeInfo detailTypeInfo = XafTypesInfo.Instance.FindTypeInfo(detailType);
                object[] emptyObjects = GetEmptyObjects(masterObject, detailTypeInfo, detailCollection);
                foreach (object obj in emptyObjects)
                {
                    ((ISessionProvider)masterObject).Session.Delete(obj);
                }

                // Renumbering runs only when at least one row was deleted in this collection.
                if (emptyObjects.Length > 0 && typeof(IPosition).IsAssignableFrom(detailType))
                {
                    ObjectPositionHelper.SyncPosition(detailCollection.OfType<IPosition>());
                }
            }
        }

        /// <summary>
        /// Walks rows from the highest Pos downward and stops at the first row that is not blank,
        /// so only a trailing run of blank rows is returned. For example, with Pos 1 filled, 2
        /// blank, 3 filled and 4 and 5 blank, rows 5 and 4 are returned and row 2 stays.
        /// </summary>
        private static object[] GetEmptyObjects(object masterObject, ITypeInfo typeInfo, IList coll)
        {
            List<object> emptyObjects = new List<object>();
            foreach (IPosition obj in coll.Cast<IPosition>().OrderByDescending(o => o.Pos))
            {
                if (IsEmptyItem(masterObject, typeInfo, obj))
                    emptyObjects.Add(obj);
                else
                    break;
            }

            object[] objs = emptyObjects.ToArray();
            return objs;
        }

        /// <summary>
        /// A row counts as blank when every editable, visible, persistent reference or string
        /// member is null or points back to the master. Numbers, flags, Guids, enums and other
        /// non-nullable values are ignored because they always hold a value.
        /// </summary>
        private static bool IsEmptyItem(object masterObject, ITypeInfo typeInfo, object obj)
        {
            // Nullable value types such as decimal? or DateTime? pass this filter, except bool?,
            // so a nullable number holding a value makes the row non-empty. If no member passes,
            // the loop is skipped and the row counts as blank.
            IEnumerable<IMemberInfo> memberInfos = typeInfo.Members.Where(o => o.IsPersistent && !o.IsReadOnly && o.IsPublic && o.IsVisible
                && o.MemberType != typeof(bool) && o.MemberType != typeof(bool?)
                && o.MemberType != typeof(decimal) && o.MemberType != typeof(double) && o.MemberType != typeof(int) && o.MemberType != typeof(Guid)
                && !o.MemberType.IsEnum && !(o.MemberType.IsValueType && Nullable.GetUnderlyingType(o.MemberType) == null));
            foreach (IMemberInfo memberInfo in memberInfos)
            {
                object val = memberInfo.GetValue(obj);
                if (val != null && val != masterObject)
                    return false;
            }

            return true;
        }
    }
}
