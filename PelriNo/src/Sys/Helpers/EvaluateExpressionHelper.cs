/*
 * Creates calculator objects for a business type's computed members from CalculatedValue
 * attributes on its properties and CalculatedMember attributes on its class and bases.
 * CollectCalculators gathers every one for a type, and GetCalculator finds the one for a single
 * member. Both go through Create, which instantiates the calculator and binds it to its type,
 * member and expression when it supports ISetupEvaluateExpression.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.ExpressApp.DC;
using PelriNo.Sys.Interfaces;

namespace PelriNo.Sys.Helpers
{
    /// <summary>
    /// Creates the calculators a type declares: one per member marked CalculatedValue and one per
    /// CalculatedMember on the class. A member declared again in a subclass keeps the subclass's
    /// calculator only.
    /// </summary>
    public static class EvaluateExpressionHelper
    {
        public static IList<IEvaluateExpression> CollectCalculators(ITypeInfo typeInfo)
        {
            var result = new List<IEvaluateExpression>();
            var members = new HashSet<string>();
            // The walk starts at the most derived type, so its declarations claim a member name
            // before any base class does.
            for (Type type = typeInfo.Type; type != null && type != typeof(object); type = type.BaseType)
            {
                // DeclaredOnly makes each level report only its own properties, so inherited ones
                // are met once, at the level that declares them. NonPublic lets private calculated
                // properties count.
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    var attribute = property.GetCustomAttribute<CalculatedValueAttribute>(false);
                    // HashSet.Add is false for a name already claimed. On each level, property
                    // attributes are checked before class attributes, so there a property's
                    // CalculatedValue wins over a CalculatedMember of the same name.
                    if (attribute != null && members.Add(property.Name))
                        result.Add(Create(typeInfo, typeInfo.FindMember(property.Name), attribute.CalculatorType, attribute.Expression));
                }
                foreach (CalculatedMemberAttribute attribute in type.GetCustomAttributes(typeof(CalculatedMemberAttribute), false))
                {
                    if (members.Add(attribute.MemberName))
                        result.Add(Create(typeInfo, typeInfo.FindMember(attribute.MemberName), attribute.CalculatorType, attribute.Expression));
                }
            }
            return result;
        }

        /// <summary>
        /// The calculator of one member, from its CalculatedValue attribute, else from a
        /// CalculatedMember attribute of the type; null when the member has neither.
        /// </summary>
        public static IEvaluateExpression GetCalculator(ITypeInfo typeInfo, IMemberInfo member)
        {
            PropertyInfo property = typeInfo.Type.GetProperty(member.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // Unlike CollectCalculators, any CalculatedValue on the property, even one from a base
            // class, is chosen before the class attributes are searched.
            var valueAttribute = property?.GetCustomAttribute<CalculatedValueAttribute>(true);
            if (valueAttribute != null)
                return Create(typeInfo, member, valueAttribute.CalculatorType, valueAttribute.Expression);
            foreach (CalculatedMemberAttribute attribute in typeInfo.Type.GetCustomAttributes(typeof(CalculatedMemberAttribute), true))
            {
                if (attribute.MemberName == member.Name)
                    return Create(typeInfo, member, attribute.CalculatorType, attribute.Expression);
            }
            return null;
        }

        private static IEvaluateExpression Create(ITypeInfo typeInfo, IMemberInfo member, Type calculatorType, string expression)
        {
            // Passing true lets a calculator with a non-public parameterless constructor be
            // created.
            object calculator = Activator.CreateInstance(calculatorType, true);
            (calculator as ISetupEvaluateExpression)?.Setup(typeInfo, member, expression);
            // The cast throws InvalidCastException when the calculator type does not implement
            // IEvaluateExpression.
            return (IEvaluateExpression)calculator;
        }
    }
}
