// Stand-in for the vendor's object formatter (DevExpress.Persistent.Base): fills "{Member}"
// placeholders of a format from an object's members.
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Persistent.Base
{
    public enum EmptyEntriesMode
    {
        /// <summary>An empty entry is left out with the delimiter before it.</summary>
        RemoveDelimiterWhenEntryIsEmpty,
        RemoveDelimeterWhenEntryIsEmpty = RemoveDelimiterWhenEntryIsEmpty,
    }

    public static class ObjectFormatter
    {
        public static string Format(string format, object obj, EmptyEntriesMode emptyEntriesMode)
        {
            if (string.IsNullOrEmpty(format)) return string.Empty;
            var result = new StringBuilder();
            int position = 0;
            bool anyWritten = false;
            foreach (Match match in Regex.Matches(format, @"\{([^{}]+)\}"))
            {
                // The text before the first entry is kept; the text between entries is the delimiter.
                string text = format.Substring(position, match.Index - position);
                bool first = position == 0;
                position = match.Index + match.Length;
                string value = Convert.ToString(ReadMember(obj, match.Groups[1].Value.Trim()));
                bool skip = string.IsNullOrEmpty(value);
                if (first || (!skip && anyWritten)) result.Append(text);
                if (skip) continue;
                result.Append(value);
                anyWritten = true;
            }
            result.Append(format.Substring(position));
            return result.ToString();
        }

        private static object ReadMember(object obj, string path)
        {
            foreach (string name in path.Split('.'))
            {
                if (obj == null) return null;
                obj = obj.GetType().GetProperty(name)?.GetValue(obj);
            }
            return obj;
        }
    }
}
