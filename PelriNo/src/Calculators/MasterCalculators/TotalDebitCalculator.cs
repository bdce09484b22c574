/*
 * Defines sum calculators that total NetDebitForeign and NetDebitLocal over the owner's Details
 * collection. Their OnObjectChanged overrides only call the SumCalculator handler, so they react
 * to child changes exactly as the base does.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using PelriNo.Interfaces;
using PelriNo.Sys;

namespace PelriNo.Calculators.MasterCalculators {
    public class TotalDebitCalculator : SumCalculator {
        public TotalDebitCalculator() : base("NetDebitForeign") { }

        protected override void OnObjectChanged(IObjectSpace os, NotifyEvaluateEventArgs e) {
            base.OnObjectChanged(os, e);
        }

        /// <summary>
        /// The Details member is looked up by name, so renaming that collection makes setup throw.
        /// </summary>
        protected override IMemberInfo GetSumCollectionMember() {
            return TypeInfo.FindMember("Details");
        }
    }

    public class TotalDebitLocalCalculator : SumCalculator {
        public TotalDebitLocalCalculator() : base("NetDebitLocal") { }
        protected override void OnObjectChanged(IObjectSpace os, NotifyEvaluateEventArgs e) {
            base.OnObjectChanged(os, e);
        }

        protected override IMemberInfo GetSumCollectionMember() {
            return TypeInfo.FindMember("Details");
        }
    }
}
