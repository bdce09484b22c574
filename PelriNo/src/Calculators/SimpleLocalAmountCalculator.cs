/*
 * Base for calculators that turn a member's amount into local currency by multiplying it by the
 * CurrencyRate of the owner's single multi-currency reference. Setup finds that reference and
 * builds the product expression. GetValue evaluates the product and rounds it, using system-option
 * precisions for TaxAmount, WTaxAmount and WVatAmount. Change handling recalculates the owner when
 * a property in its expression changes. When the referenced object's CurrencyRate changes, it
 * recalculates every object of this type that refers to it.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Common;
using PelriNo.Interfaces;

namespace PelriNo.Calculators {
    public abstract class SimpleLocalAmountCalculator : ExpressionCalculator {
        /// <summary>
        /// Built in OnSetupExpression as the member times the reference's CurrencyRate. GetValue
        /// evaluates this string.
        /// </summary>
        string _fullExpression;
        IMemberInfo _multiCurrencyMember;
        protected SimpleLocalAmountCalculator() {
        }

        protected SimpleLocalAmountCalculator(string expression) : base(expression) {
        }

        protected override void OnObjectChanged(IObjectSpace objectSpace, NotifyEvaluateEventArgs e) {
            // Objects that are not XPO objects are ignored. OnSetupExpression must already have
            // run, because _multiCurrencyMember is read below.
            if (!(e.Object is IXPSimpleObject operand)) {
                return;
            }
            if (_multiCurrencyMember.MemberType == operand.GetType() && e.PropertyName == "CurrencyRate") {
                if (!e.Handled) {
                    var os = (XPObjectSpace)objectSpace;
                    var session = os.Session;
                    // Collects every object in the session that refers to the changed one, with
                    // in-transaction changes counted. Only objects of exactly this calculator's
                    // type are recalculated.
                    var collection = session.CollectReferencingObjects(operand, PersistentCriteriaEvaluationBehavior.InTransaction, false);
                    foreach (var item in collection) {
                        if (item.GetType() == TypeInfo.Type) {
                            Update(item);
                        }
                    }
                }
            }
            else if (TypeInfo.Type == operand.GetType() && IsPropertyUsedInExpression(Expression, e.PropertyName)) {
                Update(operand);
            }
        }

        public override object GetValue(object subject) {
            // A null evaluation returns 0, not null.
            decimal result = 0;
            var evaluateResult = Evaluate(subject, _fullExpression);
            if (evaluateResult != null) {
                int precision = 2;
                // The precision depends on the text before the first '*', which is the bracketed
                // source member. For example, '[TaxAmount] * [Currency].[CurrencyRate]' gives
                // '[TaxAmount]'.
                var expressionFirstPart = _fullExpression.Split('*')[0].Trim();
                if (expressionFirstPart == "[TaxAmount]") {
                    // A missing GlobalData instance or an empty option keeps 2, and an explicit 0
                    // also falls back to 2. A value that is not numeric makes int.Parse throw.
                    var vatPrecision = GlobalData.Instance?.SystemOptions["VATPrecision"];
                    if (!string.IsNullOrEmpty(vatPrecision))
                        precision = int.Parse(vatPrecision);

                    if (precision == 0)
                        precision = 2;
                }
                else if (expressionFirstPart == "[WTaxAmount]") {
                    var wtaxPrecision = GlobalData.Instance?.SystemOptions["WTaxPrecision"];
                    if (!string.IsNullOrEmpty(wtaxPrecision))
                        precision = int.Parse(wtaxPrecision);

                    if (precision == 0)
                        precision = 2;
                }
                else if (expressionFirstPart == "[WVatAmount]") {
                    var wvatPrecision = GlobalData.Instance?.SystemOptions["WVATPrecision"];
                    if (!string.IsNullOrEmpty(wvatPrecision))
                        precision = int.Parse(wvatPrecision);

                    if (precision == 0)
                        precision = 2;
                }

                result = Convert.ToDecimal(evaluateResult).RoundUp(precision, MidpointRounding.AwayFromZero);
            }
            return result;
        }

        /// <summary>
        /// Exactly one public member typed as IMultiCurrency is required. With none the field stays
        /// null and Guard throws; with two or more a UserFriendlyException is thrown.
        /// </summary>
        protected override void OnSetupExpression(ITypeInfo typeInfo, IMemberInfo memberInfo, string expression) {
            var multiCurrencyMember = TypeInfo.Members
                .Where(o => o.IsPublic && typeof(IMultiCurrency).IsAssignableFrom(o.MemberType));
            var multiCurrencyMembers = multiCurrencyMember.ToArray();
            if (multiCurrencyMembers.Length == 1) {
                _multiCurrencyMember = multiCurrencyMembers[0];
            }
            else if (multiCurrencyMembers.Length > 1) {
                throw new UserFriendlyException("More than one multi-currency members found!");
            }
            Guard.ArgumentNotNull(_multiCurrencyMember, "multiCurrencyMember");
            _fullExpression =
                $"[{expression}] * [{_multiCurrencyMember.Name}].[CurrencyRate]";
        }
    }
}
