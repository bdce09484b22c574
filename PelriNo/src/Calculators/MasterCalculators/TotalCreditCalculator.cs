/*
 * Defines two sum calculators that total NetCreditForeign and NetCreditLocal over the owner's
 * Details collection. If the owner has no Details member, FindMember gives null and SumCalculator
 * setup throws.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using PelriNo.Interfaces;
using PelriNo.Sys;

namespace PelriNo.Calculators.MasterCalculators {
    public class TotalCreditCalculator : SumCalculator {
        public TotalCreditCalculator() : base("NetCreditForeign") { }

        protected override IMemberInfo GetSumCollectionMember() {
            return TypeInfo.FindMember("Details");
        }
    }

    public class TotalCreditLocalCalculator : SumCalculator {
        public TotalCreditLocalCalculator() : base("NetCreditLocal") { }

        protected override IMemberInfo GetSumCollectionMember() {
            return TypeInfo.FindMember("Details");
        }
    }
}
