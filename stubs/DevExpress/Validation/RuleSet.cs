// Stand-in for the vendor's validation (DevExpress.Persistent.Validation): the rule set that
// collects the rules declared on a class (rule attributes on the class and its members) and checks
// objects for a context; a failed check raises a ValidationException naming the broken rules.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.ExpressApp;

namespace DevExpress.Persistent.Validation
{
    public static class Validator
    {
        public static RuleSet RuleSet { get; } = new RuleSet();
    }

    public class CustomNeedToValidateRuleEventArgs : EventArgs
    {
        public CustomNeedToValidateRuleEventArgs(IRule rule, object target, ContextIdentifier context)
        {
            Rule = rule;
            Target = target;
            ContextId = context;
        }
        public IRule Rule { get; }
        public object Target { get; }
        public ContextIdentifier ContextId { get; }
        public bool NeedToValidateRule { get; set; } = true;
        public bool Handled { get; set; }
    }

    public class RuleValidationResult
    {
        public RuleValidationResult(IRule rule, object target, ValidationState state, string errorMessage)
        {
            Rule = rule;
            Target = target;
            State = state;
            ErrorMessage = errorMessage;
        }
        public IRule Rule { get; }
        public object Target { get; }
        public ValidationState State { get; }
        public string ErrorMessage { get; }
        public ValidationResultType ResultType => Rule.Properties.ResultType;
    }

    public class RuleSetValidationResult
    {
        public List<RuleValidationResult> Results { get; } = new List<RuleValidationResult>();
        public IEnumerable<RuleValidationResult> Failed => Results.Where(r => r.State == ValidationState.Invalid);
        /// <summary>Invalid when a rule of result type Error failed; failed Warnings leave it Valid.</summary>
        public ValidationState State => Failed.Any(r => r.ResultType == ValidationResultType.Error) ? ValidationState.Invalid : ValidationState.Valid;

        public string GetFormattedErrorMessage() =>
            string.Join(Environment.NewLine, Failed.Select(r => " - " + r.ErrorMessage + " [" + r.Rule.Id + "]"));
    }

    public class ValidationException : Exception
    {
        public ValidationException(RuleSetValidationResult result)
            : base("Data Validation Error: the following rules are broken:" + Environment.NewLine + result.GetFormattedErrorMessage())
        {
            Result = result;
        }
        public RuleSetValidationResult Result { get; }
    }

    public class RuleSet
    {
        private static readonly ConcurrentDictionary<Type, IList<RuleBase>> rulesByType = new ConcurrentDictionary<Type, IList<RuleBase>>();

        /// <summary>Lets a handler decide (Handled) whether a rule is checked for a target.</summary>
        public static event EventHandler<CustomNeedToValidateRuleEventArgs> CustomNeedToValidateRule;

        /// <summary>The rules declared on the type: rule attributes of the class and of its members.</summary>
        public IList<RuleBase> GetRules(Type type) => rulesByType.GetOrAdd(type, t =>
        {
            var rules = new List<RuleBase>();
            foreach (RuleBaseAttribute attribute in t.GetCustomAttributes(typeof(RuleBaseAttribute), true))
                rules.Add(attribute.CreateRule(t, null));
            foreach (PropertyInfo property in t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                foreach (RuleBaseAttribute attribute in property.GetCustomAttributes(typeof(RuleBaseAttribute), true))
                    rules.Add(attribute.CreateRule(property.DeclaringType, property));
            return rules;
        });

        /// <summary>Checks the targets for the context without raising.</summary>
        public RuleSetValidationResult ValidateAllTargets(IObjectSpace objectSpace, IEnumerable targets, ContextIdentifier context)
        {
            var result = new RuleSetValidationResult();
            foreach (object target in targets)
            {
                if (target == null) continue;
                foreach (RuleBase rule in GetRules(target.GetType()))
                {
                    if (!rule.IsTargetOf(target, context)) continue;
                    var args = new CustomNeedToValidateRuleEventArgs(rule, target, context);
                    CustomNeedToValidateRule?.Invoke(this, args);
                    if (args.Handled && !args.NeedToValidateRule) continue;
                    result.Results.Add(rule.Validate(target, objectSpace));
                }
            }
            return result;
        }

        public RuleSetValidationResult ValidateTarget(IObjectSpace objectSpace, object target, ContextIdentifier context) =>
            ValidateAllTargets(objectSpace, new[] { target }, context);

        /// <summary>Checks the target; raises a ValidationException when an Error rule fails.</summary>
        public RuleSetValidationResult Validate(IObjectSpace objectSpace, object target, ContextIdentifier context) =>
            ValidateAll(objectSpace, new[] { target }, context);

        /// <summary>Checks the targets (for example an object space's objects to save); raises a ValidationException when an Error rule fails.</summary>
        public RuleSetValidationResult ValidateAll(IObjectSpace objectSpace, IEnumerable targets, ContextIdentifier context)
        {
            RuleSetValidationResult result = ValidateAllTargets(objectSpace, targets, context);
            if (result.State == ValidationState.Invalid) throw new ValidationException(result);
            return result;
        }
    }
}
