/*
 * Keeps a cache of calculators for each type and runs them against XPO objects. The first request
 * for a type stores an empty list and fills it from EvaluateExpressionHelper.CollectCalculators;
 * later requests reuse the cached list. AddCalculator appends extra calculators to that same list.
 * Recalculate runs every cached calculator, or only those whose member name is listed, while
 * NotifyPropertyChanged picks the calculators an edited property may affect.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Helpers;

namespace PelriNo.Calculators
{
    public sealed class ObjectEvaluator: IObjectEvaluator
    {
        /// <summary>
        /// Keyed by the XAF type info of the object's runtime type. Each list holds the collected
        /// calculators followed by any added through AddCalculator.
        /// </summary>
        private readonly Dictionary<ITypeInfo, List<IEvaluateExpression>> _calculators = new Dictionary<ITypeInfo, List<IEvaluateExpression>>();

        /// <summary>
        /// Initialize a new instance of the ObjectEvaluator class.
        /// </summary>
        public ObjectEvaluator() { }

        /// <summary>
        /// Perform re-calculation of the target object’s calculated memebers.
        /// </summary>
        public void Recalculate(IXPSimpleObject targetObject)
        {
            if (targetObject == null)
                return;
            List<IEvaluateExpression> calculators = GetObjectCalculators(targetObject);
            foreach (IEvaluateExpression calculator in calculators)
            {
                // A calculator runs only when its TypeInfo.Type equals the object's exact runtime
                // type.
                if (targetObject.GetType() == calculator.TypeInfo.Type) calculator.Update(targetObject);
            }
        }

        /// <summary>
        /// Perform re-calculation of the target object’s calculated memebers that are in the list.
        /// </summary>
        public void Recalculate(IXPSimpleObject targetObject, string[] members)
        {
            if (targetObject == null) return;
            List<IEvaluateExpression> calculators = GetObjectCalculators(targetObject);
            // The members array must not be null. Names are matched exactly against each
            // calculator's member name.
            var toBeCalculateExpressions = calculators.Where(c => members.Contains(c.MemberInfo.Name)).ToArray();
            foreach (IEvaluateExpression calculator in toBeCalculateExpressions)
            {
                if (targetObject.GetType() == calculator.TypeInfo.Type) calculator.Update(targetObject);
            }
        }

        private List<IEvaluateExpression> GetObjectCalculators(IXPSimpleObject targetObject)
        {
            Type objectType = targetObject.GetType();
            ITypeInfo objTypeInfo = XafTypesInfo.Instance.FindTypeInfo(objectType);
            // The empty list is stored before collecting because CollectCalculators looks it up by
            // this key.
            if (!_calculators.ContainsKey(objTypeInfo))
            {
                _calculators[objTypeInfo] = new List<IEvaluateExpression>();
                CollectCalculators(objTypeInfo);
            }
            var result = _calculators[objTypeInfo];
            return result;
        }

        /// <summary>
        /// Notify the object that a certain property has been changed so that the associated
        /// calculated expression can be updated.
        /// </summary>
        public void NotifyPropertyChanged(IXPSimpleObject targetObject, string propertyName)
        {
            if (targetObject == null) return;
            List<IEvaluateExpression> calculators = GetObjectCalculators(targetObject);
            foreach (IEvaluateExpression calculator in calculators)
            {
                if(calculator is ExpressionCalculator)
                {
                    var expr = (calculator as ExpressionCalculator);
                    // An expression calculator runs when its expression is empty, when its
                    // expression text contains the property name, or when Stock changed. The match
                    // is a substring test, so a change to Amount also runs an expression that
                    // mentions only [AmountLocal].
                    if((string.IsNullOrEmpty(expr.EvaluateExpression) || expr.EvaluateExpression.Contains(propertyName)) || 
                        propertyName == "Stock")
                        calculator.Update(targetObject);
                }
                else
                {
                    // Calculators that are not expression calculators have no text to test, so
                    // they run on every property change.
                    calculator.Update(targetObject);
                }
                
            }
        }

        /// <summary>
        /// Add a calculator to the list of calculators that are associated with the given
        /// type.
        /// </summary>
        public void AddCalculator(ITypeInfo typeInfo, IMemberInfo member)
        {
            // For a type not seen before, the collected calculators are loaded first and the new
            // one is appended after them. Adding the same member twice gives two entries.
            if (!_calculators.ContainsKey(typeInfo))
            {
                _calculators[typeInfo] = new List<IEvaluateExpression>();
                CollectCalculators(typeInfo);
            }
            List<IEvaluateExpression> calcList = _calculators[typeInfo];
            calcList.Add(EvaluateExpressionHelper.GetCalculator(typeInfo, member));
        }

        private void CollectCalculators(ITypeInfo typeInfo)
        {
            List<IEvaluateExpression> calcList = _calculators[typeInfo];
            calcList.AddRange(EvaluateExpressionHelper.CollectCalculators(typeInfo));
        }
    }
}
