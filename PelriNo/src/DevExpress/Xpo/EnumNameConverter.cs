/*
 * Stores an enum property as the name of its value in a string column. Reading trims the stored
 * text and parses it, and null or unparseable text gives the enum's default value. Writing
 * anything that is not a TEnum stores the name of that default instead.
 */
using DevExpress.Xpo.Metadata;
using System;

namespace DevExpress.Xpo
{
    public class EnumNameConverter<TEnum> : ValueConverter where TEnum : struct
    {
        public override object ConvertFromStorageType(object value)
        {
            TEnum v = new TEnum();
            if (value != null)
                Enum.TryParse<TEnum>(value.ToString().Trim(), out v);
            
            return v;
        }

        public override object ConvertToStorageType(object value)
        {
            string defaultVal;
            var i = new TEnum();
            defaultVal = i.ToString();

            if (value is TEnum)
                return value.ToString();
            else
                return defaultVal;
        }
        public override Type StorageType
        {
            get
            {
                return typeof(string);
            }
        }
    }
}
