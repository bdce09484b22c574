/*
 * XPO value converter that parses stored text into a TimeSpan and formats it back to text.
 */
using System;
using DevExpress.Xpo.Metadata;

namespace PelriNo.Common
{
    public class TimeSpanConverter : ValueConverter
    {
        public override Type StorageType
        {
            get
            {
                return typeof(TimeSpan);
            }
        }

        public override object ConvertFromStorageType(object value)
        {
            // A null value stays TimeSpan.MinValue, but unparsable text ends as TimeSpan.Zero
            // because TryParse resets its out value.
            var timeSpanValue = TimeSpan.MinValue;

            if (value != null)
                TimeSpan.TryParse(value.ToString().Trim(), out timeSpanValue);

            return timeSpanValue;
        }

        public override object ConvertToStorageType(object value)
        {
            // Any value that is not a TimeSpan, including null, is replaced by the current time of
            // day.
            var timeSpanValue = value is TimeSpan ? (TimeSpan)value : DateTime.Now.TimeOfDay;

            return Convert.ToString(timeSpanValue);
        }
    }
}
