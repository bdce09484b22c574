/*
 * Sums chosen columns over the lines above a subtotal line within its group and writes each total
 * back onto that line. A group starts after the nearest earlier line whose stock type code is T.
 * Only unbundled lines with a null or D type code are summed, through an XPO criteria expression
 * evaluated against the document.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo.BO;
using PelriNo.Common.Helpers;

namespace PelriNo.Common.Calculators
{
    public class SubtotalCalculator
    {
        #region Fields

        string[] _calcColumn;

        #endregion

        #region Constructors

        /// <summary>
        /// Each name is both summed over the earlier lines and set on the subtotal line, so it must
        /// be a member of the detail item.
        /// </summary>
        public SubtotalCalculator(params string[] calcColumns)
        {
            _calcColumn = calcColumns;
        }

        #endregion

        #region Public Method

        public void Calculate(object obj)
        {
            Recalculate((IInventoryDetailItem)obj);
        }

        #endregion

        #region Protected Methods

        protected void Recalculate(IInventoryDetailItem item)
        {
            // The cast requires an XPBaseObject, whose SetMemberValue writes each column by name.
            var xpBaseObject = (XPBaseObject)item;
            foreach (var col in _calcColumn)
            {
                var subtotalAmount = GetGroupSubtotal(item, col);
                xpBaseObject.SetMemberValue(col, subtotalAmount);
            }
        }

        /// <summary>
        /// Returns 0 when the item has no document or the evaluated sum is not a decimal.
        /// </summary>
        public decimal GetGroupSubtotal(IInventoryDetailItem item, string fieldName)
        {
            var doc = InventoryHelper.GetAssociatedDoc(item);
            if (doc != null)
            {
                var classInfo = doc.ClassInfo;
                var currentPos = item.Pos;

                var prevGroupPos = GetPreviousItemPosition(doc, currentPos, "T"); // position of previous group
                var prevSubtotalPos = GetPreviousItemPosition(doc, currentPos); // position of previous subtotal

                string filterCriteria;

                var detailItems = doc.DetailItems.Where(o => o.Pos < currentPos && o.Pos > prevGroupPos).OrderBy(o => o.Pos).ToArray();
                // If no line lies between the group header and this item, the filter has no lower
                // bound and takes every earlier position. Otherwise it starts after the header.
                var firstItemInDetail = detailItems.Length == 0;
                if (firstItemInDetail)
                {
                    filterCriteria = "(Stock.ItemTypeCode Is Null Or Stock.ItemTypeCode = 'D') And Not IsBundled" +
                        string.Format(" And Pos < {0}", currentPos);
                }
                else
                {
                    // The range starts at the group header of the current group.
                    prevGroupPos = GetPreviousItemPosition(doc, currentPos, "T");
                    filterCriteria = "(Stock.ItemTypeCode Is Null Or Stock.ItemTypeCode = 'D') And Not IsBundled" +
                        string.Format(" And Pos > {0} And Pos < {1}", prevGroupPos, currentPos);
                }

                // Single throws unless exactly one public collection holds IAccountDetailItem
                // elements.
                var detailItemCollectionProperty = classInfo.Members.Where(o => o.IsPublic && o.IsCollection && typeof(IAccountDetailItem).IsAssignableFrom(o.CollectionElementType.ClassType)).Single();
                // For fieldName Amount at Pos 7 after a header at 3, the filter ends "And Pos > 3
                // And Pos < 7" and the expression ends ".Sum(Amount)".
                var expression = string.Format("{0}[{2}].Sum({1})", detailItemCollectionProperty.Name, fieldName, filterCriteria);

                var criteria = CriteriaOperator.Parse(expression);
                // The expression is evaluated against the doc object through its class metadata,
                // not run as a database query.
                var evaluator = new ExpressionEvaluator(classInfo.GetEvaluatorContextDescriptor(), criteria);
                var subtotalAmount = evaluator.Evaluate(doc);

                if (subtotalAmount is decimal)
                    return (decimal)subtotalAmount;
                else
                    return 0M;
            }
            else
                return 0M;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the Pos of the nearest earlier line whose stock type code equals itemType, or -1
        /// when there is none. With the default null, it matches stock that has no type code.
        /// </summary>
        static int GetPreviousItemPosition(IInventoryDoc doc, int position, string itemType = null)
        {
            var previousDetailItem = doc.DetailItems.Where(o => o.Stock != null && o.Stock.ItemTypeCode == itemType && o.Pos < position).OrderByDescending(o => o.Pos).FirstOrDefault();
            if (previousDetailItem == null)
                return -1;
            else
                return previousDetailItem.Pos;
        }
        #endregion
    }
}
