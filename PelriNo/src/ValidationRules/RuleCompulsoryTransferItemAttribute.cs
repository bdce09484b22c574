/*
 * Class-level criteria rule for transfer items that runs on save and only checks objects whose UOM
 * is not null. Such an object is valid when CompulsoryTransferItem is false, or when both
 * CompulsoryTransferItem and IsTransferItem are true. The message names the source passed in; for
 * example, source "Sales Order" gives "Item must be transferred from a Sales Order!".
 */
using DevExpress.Persistent.Validation;

namespace PelriNo.ValidationRules
{
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
    public class RuleCompulsoryTransferItemAttribute : RuleCriteriaAttribute
    {
        public RuleCompulsoryTransferItemAttribute(string source)
            : base(DefaultContexts.Save, "(CompulsoryTransferItem = true And IsTransferItem = true) Or CompulsoryTransferItem = false")
        {
            this.TargetCriteria = "Not IsNull(UOM)";
            this.CustomMessageTemplate = string.Format("Item must be transferred from a {0}!", source);
        }

        protected override void EnsurePropertiesAreCorrectlyAssignedCore()
        {
            base.EnsurePropertiesAreCorrectlyAssignedCore();
        }

        /// <summary>
        /// Fills in only a missing Id; for example, class Foo gets Foo_Rule_Compulsory_Transfer.
        /// </summary>
        protected override void OnSetDeclaringClass(System.Type classType)
        {
            if (string.IsNullOrEmpty(base.Properties.Id))
                base.Properties.Id = string.Format("{0}_Rule_Compulsory_Transfer", classType.Name);

            base.OnSetDeclaringClass(classType);
        }
    }
}
