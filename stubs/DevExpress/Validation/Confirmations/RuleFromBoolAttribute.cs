// Stand-in for the vendor's validation confirmations (DevExpress.Persistent.Validation.Confirmations):
// a rule from a bool member, whose Warning results the user is asked to confirm.
using System;

namespace DevExpress.Persistent.Validation.Confirmations
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class RuleFromBoolAttribute : RuleFromBoolPropertyAttribute
    {
        public RuleFromBoolAttribute() { }
        public RuleFromBoolAttribute(string targetContextIDs) : base(targetContextIDs) { }
    }
}
