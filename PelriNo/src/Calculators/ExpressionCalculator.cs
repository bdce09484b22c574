/*
 * Evaluates a criteria string against an XPO object and writes the result into one member of that
 * object. The evaluation uses the object's class info, its session's case sensitivity and the
 * session's custom functions. Setup through ISetupEvaluateExpression must run before Update or
 * OnObjectChanged, because both read the type and member that Setup stores. Update compares the
 * member's current value with a fresh evaluation and calls SetValue only when they differ.
 * SetValue assigns the member and re-raises the change through the object's XPObjectSpace.
 * OnObjectChanged updates an object of the configured class when the changed property's bracketed
 * name appears in the parsed expression.
 */
using System.ComponentModel;
using System;
using System.Linq;
using System.Collections.Generic;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;

namespace PelriNo.Calculators {
    /// <summary>
    /// Base calculator that evaluates a criteria expression against an XPO object and writes the
    /// result to one member only when the value changed.
    /// </summary>
    public class ExpressionCalculator : IValueCalculator, IEvaluateExpression, ISetupEvaluateExpression, INotifyEvaluateExpression {
        ITypeInfo _typeInfo;
        IMemberInfo _memberInfo;
        /// <summary>
        /// Set by the constructor and replaced by Setup only when Setup receives a non-empty
        /// expression.
        /// </summary>
        protected string Expression;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExpressionCalculator() : base() {
        }

        public ExpressionCalculator(string expression) {
            Expression = expression;
        }

        public ITypeInfo TypeInfo {
            get { return _typeInfo; }
        }

        public IMemberInfo MemberInfo {
            get { return _memberInfo; }
        }

        public string EvaluateExpression {
            get { return Expression; }
        }

        public virtual object GetValue(object theObject) {
            // The guard throws when no expression was ever supplied, before any evaluation is
            // attempted.
            Guard.ArgumentIsNotNullOrEmpty(Expression, "expression");
            return Evaluate(theObject, Expression);
        }

        public virtual void Update(object updateObject) {
            Guard.ArgumentNotNull(updateObject, "updateObject");
            // The match is exact, so an instance of a subclass of the configured type is rejected.
            // This check also requires Setup to have run first.
            if (updateObject.GetType() != _typeInfo.Type) {
                throw new InvalidOperationException(string.Format(
                    "Target type mismatch!{0}Target Type: {1}{0}Current Type: {2}", Environment.NewLine,
                    _typeInfo.FullName, updateObject.GetType().FullName));
            }
            // The comparison avoids redundant sets and property-changed notifications, which could
            // otherwise cascade into further recalculation.
            var oldValue = _memberInfo.GetValue(updateObject);
            var newValue = GetValue(updateObject);
            // Equals compares boxed values, so 5m against 5m skips the set, while 5m against an
            // int 5 counts as a change.
            if (!Equals(oldValue, newValue)) {
                SetValue(updateObject, newValue);
            }
        }

        public void RaiseObjectChanged(IObjectSpace objectSpace, NotifyEvaluateEventArgs args) {
            OnObjectChanged(objectSpace, args);
        }

        protected object Evaluate(object subject, string expression) {
            // The subject must be an XPO object that provides class info; otherwise the cast
            // throws.
            var session = ((IXPSimpleObject)subject).Session;
            var classInfo = ((IXPClassInfoProvider)subject).ClassInfo;
            // The expression is parsed again on every call; nothing is cached between evaluations.
            var criteria = DevExpress.Data.Filtering.CriteriaOperator.Parse(expression);
            // The class's descriptor lets property paths resolve against the object's metadata.
            ExpressionEvaluator eval = new ExpressionEvaluator(classInfo.GetEvaluatorContextDescriptor(), criteria, session.CaseSensitive, session.Dictionary.CustomFunctionOperators);
            object result = null;
            try {
                result = eval.Evaluate(subject);
            }
            catch (Exception) {
                // Evaluation errors reach the caller unchanged.
                throw;
            }
            return result;
        }

        protected virtual void SetValue(object subject, object value) {
            // Setup must have supplied the member, otherwise the guard throws here before anything
            // is assigned.
            Guard.ArgumentNotNull(_memberInfo, "memberInfo");
            _memberInfo.SetValue(subject, value);
            // The change is re-raised through the object space so dependent calculators and the UI
            // see it.
            RefreshMember(subject, _memberInfo.Name);
        }

        protected void RefreshMember(object subject, string propertyName) {
            // When the object has no XPObjectSpace, no notification is raised and only the direct
            // assignment remains.
            var objectSpace = XPObjectSpace.FindObjectSpaceByObject(subject) as XPObjectSpace;
            objectSpace?.RaiseObjectPropertyChanged(subject, propertyName);
        }

        protected virtual void OnObjectChanged(IObjectSpace objectSpace, NotifyEvaluateEventArgs e) {
            // Only property-level changes on objects of exactly the configured class are handled;
            // a null PropertyName is ignored.
            if (e.Object is IXPSimpleObject changedObject && e.PropertyName != null && _typeInfo.Type ==
                changedObject.ClassInfo.ClassType) {
                if (IsExpressionValueChanged(e.PropertyName)) {
                    Update(changedObject);
                }
            }
        }

        /// <summary>
        /// Subclasses can override this to react to properties the expression does not name, for
        /// example ones read by their own SetValue.
        /// </summary>
        protected virtual bool IsExpressionValueChanged(string changedPropertyName) {

            return IsPropertyUsedInExpression(Expression, changedPropertyName);
        }

        protected bool IsPropertyUsedInExpression(string expression, string propertyName) {
            if (string.IsNullOrEmpty(expression))
                return false;

            // Parsing normalises the expression, so the bracketed-name match works even for names
            // written without brackets. It can still match a name inside a path such as
            // [A].[Name].
            var criteria = DevExpress.Data.Filtering.CriteriaOperator.Parse(expression);
            // For Qty * Price, a change to Price matches "[Price]", while a change to Pri does
            // not, because the closing bracket is part of the search.
            return criteria.ToString().Contains($"[{propertyName}]");
        }

        protected virtual void OnSetupExpression(ITypeInfo typeInfo, IMemberInfo memberInfo, string expression)
        {
        }

        public override string ToString() {
            // The null-conditional access lets this work before Setup, printing empty type and
            // member names.
            return string.Format("{0} - {1} = {2}", _typeInfo?.FullName, _memberInfo?.Name, Expression);
        }

        ITypeInfo IEvaluateExpression.TypeInfo => _typeInfo;

        IMemberInfo IEvaluateExpression.MemberInfo => _memberInfo;

        string IEvaluateExpression.EvaluateExpression => Expression;

        object IValueCalculator.GetValue(object theObject) {
            return GetValue(theObject);
        }

        object IValueCalculator.GetValue(object theObject, string expression) {
            // Evaluates any expression against the object without touching the member or the
            // stored Expression.
            return Evaluate(theObject, expression);
        }

        void IEvaluateExpression.Update(object subject) {
            Update(subject);
        }

        void ISetupEvaluateExpression.Setup(ITypeInfo typeInfo, IMemberInfo memberInfo, string expression) {
            _typeInfo = typeInfo;
            _memberInfo = memberInfo;
            // A null or empty expression keeps the one passed to the constructor.
            if (!string.IsNullOrEmpty(expression)) {
                Expression = expression;
            }
            // Receives the effective expression, which is the constructor's expression when none
            // was passed; it is empty here so subclasses can extend setup.
            OnSetupExpression(typeInfo, memberInfo, Expression);
        }
    }
}
