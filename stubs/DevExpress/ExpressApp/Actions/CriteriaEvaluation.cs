// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Actions): evaluates an
// action's target-objects criteria on an object with the object layer's evaluator.
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp.Actions
{
    static class CriteriaEvaluation
    {
        internal static bool Fit(object obj, string criteria)
        {
            CriteriaOperator parsed = CriteriaOperator.Parse(criteria);
            EvaluatorContextDescriptor descriptor = obj is IXPSimpleObject persistent
                ? persistent.ClassInfo.GetEvaluatorContextDescriptor()
                : EvaluatorContextDescriptorDefault.Instance;
            return new ExpressionEvaluator(descriptor, parsed).Fit(obj);
        }
    }
}
