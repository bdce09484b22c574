// Stand-in for the vendor's data helpers (DevExpress.Data.Helpers): splits a PascalCase name
// into words, as the program's captions and messages use it.
using System.Text;

namespace DevExpress.Data.Helpers
{
    public static class SplitStringHelper
    {
        /// <summary>"StockTakeAdjustment" gives "Stock Take Adjustment"; runs of capitals stay together.</summary>
        public static string SplitPascalCaseString(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                bool wordStart = i > 0 && char.IsUpper(c)
                    && (!char.IsUpper(value[i - 1]) || (i + 1 < value.Length && char.IsLower(value[i + 1])));
                if (wordStart && value[i - 1] != ' ' && value[i - 1] != '_') result.Append(' ');
                result.Append(c == '_' ? ' ' : c);
            }
            return result.ToString();
        }
    }
}
