/*
 * Base for calculators that sum a value over one child collection of the owner. Subclasses choose
 * the collection in GetSumCollectionMember. Setup combines that collection, the value expression
 * and an optional condition into a Sum expression. When a child of the collection's element type
 * changes, the owner it points to through its back-reference is recalculated.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;

namespace PelriNo.Calculators {
    public abstract class SumCalculator : ExpressionCalculator {
		/// <summary>
		/// Set in OnSetupExpression. OnObjectChanged reads it, so setup must run before any change
		/// event.
		/// </summary>
		IMemberInfo collectionMemberInfo;
        string valueExpression;
        /// <summary>
        /// Optional filter placed in brackets after the collection name. Protected, so subclasses
        /// can supply it.
        /// </summary>
        protected string condition;

        protected abstract IMemberInfo GetSumCollectionMember();
        public SumCalculator(string valueExpression) {
            this.valueExpression = valueExpression;
        }

        public SumCalculator(string valueExpression, string condition) {
            this.valueExpression = valueExpression;
            this.condition = condition;
        }

        public override object GetValue(object theObject) {
            return base.GetValue(theObject);
        }

        protected override void OnObjectChanged(IObjectSpace os, NotifyEvaluateEventArgs e) {
            var changedObject = e.Object;
            if (changedObject == null) {
                return;
            }
            // Only children of exactly the element type are handled; an object of a subclass is
            // ignored.
            Type changedObjectType = collectionMemberInfo.ListElementType;
            if (changedObjectType != changedObject.GetType()) {
                return;
            }
            IMemberInfo referencePropertyMemberInfo = collectionMemberInfo.AssociatedMemberInfo;
            object objectToUpdate = null;
            // A change to the back-reference recalculates the new owner when it is set and not
            // deleted. Otherwise the old owner may be chosen.
            if (e.PropertyName == referencePropertyMemberInfo.Name) {
                if (e.NewValue != null && !os.IsDeletedObject(e.NewValue)) {
                    objectToUpdate = e.NewValue;
                }
                else if (e.OldValue != null && !os.IsDeletedObject(e.NewValue)) {
                    objectToUpdate = e.OldValue;
                }
            }
            else if (Expression.Contains(e.PropertyName)) {
                objectToUpdate = referencePropertyMemberInfo.GetValue(changedObject);
            }
            // The chosen owner is updated only if it is exactly this calculator's type and is not
            // deleted.
            if (objectToUpdate != null && objectToUpdate.GetType() == TypeInfo.Type && !os.IsDeletedObject(objectToUpdate)) {
                Update(objectToUpdate);
            }
        }

        /// <summary>
        /// The collection member must be found or setup throws. For example, collection Details,
        /// condition Amount &gt; 0 and value Amount give 'Details[Amount &gt; 0].Sum(Amount)'.
        /// </summary>
        protected override void OnSetupExpression(ITypeInfo typeInfo, IMemberInfo memberInfo, string expression) {
            Guard.ArgumentNotNull(typeInfo, "typeInfo");
            Guard.ArgumentNotNull(memberInfo, "memberInfo");
            collectionMemberInfo = GetSumCollectionMember();
            if (collectionMemberInfo == null) {
                throw new Exception(string.Format("'{0}' does not contain a collection property to calculate for Sum({1})", TypeInfo.FullName, valueExpression));
            }

            if (!string.IsNullOrEmpty(condition)) {
                Expression = $"{collectionMemberInfo.Name}[{condition}].Sum({valueExpression})";
            }
            else {
                Expression = $"{collectionMemberInfo.Name}.Sum({valueExpression})";
            }
        }

        /// <summary>
        /// Helper for subclasses that returns the one public list member whose element type is
        /// assignable to elementType. It throws when no member matches or when more than one
        /// matches.
        /// </summary>
        protected IMemberInfo FindCollectionMemberByType(Type elementType) {
            var findResult = TypeInfo.Members.Where(o => o.IsList && o.IsPublic && elementType.IsAssignableFrom(o.ListElementType));
            var findArray = findResult.ToArray();

            if (findArray.Length == 0) {
                throw new Exception(string.Format("No associated collection member of type '{0}' can be found for calculated member '{1}'.", elementType.FullName, MemberInfo.Name));
            }
            if (findArray.Length > 1) {
                throw new Exception(string.Format("More than one associated collection members of type '{0}' are found for calculated member '{1}'.", elementType.FullName, MemberInfo.Name));
            }

            return findArray[0];
        }
    }
}
