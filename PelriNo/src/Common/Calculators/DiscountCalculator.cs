/*
 * Computes a line's discount from its discount text and stores it, negated, on another member of
 * the same inventory detail item. The text is either a fixed amount or a percentage ending in %. A
 * percentage is taken of a base member on the nearest earlier line with stock that is neither type
 * D nor bundled, found through InventoryHelper.GetAssociatedDoc. All members are read and written
 * by name through the item's XPO class info.
 */
using System;
using System.Linq;
using DevExpress.Xpo.Metadata;
using PelriNo.BO;
using PelriNo.BO.GL;
using PelriNo.Common.Helpers;
using PelriNo.Helpers;

namespace PelriNo.Common.Calculators
{
    public class DiscountCalculator
    {
        #region Fields

        /// <summary>
        /// Member names used on each call: the one holding the discount text, the one read on the
        /// earlier line as the base, and the one that receives the result.
        /// </summary>
        string _discountColumn;
        string _amountColumn;
        string _discountAmountColumn;

        #endregion

        #region Constructors

        /// <summary>
        /// Reads Discount, takes percentages of the earlier line's NetAmount, and writes the result
        /// to Amount.
        /// </summary>
        public DiscountCalculator()
            : this("Discount", "NetAmount", "Amount")            
        {
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Any object that is not an IInventoryDetailItem throws InvalidCastException at the cast.
        /// </summary>
        public void Calculate(object obj)
        {
            RecalculateDiscount((IInventoryDetailItem)obj);
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Lets subclasses point the calculation at other members, such as a TaxAmount base, which
        /// takes the tax-scaling path.
        /// </summary>
        protected DiscountCalculator(string discountColumn, string amountColumn, string discountAmountColumn)
        {
            _discountColumn = discountColumn;
            _amountColumn = amountColumn;
            _discountAmountColumn = discountAmountColumn;
        }

        protected void RecalculateDiscount(IInventoryDetailItem detailItem)
        {
            var discount = GetDiscountByItem(detailItem, _discountColumn, _amountColumn);

            var classInfo = detailItem.ClassInfo;
            var discountAmountColumnMember = classInfo.GetMember(_discountAmountColumn);
            // The discount is written negated, so 10.00 becomes -10.00.
            discountAmountColumnMember.SetValue(detailItem, - discount);                      
        }

        /// <summary>
        /// Resolves the text in discountField against fieldName on the nearest earlier line. It
        /// gives 0 when the text is empty or a fixed value fails to parse. It also gives 0 when a
        /// needed document or earlier line is missing.
        /// </summary>
        public decimal GetDiscountByItem(IInventoryDetailItem detailItem, string discountField, string fieldName)
        {
            decimal amount = 0;

            var currentItemPos = detailItem.Pos;
            var classInfo = detailItem.ClassInfo;
            var discountFieldMember = classInfo.GetMember(discountField);
            var discountValueOrPercentage = discountFieldMember.GetValue(detailItem) as string;

            if (string.IsNullOrEmpty(discountValueOrPercentage))
                return 0M;

            // A trailing % marks a percentage. DiscountHelper turns the earlier line's base value
            // and the text into the amount.
            if (discountValueOrPercentage.EndsWith("%"))
            {
                var currentDoc = InventoryHelper.GetAssociatedDoc(detailItem);
                if (currentDoc != null)
                {
                    var previousDetailItem = currentDoc.DetailItems.Where(o => o.Stock != null && o.Stock.ItemTypeCode != "D" && !o.Stock.IsBundled && o.Pos < currentItemPos).OrderByDescending(o => o.Pos).FirstOrDefault();
                    if (previousDetailItem != null)
                    {
                        var baseAmount = previousDetailItem.FindMemberValue<decimal>(fieldName);
                        amount = DiscountHelper.GetDiscountAmount(baseAmount, discountValueOrPercentage, DiscountMethod.ByValueAndPercentage);
                    }
                }
            }
            else
            {
                // On unparsable text, TryParse leaves amount at 0.
                decimal.TryParse(discountValueOrPercentage, out amount);

                // For a TaxAmount target, a fixed discount becomes its share of tax at the earlier
                // line's tax rate. If there is no earlier line, or that line has zero tax, the
                // result is 0.
                if (fieldName == "TaxAmount")
                {
                    var doc = InventoryHelper.GetAssociatedDoc(detailItem);
                    if (doc == null)
                        return 0M;

                    var previousDetailItem = doc.DetailItems.Where(o => o.Stock != null && o.Stock.ItemTypeCode != "D" && !o.Stock.IsBundled && o.Pos < currentItemPos).OrderByDescending(o => o.Pos).FirstOrDefault();
                    if (previousDetailItem != null)
                    {
                        var previousDetailTaxAmount = previousDetailItem.FindMemberValue<decimal>(fieldName);
                        if (previousDetailTaxAmount != 0)
                        {
                            // The document's IsTaxInclusive flag picks the divisor: NetAmount when
                            // inclusive, TaxExclusiveAmount otherwise.
                            var isTaxInclusive = doc.FindMemberValue<bool>("IsTaxInclusive");
                            if (isTaxInclusive)
                            {
                                var previousDetailNetAmount = previousDetailItem.FindMemberValue<decimal>("NetAmount");
                                // Tax 6.00 on NetAmount 106.00 with a discount of 10 gives
                                // 6/106*10 = 0.566, which rounds to 0.57.
                                amount = AdjustmentHelper.RoundUp((previousDetailTaxAmount / previousDetailNetAmount) * amount, 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                var previousDetailTaxExclusiveAmount = previousDetailItem.FindMemberValue<decimal>("TaxExclusiveAmount");
                                // Tax 6.00 on TaxExclusiveAmount 100.00 with a discount of 10
                                // gives 0.60. A zero divisor throws DivideByZeroException.
                                amount = AdjustmentHelper.RoundUp((previousDetailTaxAmount / previousDetailTaxExclusiveAmount) * amount, 2, MidpointRounding.AwayFromZero);                                
                            }
                        } 
                        else
                        {
                            amount = 0;
                        }
                    } else
                    {
                        amount = 0;
                    }
                }
                
            }

            return amount;
        }
        #endregion
    }
}
