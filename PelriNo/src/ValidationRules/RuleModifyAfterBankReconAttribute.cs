/*
 * Applies RuleModifyAfterBankRecon to a class using the AllowModifyAfterBankRecon option with a
 * default of false and the criteria Not IsNull(DocCode). Failures are reported as warnings, and a
 * missing Id becomes Foo_Rule_AllowModifyAfterBankRecon for a class named Foo.
 */
namespace PelriNo.ValidationRules
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class RuleModifyAfterBankReconAttribute : RuleCriteriaBySystemOptionAttribute
    {
        public RuleModifyAfterBankReconAttribute() : base(
            "AllowModifyAfterBankRecon", 
            "Not IsNull(DocCode)", 
            false)
        {
            ResultType = DevExpress.Persistent.Validation.ValidationResultType.Warning;
        }

        protected override System.Type RuleType => typeof(RuleModifyAfterBankRecon);

        protected override void OnSetDeclaringClass(System.Type classType)
        {
            if (string.IsNullOrEmpty(Properties.Id))
                Properties.Id = string.Format("{0}_Rule_AllowModifyAfterBankRecon", classType.Name);

            base.OnSetDeclaringClass(classType);
        }
    }
}
