// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Utils): captions of
// classes and enum values, localized texts, argument guards.
using System;
using System.Linq;
using System.Reflection;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.Utils
{
    public class CaptionHelper
    {
        /// <summary>The display name of a class given by its full name (the class name split into words when it has none).</summary>
        public static string GetClassCaption(string classFullName)
        {
            ITypeInfo typeInfo = XafTypesInfo.Instance.PersistentTypes.FirstOrDefault(t => t.FullName == classFullName);
            if (typeInfo != null) return ModelApplication.ClassCaption(typeInfo);
            string name = classFullName?.Split('.').Last();
            return name == null ? null : XafMemberInfo.CaptionFromName(name);
        }

        /// <summary>The display text of a value: an enum value's display name, else its text.</summary>
        public static string GetDisplayText(object value)
        {
            if (value is Enum) return new EnumDescriptor(value.GetType()).GetCaption(value);
            return value?.ToString() ?? string.Empty;
        }

        /// <summary>A text of the application's localization group; with no localized texts here, the item's name.</summary>
        public static string GetLocalizedText(string groupPath, string itemName) => itemName;
    }

    public class EnumDescriptor
    {
        public EnumDescriptor(Type enumType) { EnumType = enumType; }

        public Type EnumType { get; }

        /// <summary>The XafDisplayName (or DisplayName) of the value's field, else the field name split into words.</summary>
        public string GetCaption(object value)
        {
            string name = Enum.GetName(EnumType, value);
            if (name == null) return value?.ToString();
            FieldInfo field = EnumType.GetField(name);
            return field.GetCustomAttribute<XafDisplayNameAttribute>()?.DisplayName
                ?? field.GetCustomAttribute<System.ComponentModel.DisplayNameAttribute>()?.DisplayName
                ?? (ModelApplication.AttributeValue(field.GetCustomAttributes(false), "DisplayNameAttribute", "DisplayName") as string)
                ?? XafMemberInfo.CaptionFromName(name);
        }
    }

    public static class Guard
    {
        public static void ArgumentNotNull(object value, string argumentName)
        {
            if (value == null) throw new ArgumentNullException(argumentName);
        }

        public static void ArgumentNotNullOrEmpty(string value, string argumentName)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentException("The argument is null or empty.", argumentName);
        }
    }
}
