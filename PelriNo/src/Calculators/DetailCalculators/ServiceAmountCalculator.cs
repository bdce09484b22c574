using System;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;

namespace PelriNo.Calculators.DetailCalculators
{
    /// <summary>
    /// ServiceAmountCalculator
    /// </summary>
    public class ServiceAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceAmountCalculator"/> class.
        /// </summary>
        public ServiceAmountCalculator()
            : base("IIf((IsNull(TaxCode) OR TaxCode.TaxDescription <> 72), 0, IIf(IsTaxInclusive, SubAmount, SubAmount + TaxAmount))")
        {

        }
    }

    /// <summary>
    /// Calculates the <c>WVatAmount</c> field value of an Inventory transaction object.
    /// </summary>
    public class WVatAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WVatAmountCalculator"/> class.
        /// </summary>
        public WVatAmountCalculator()
        {
            // For tax-inclusive lines the tax is first stripped from SubAmount. Example: SubAmount
            // 112, TaxRate 0.12, WVatRate 0.05 gives 112 * 0.05 / 1.12 = 5.
            Expression = "IIf(IsNull(WVatCode), 0, IIf(IsTaxInclusive, (SubAmount * WVatRate) / (1 + TaxRate), SubAmount * WVatRate))";
        }

        /// <summary>
        /// Gets the value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <returns>The value of the member.</returns>
        public override object GetValue(object subject)
        {
            Session session = ((IXPSimpleObject)subject).Session;
            // Precision comes from the WVATPrecision setting and defaults to 2 places.
            int precision = PelriNo.BO.Maint.SystemData.GetSystemData<int>(session, "WVATPrecision", 2);
            object v = Evaluate(subject, EvaluateExpression);
            decimal result = 0;
            // A non-decimal result, such as null, leaves the value at 0.
            if (v is decimal) result = PelriNo.Common.AdjustmentHelper.RoundUp((decimal)v, precision, System.MidpointRounding.AwayFromZero);

            return result;
        }

        /// <summary>
        /// Sets value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <param name="value">The value.</param>
        protected override void SetValue(object subject, object value)
        {
            base.SetValue(subject, value);
        }
    }

    /// <summary>
    /// Calculates the <c>InventoryAmount</c> field value of an Inventory transaction object.
    /// </summary>
    public class InventoryAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InventoryAmountCalculator"/> class.
        /// </summary>
        public InventoryAmountCalculator()
        {
        }

        /// <summary>
        /// Called when [evaluate expression].
        /// </summary>
        /// <param name="objectSpace">The object space.</param>
        /// <param name="e">The <c>PelriNo.Sys.NotifyEvaluateEventArgs</c> instance containing the event data.</param>
        protected override void OnObjectChanged(IObjectSpace objectSpace, PelriNo.Sys.NotifyEvaluateEventArgs e)
        {
            base.OnObjectChanged(objectSpace, e);
        }

        /// <summary>
        ///  Determines whether [is expression value changed] [the specified property name].
        /// </summary>
        /// <param name="propertyName">The eventargs property name.</param>
        /// <returns>
        ///   <c>true</c> if [is expression value changed] [the specified property name]; otherwise, <c>false</c>.</returns>
        protected override bool IsExpressionValueChanged(string propertyName)
        {
            // Changes to Stock or Discount force a recalculation, as well as whatever the base
            // treats as a change.
            if (propertyName == "Stock" || propertyName == "Discount") return true;
            else return base.IsExpressionValueChanged(propertyName);
        }


        /// <summary>
        /// Gets the value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <returns>The value of the member.</returns>
        public override object GetValue(object subject)
        {
            decimal result = 0;

            // The line's stock item type decides how the amount is worked out; with no stock the
            // result is 0.
            PelriNo.BO.Stock.Stocks s = Evaluate(subject, "Stock") as PelriNo.BO.Stock.Stocks;

            if (s != null)
            {
                // An ordinary item, with no type code, uses the configured expression; Guard
                // throws if that expression is null or empty.
                if (string.IsNullOrEmpty(s.ItemTypeCode))
                {
                    DevExpress.Utils.Guard.ArgumentIsNotNullOrEmpty(Expression, "expression");
                    return Evaluate(subject, Expression);
                }
                else if (s.ItemTypeCode == "T")
                {
                    // A "T" line takes the group subtotal of Amount.
                    PelriNo.Common.Calculators.SubtotalCalculator calc = new PelriNo.Common.Calculators.SubtotalCalculator(new string[] { "Amount" });
                    result = calc.GetGroupSubtotal((PelriNo.BO.IInventoryDetailItem)subject, "Amount");
                }
                else if (s.ItemTypeCode == "D")
                {
                    PelriNo.Common.Calculators.DiscountCalculator calc = new PelriNo.Common.Calculators.DiscountCalculator();
                    // A "D" line's amount is the negated discount worked out from the other lines'
                    // SubAmount.
                    result = -calc.GetDiscountByItem((PelriNo.BO.IInventoryDetailItem)subject, "Discount", "SubAmount");
                    // When the discount applies per quantity it is multiplied by Qty and rounded
                    // to 2 places; a Qty of 0 leaves the unmultiplied value.
                    if (s.DiscountApplyToQty)
                    {
                        XPClassInfo ci = ((IXPClassInfoProvider)subject).ClassInfo;
                        XPMemberInfo mi = ci.FindMember("Qty");
                        // This cast throws if the class has no Qty member or its value is not a
                        // decimal.
                        decimal qty = (decimal)mi.GetValue(subject);
                        if (qty != 0) result = Common.AdjustmentHelper.RoundUp(result * qty, 2, System.MidpointRounding.AwayFromZero);
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Calculates the <c>InventoryDiscountAmount</c> field value of an Inventory transaction object.
    /// </summary>
    public class InventoryDiscountAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InventoryDiscountAmountCalculator"/> class.
        /// </summary>
        public InventoryDiscountAmountCalculator()
            : base("Amount * Discount")
        {

        }

        /// <summary>
        /// Called when [evaluate expression].
        /// </summary>
        /// <param name="os">The os.</param>
        /// <param name="e">The <c>PelriNo.Sys.NotifyEvaluateEventArgs</c> instance containing the event data.</param>
        protected override void OnObjectChanged(IObjectSpace os, PelriNo.Sys.NotifyEvaluateEventArgs e)
        {
            base.OnObjectChanged(os, e);
        }

        /// <summary>
        /// Gets the value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <returns>The value of the member.</returns>
        public override object GetValue(object subject)
        {
            XPClassInfo ci = ((IXPClassInfoProvider)subject).ClassInfo;
            decimal amount = 0;
            decimal discountAmt = 0;
            XPMemberInfo mi = ci.FindMember("Amount");
            if (mi != null) amount = (decimal)mi.GetValue(subject);

            // A zero Amount always gives a zero discount, before stock or discount text are looked
            // at.
            if (amount == 0) return discountAmt;
            else
            {
                XPMemberInfo discountMI = ci.FindMember("Discount");
                if (discountMI != null)
                {
                    XPMemberInfo stock = ci.FindMember("Stock");
                    // A class without a Stock member, or a line without stock, gets no discount.
                    if (stock == null) return 0m;
                    PelriNo.BO.Stock.Stocks s = stock.GetValue(subject) as PelriNo.BO.Stock.Stocks;
                    if (s == null) return 0m;

                    if (string.IsNullOrEmpty(s.ItemTypeCode))
                    {
                        string discountExpr = discountMI.GetValue(subject) as string;
                        // An empty discount expression means no discount.
                        if (string.IsNullOrEmpty(discountExpr)) return 0m;

                        Session session = s.Session;
                        bool allowDiscountPerUnitPrice = false;
                        Common.DiscountMethod discountMethod = Common.DiscountMethod.ByValueAndPercentage;
                        // Sales lines and purchase lines read separate settings; any other line
                        // uses the defaults of no per-unit discount and ByValueAndPercentage.
                        if (subject is PelriNo.BO.IStockSalesItem)
                        {
                            allowDiscountPerUnitPrice = PelriNo.BO.Maint.SystemData.GetSystemData<bool>(session, "AllowSalesDiscountPerUnitPrice", false);
                            discountMethod = PelriNo.BO.Maint.SystemData.GetSystemData<PelriNo.Common.DiscountMethod>(session, "SalesDiscountMethod", Common.DiscountMethod.ByValueAndPercentage);
                        }
                        else if (subject is PelriNo.BO.IStockPurchaseItem)
                        {
                            allowDiscountPerUnitPrice = PelriNo.BO.Maint.SystemData.GetSystemData<bool>(session, "AllowPurchaseDiscountPerUnitPrice", false);
                            discountMethod = PelriNo.BO.Maint.SystemData.GetSystemData<PelriNo.Common.DiscountMethod>(session, "PurchaseDiscountMethod", Common.DiscountMethod.ByValueAndPercentage);
                        }
                        
                        if(allowDiscountPerUnitPrice)
                        {
                            // In per-unit mode, Qty is passed so the discount can be worked per
                            // unit price.
                            XPMemberInfo qty = ci.FindMember("Qty");
                            decimal value = (decimal)qty.GetValue(subject);
                            discountAmt = Helpers.DiscountHelper.GetDiscountAmountUnitPerPrice(amount, discountExpr, value,discountMethod);
                        }
                        else
                        {
                            discountAmt = Helpers.DiscountHelper.GetDiscountAmount(amount, discountExpr,discountMethod);
                        }
                    }
                    else if (s.ItemTypeCode == "T")
                    {
                        // A "T" line sums DiscountAmount over its group.
                        PelriNo.Common.Calculators.SubtotalCalculator calc = new PelriNo.Common.Calculators.SubtotalCalculator(new string[] { "DiscountAmount" });
                        discountAmt = calc.GetGroupSubtotal((PelriNo.BO.IInventoryDetailItem)subject, "DiscountAmount");
                    }
                    else if (s.ItemTypeCode == "D")
                    {
                        // A "D" line carries its discount in Amount instead, so DiscountAmount
                        // stays 0 and the discount is not counted twice.
                        discountAmt = 0;
                    }
                }

                return discountAmt;
            }
        }
    }

    /// <summary>
    /// Calculates the <c>InventoryTaxAmount</c> field value of an Inventory transaction object.
    /// </summary>
    public class InventoryTaxAmountCalculator : CurrencyCalculator,PelriNo.Sys.Interfaces.INotifyNoRecalcTaxAmount
    {
        private bool _NoRecalcTax = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="InventoryTaxAmountCalculator"/> class.
        /// </summary>
        public InventoryTaxAmountCalculator()
        {
            // Margin-scheme codes (TaxClass 7) tax only the margin over MSUnitCost, and always
            // treat the amount as tax-inclusive.
            Expression = "IIf(IsNull(TaxCode), 0, Iif(TaxCode.TaxClass == 7, ((SubAmount - MSUnitCost)* TaxRate) / (1 + TaxRate), IIf(IsTaxInclusive,(SubAmount * TaxRate) / (1 + TaxRate), SubAmount * TaxRate)))";
        }

        /// <summary>
        /// Boolean property indicating whether or not to recalculate tax amounts
        /// based on subject and property conditions during member value retrieval.
        /// By default returns false.
        /// </summary>
        public bool NoRecalcTax
        {
            get
            {
                return _NoRecalcTax;
            }
            set
            {
                _NoRecalcTax = value;
            }
        }

        /// <summary>
        /// Gets the value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <returns>The value of the member.</returns>
        public override object GetValue(object subject)
        {
            Session session = ((IXPSimpleObject)subject).Session;
            // Precision comes from VATPrecision and defaults to 2 places.
            int precision = PelriNo.BO.Maint.SystemData.GetSystemData<int>(session, "VATPrecision", 2);
            object v = Evaluate(subject, EvaluateExpression);
            decimal result = 0;
            if (v is decimal)
            {
                result = PelriNo.Common.AdjustmentHelper.RoundUp((decimal)v, precision, System.MidpointRounding.AwayFromZero);
            }

            // When NoRecalcTax is set, the rounded expression value is returned as it is and every
            // override below is skipped.
            if (!NoRecalcTax)
            {
                // retrieve values
                //
                PelriNo.BO.ITaxableAccountDetailItem titem = (PelriNo.BO.ITaxableAccountDetailItem)subject;
                decimal subAmount = titem.SubAmount;
                bool titemIsTaxInclusive = titem.IsTaxInclusive;

                if (titem.TaxCode != null)
                {
                    PelriNo.Common.TaxClass taxClass = titem.TaxCode.TaxClass;
                    // STI tax codes keep the expression result but cap it at the code's
                    // MaximumTaxAmount; all other codes are recalculated from SubAmount and
                    // TaxRate.
                    decimal taxCodeTaxRate = titem.TaxRate;
                    // calculate
                    //
                    if (titem.TaxCode.TaxDescription == PelriNo.Common.TaxDescription.STI)
                        result = result > titem.TaxCode.MaximumTaxAmount ? titem.TaxCode.MaximumTaxAmount : result;
                    else
                        result = titemIsTaxInclusive ? subAmount * taxCodeTaxRate / (1 + taxCodeTaxRate) : subAmount * taxCodeTaxRate;

                    // For a margin scheme, the unit cost is multiplied by the absolute Qty, so
                    // returns are treated like sales. Example: SubAmount 300, MSUnitCost 100, Qty
                    // 2, rate 0.2 exclusive gives (300 - 200) * 0.2 = 20.
                    if (taxClass == PelriNo.Common.TaxClass.MarginScheme && subject is PelriNo.BO.IMarginScheme)
                    {
                        decimal msUnitCost = ((PelriNo.BO.IMarginScheme)subject).MSUnitCost;
                        decimal qty = 1;
                        // With no positive unit cost, the margin override does not apply and the
                        // standard result is kept.
                        if (msUnitCost > 0)
                        {
                            if (subject is PelriNo.BO.IStockTransactionItem)
                            {
                                PelriNo.BO.IStockTransactionItem sti = (PelriNo.BO.IStockTransactionItem)subject;
                                qty = Math.Abs(sti.Qty);
                            }
                            msUnitCost = msUnitCost * qty;
                            result = titemIsTaxInclusive ? (subAmount - msUnitCost) * taxCodeTaxRate / (1 + taxCodeTaxRate) : (subAmount - msUnitCost) * taxCodeTaxRate;
                            // A negative margin gives no tax rather than a credit.
                            if (result < 0) result = 0;
                        }
                    }
                    result = PelriNo.Common.AdjustmentHelper.RoundUp(result, precision, System.MidpointRounding.AwayFromZero);

                }
                else result = 0;


                // A group ("T") line replaces its own tax with the rounded group subtotal of this
                // same member.
                PelriNo.BO.Stock.Stocks itemStock = Helpers.ObjectValueHelper.FindMemberValue<PelriNo.BO.Stock.Stocks>((IXPSimpleObject)subject, "Stock");
                if (itemStock != null)
                {
                    if (itemStock.ItemTypeCode == "T")
                    {
                        PelriNo.Common.Calculators.SubtotalCalculator calc = new PelriNo.Common.Calculators.SubtotalCalculator(new string[] { base.MemberInfo.Name });
                        result = calc.GetGroupSubtotal((PelriNo.BO.IInventoryDetailItem)subject, base.MemberInfo.Name);
                        result = PelriNo.Common.AdjustmentHelper.RoundUp(result, precision, System.MidpointRounding.AwayFromZero);
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Calculates the <c>InventoryWTaxAmount</c> field value of an Inventory transaction object.
    /// </summary>
    public class InventoryWTaxAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InventoryWTaxAmountCalculator"/> class.
        /// </summary>
        public InventoryWTaxAmountCalculator()
        {
            Expression = "Iif(IsTaxInclusive, (SubAmount * WTaxRate)/(1 + TaxRate), SubAmount * WTaxRate)";
        }

        /// <summary>
        /// Gets the value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <returns>The value of the member.</returns>
        public override object GetValue(object subject)
        {
            Session session = ((IXPSimpleObject)subject).Session;
            // Precision comes from WTaxPrecision and defaults to 2 places.
            int precision = PelriNo.BO.Maint.SystemData.GetSystemData<int>(session, "WTaxPrecision", 2);
            decimal v = 0;
            PelriNo.BO.Stock.Stocks itemStock = PelriNo.Helpers.ObjectValueHelper.FindMemberValue<PelriNo.BO.Stock.Stocks>((IXPSimpleObject)subject, "Stock");
            // A group ("T") line takes the group subtotal of this member; any other line uses the
            // expression.
            if (itemStock != null && itemStock.ItemTypeCode == "T")
            {
                PelriNo.Common.Calculators.SubtotalCalculator calc = new PelriNo.Common.Calculators.SubtotalCalculator(new string[] { base.MemberInfo.Name });
                v = calc.GetGroupSubtotal((PelriNo.BO.IInventoryDetailItem)subject, base.MemberInfo.Name);
                v = PelriNo.Common.AdjustmentHelper.RoundUp(v, precision, System.MidpointRounding.AwayFromZero);
            }
            else
            {
                // The expression result is rounded again here, half away from zero, so the
                // rounding mode used does not depend on GetValueWithPrecision.
                object objv = GetValueWithPrecision(subject, precision);
                if (objv is decimal) v = PelriNo.Common.AdjustmentHelper.RoundUp((decimal)objv, precision, System.MidpointRounding.AwayFromZero);
            }

            return v;
        }
    }

    /// <summary>
    /// Calculates the <c>InventoryWVatAmount</c> field value of an Inventory transaction object.
    /// </summary>
    public class InventoryWVatAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InventoryWVatAmountCalculator"/> class.
        /// </summary>
        public InventoryWVatAmountCalculator()
        {
            Expression = "Iif(IsTaxInclusive, (SubAmount * WVatRate)/(1 + TaxRate), SubAmount * WVatRate)";
        }

        /// <summary>
        /// Gets the value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <returns>The value of the member.</returns>
        public override object GetValue(object subject)
        {
            Session session = ((IXPSimpleObject)subject).Session;
            // Precision comes from WVATPrecision and defaults to 2 places.
            int precision = PelriNo.BO.Maint.SystemData.GetSystemData<int>(session, "WVATPrecision", 2);
            decimal v = 0;
            PelriNo.BO.Stock.Stocks itemStock = PelriNo.Helpers.ObjectValueHelper.FindMemberValue<PelriNo.BO.Stock.Stocks>((IXPSimpleObject)subject, "Stock");
            // Group lines total the member over their group; other lines evaluate the expression.
            if (itemStock != null && itemStock.ItemTypeCode == "T")
            {
                PelriNo.Common.Calculators.SubtotalCalculator calc = new PelriNo.Common.Calculators.SubtotalCalculator(new string[] { base.MemberInfo.Name });
                v = calc.GetGroupSubtotal((PelriNo.BO.IInventoryDetailItem)subject, base.MemberInfo.Name);
                v = PelriNo.Common.AdjustmentHelper.RoundUp(v, precision, System.MidpointRounding.AwayFromZero);
            }
            else
            {
                object objv = GetValueWithPrecision(subject, precision);
                if (objv is decimal) v = PelriNo.Common.AdjustmentHelper.RoundUp((decimal)objv, precision, System.MidpointRounding.AwayFromZero);
            }

            return v;
        }
    }


    /// <summary>
    /// Calculates the <c>SgstAmount</c> field value of an Inventory transaction object.
    /// </summary>
    public class SgstAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SgstAmountCalculator"/> class.
        /// </summary>
        public SgstAmountCalculator()
            : base("IIf(TaxCode.SGST > 0, TaxAmount * TaxCode.SGST / (TaxCode.SGST + TaxCode.CGST), 0m)")
        {
        }
    }

    /// <summary>
    /// Calculates the <c>CgstAmount</c> field value of an Inventory transaction object.
    /// </summary>
    public class CgstAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CgstAmountCalculator"/> class.
        /// </summary>
        public CgstAmountCalculator()
            : base("IIf(TaxCode.CGST > 0, TaxAmount - SgstAmount, 0m)")
        {
        }
    }

    /// <summary>
    /// Calculates the <c>IgstAmount</c> field value of an Inventory transaction object.
    /// </summary>
    public class IgstAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IgstAmountCalculator"/> class.
        /// </summary>
        public IgstAmountCalculator()
            : base("IIf(TaxCode.IGST > 0, TaxAmount, 0m)")
        {
        }
    }

    /// <summary>
    /// Calculates the <c>SgstAmountLocal</c> field value of an Inventory transaction object.
    /// </summary>
    public class SgstAmountLocalCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SgstAmountLocalCalculator"/> class.
        /// </summary>
        public SgstAmountLocalCalculator()
            : base("IIf(TaxCode.SGST > 0, TaxAmountLocal * TaxCode.SGST / (TaxCode.SGST + TaxCode.CGST), 0m)")
        {
        }
    }

    /// <summary>
    /// Calculates the <c>CgstAmountLocal</c> field value of an Inventory transaction object.
    /// </summary>
    public class CgstAmountLocalCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CgstAmountLocalCalculator"/> class.
        /// </summary>
        public CgstAmountLocalCalculator()
            : base("IIf(TaxCode.CGST > 0, TaxAmountLocal - SgstAmountLocal, 0m)")
        {
        }
    }

   

    /// <summary>
    /// Calculates the <c>IgstAmountLocal</c> field value of an Inventory transaction object.
    /// </summary>
    public class IgstAmountLocalCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IgstAmountLocalCalculator"/> class.
        /// </summary>
        public IgstAmountLocalCalculator()
            : base("IIf(TaxCode.IGST > 0, TaxAmountLocal, 0m)")
        {
        }
    }



    /// <summary>
    /// Calculates the <c>WTaxAmount</c> field value of an Inventory transaction object.
    /// </summary>
    public class WTaxAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WTaxAmountCalculator"/> class.
        /// </summary>
        public WTaxAmountCalculator()
        {
            // No WTaxCode means no withholding. When the amount is tax-inclusive, the base is
            // first divided by 1 + TaxRate.
            Expression = "IIf(IsNull(WTaxCode), 0, IIf(IsTaxInclusive, (SubAmount * WTaxRate) / (1 + TaxRate), SubAmount * WTaxRate))";
        }


        /// <summary>
        /// Gets the value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <returns>The value of the member.</returns>
        public override object GetValue(object subject)
        {

            Session session = ((IXPSimpleObject)subject).Session;
            // Precision comes from WTaxPrecision and defaults to 2 places.
            int precision = PelriNo.BO.Maint.SystemData.GetSystemData<int>(session, "WTaxPrecision", 2);
            object obj = Evaluate(subject, EvaluateExpression);
            decimal result = 0;
            if (obj is decimal) result = Common.AdjustmentHelper.RoundUp((decimal)obj, precision, System.MidpointRounding.AwayFromZero);

            return result;
        }

        /// <summary>
        /// Sets value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <param name="value">The value.</param>
        protected override void SetValue(object subject, object value)
        {
            base.SetValue(subject, value);
        }
    }

    /// <summary>
    /// Calculates the <c>DiscountAmount</c> field value of an Inventory transaction object.
    /// </summary>
    public class DiscountAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscountAmountCalculator"/> class.
        /// </summary>
        public DiscountAmountCalculator()
            : base("Amount * Discount")
        {

        }

        /// <summary>
        /// Called when [evaluate expression].
        /// </summary>
        /// <param name="os">The os.</param>
        /// <param name="e">The PelriNo.Sys.NotifyEvaluateEventArgs</param>
        protected override void OnObjectChanged(IObjectSpace os, PelriNo.Sys.NotifyEvaluateEventArgs e)
        {
            base.OnObjectChanged(os, e);
        }

        /// <summary>
        /// Gets the value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <returns>The value of the member.</returns>
        public override object GetValue(object subject)
        {
            XPClassInfo ci = ((IXPClassInfoProvider)subject).ClassInfo;
            decimal amount = 0;
            decimal discountAmt = 0;
            XPMemberInfo mi = ci.FindMember("Amount");
            if (mi != null) amount = (decimal)mi.GetValue(subject);

            // A zero Amount returns a zero discount at once.
            if (amount == 0) return discountAmt;
            else
            {
                XPMemberInfo discountMI = ci.FindMember("Discount");
                if (discountMI != null)
                {
                    XPMemberInfo stock = ci.FindMember("Stock");
                    if (stock == null) return 0m;
                    PelriNo.BO.Stock.Stocks s = stock.GetValue(subject) as PelriNo.BO.Stock.Stocks;
                    if (s == null) return 0m;

                    if (string.IsNullOrEmpty(s.ItemTypeCode))
                    {
                        string discountExpr = discountMI.GetValue(subject) as string;
                        if (string.IsNullOrEmpty(discountExpr)) return 0m;
                        // Unlike the inventory discount calculator, this one always uses
                        // ByValueAndPercentage and reads no per-unit setting.
                        discountAmt = Helpers.DiscountHelper.GetDiscountAmount(amount, discountExpr,Common.DiscountMethod.ByValueAndPercentage);
                    }
                    else if (s.ItemTypeCode == "T")
                    {
                        PelriNo.Common.Calculators.SubtotalCalculator calc = new PelriNo.Common.Calculators.SubtotalCalculator(new string[] { "DiscountAmount" });
                        discountAmt = calc.GetGroupSubtotal((PelriNo.BO.IInventoryDetailItem)subject, "DiscountAmount");
                    }
                    else if (s.ItemTypeCode == "D")
                    {
                        // A "D" line carries no DiscountAmount of its own.
                        discountAmt = 0;
                    }
                }

                return discountAmt;
            }
        }
    }

    // Local amount calculators
    // -----------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------
    /// <summary>
    /// Calculates the <c>AmountLocal</c> field value of a <c>TaxableTransactionItem</c> object.
    /// </summary>
    public class AmountLocalCalculator : SimpleLocalAmountCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AmountLocalCalculator"/> class.
        /// </summary>
        public AmountLocalCalculator()
            : base("Amount")
        {
        }
    }
    /// <summary>
    /// Calculates the <c>DiscountAmountLocal</c> field value of an Inventory transaction object.
    /// </summary>
    public class DiscountAmountLocalCalculator : SimpleLocalAmountCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscountAmountLocalCalculator"/> class.
        /// </summary>
        public DiscountAmountLocalCalculator()
            : base("DiscountAmount")
        {
        }
    }

    /// <summary>
    /// Calculates the <c>SubAmountLocal</c> field value of a <c>TaxableTransactionItem</c> object.
    /// </summary>
    public class SubAmountLocalCalculator : SimpleLocalAmountCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubAmountLocalCalculator"/> class.
        /// </summary>
        public SubAmountLocalCalculator()
            : base("SubAmount")
        {
        }
    }
    
    /// <summary>
    /// Calculates the <c>TaxAmountLocal</c> field value of a <c>TaxableTransactionItem</c> object.
    /// </summary>
    public class TaxAmountLocalCalculator : SimpleLocalAmountCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TaxAmountLocalCalculator"/> class.
        /// </summary>
        public TaxAmountLocalCalculator()
            : base("TaxAmount")
        {
        }
    }

    /// <summary>
    /// Calculates the <c>TaxExclusiveAmountLocal</c> field value of a <c>TaxableTransactionItem</c> object.
    /// </summary>
    public class TaxExclusiveAmountLocalCalculator : SimpleLocalAmountCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TaxExclusiveAmountLocalCalculator"/> class.
        /// </summary>
        public TaxExclusiveAmountLocalCalculator()
            : base("TaxExclusiveAmount")
        {
        }
    }

     /// <summary>
    /// Calculates the <c>NetAmountLocal</c> field value of a <c>TaxableTransactionItem</c> object.
    /// </summary>
    public class NetAmountLocalCalculator : SimpleLocalAmountCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetAmountLocalCalculator"/> class.
        /// </summary>
        public NetAmountLocalCalculator()
            : base("NetAmount")
        {
        }
    }
    /// <summary>
    /// Calculates the <c>WTaxAmountLocal</c> field value of a <c>TaxableTransactionItem</c> object.
    /// </summary>
    public class WTaxAmountLocalCalculator : SimpleLocalAmountCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WTaxAmountLocalCalculator"/> class.
        /// </summary>
        public WTaxAmountLocalCalculator()
            : base("WTaxAmount")
        {
        }
    }

    /// <summary>
    /// Calculates the <c>ServiceAmountLocal</c> field value of a <c>TaxableTransactionItem</c> object.
    /// </summary>
    public class ServiceAmountLocalCalculator : SimpleLocalAmountCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceAmountLocalCalculator"/> class.
        /// </summary>
         public ServiceAmountLocalCalculator()
            : base("ServiceAmount")
        {
        }
    }

    /// <summary>
    /// Calculates the <c>WVatAmountLocal</c> field value of a <c>TaxableTransactionItem</c> object.
    /// </summary>
    public class WVatAmountLocalCalculator : SimpleLocalAmountCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WVatAmountLocalCalculator"/> class.
        /// </summary>
        public WVatAmountLocalCalculator()
            : base("WVatAmount")
        {
        }
    }
    // local amount calculators end

    public class NetAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// For a tax-inclusive line SubAmount already holds the tax; otherwise TaxAmount is added.
        /// Example: SubAmount 100 and TaxAmount 12 give 112 exclusive, or 100 inclusive.
        /// </summary>
        public NetAmountCalculator()
            : base("IIf(IsTaxInclusive, SubAmount, SubAmount + TaxAmount)")
        {
        }
    }
}
