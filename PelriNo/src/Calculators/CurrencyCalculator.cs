/*
 * Evaluates the base expression and, when it yields a value, converts it to decimal and passes it
 * through RoundUp with away-from-zero midpoints. GetValue uses two places and
 * GetValueWithPrecision uses a place count the caller chooses.
 */
using System.ComponentModel;
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Filtering;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata.Helpers;
using DevExpress.Xpo.Helpers;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;

namespace PelriNo.Calculators {
    public class CurrencyCalculator : ExpressionCalculator {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CurrencyCalculator() : base() {
        }

        public CurrencyCalculator(string expression) : base(expression) {
        }

        protected override void OnObjectChanged(IObjectSpace objectSpace, NotifyEvaluateEventArgs e) {
            base.OnObjectChanged(objectSpace, e);
            
        }

        /// <summary>
        /// A null base result is returned as null without rounding. Any other value goes through
        /// Convert.ToDecimal, so a result that is not numeric makes this throw.
        /// </summary>
        public override object GetValue(object theObject) {
            var base_value = base.GetValue(theObject);
            if (base_value != null)
                base_value = Convert.ToDecimal(base_value).RoundUp(2, MidpointRounding.AwayFromZero);
            return base_value;
        }

        /// <summary>
        /// Reads like GetValue, but the caller sets the place count. The default of 2 gives the
        /// same result as GetValue.
        /// </summary>
        public object GetValueWithPrecision(object theObject, int precision = 2)
        {
            var base_value = base.GetValue(theObject);
            if (base_value != null)
                base_value = Convert.ToDecimal(base_value).RoundUp(precision, MidpointRounding.AwayFromZero);
            return base_value;
        }
    }
}
