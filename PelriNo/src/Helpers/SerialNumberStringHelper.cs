/*
 * Compresses a list of serial numbers into display ranges such as "SN001 => SN003 [3]". Two
 * helpers first split the sorted list into groups that share a leading text and groups that share
 * a trailing text. GetSerialNumbersRange then walks each group and starts a new range wherever the
 * numeric middle part does not follow its predecessor by exactly one. Each helper sorts its input
 * array in place, and the suffix helper also reverses its entries in place, which is why
 * GetSerialNumbersRange hands them copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelriNo.Helpers
{
    public static class SerialNumberStringHelper
    {
        /// <summary>
        /// Reversing lets a common suffix be found with the same left-to-right comparison used for
        /// a common prefix.
        /// </summary>
        private static string GetReversedString(string str)
        {
            char[] charArray = str.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Groups sorted serials by walking them in order and shrinking the current group's prefix
        /// to the part it shares with the next serial; a serial that differs in its first character
        /// starts a new group. For SN001, SN002, SN003, XY010 the prefixes become SN00 and XY010.
        /// </summary>
        private static List<string> GetSerialNumbersPrefix(params string[] serialNumbers)
        {
            Array.Sort(serialNumbers);

            // Pass 1: find out common prefix for each row
            List<string> prefixes = new List<string>();
            int index = 0;

            for (int i = 0; i < serialNumbers.Count(); i++)
            {
                if (i == 0)
                {
                    prefixes.Add(serialNumbers[i]);
                }
                else
                {
                    StringBuilder sb = new StringBuilder();

                    for (int j = 0; j < (prefixes[index]).Length; j++)
                    {
                        if ((prefixes[index])[j] == (serialNumbers[i])[j])
                            sb.Append((prefixes[index])[j]);
                        else
                            break;
                    }

                    // An empty common part means the first characters differ, so the current group
                    // is closed and this serial becomes the starting prefix of the next group.
                    if (!string.IsNullOrEmpty(sb.ToString()))
                        prefixes[index] = sb.ToString();
                    else
                    {
                        index++;
                        prefixes.Add(serialNumbers[i]);
                    }
                }
            }

            // Remove unnecessary serialnumbers if only 1 serial number is inside prefixes list
            var commonPrefixes = prefixes.Count == serialNumbers.Count() ? new List<string>() : prefixes;

            // The whole list is returned as soon as one prefix is not an integer. If every prefix
            // parses, for example 100 from 1001 and 1002, an empty list is returned, so purely
            // numeric serials are not split into a text prefix and a number.
            foreach (var item in commonPrefixes)
            {
                int result;
                if (!int.TryParse(item, out result))
                {
                    return commonPrefixes;
                }
            }

            return new List<string>();
        }

        /// <summary>
        /// Finds shared endings by reversing each sorted serial, running the same grouping as the
        /// prefix helper on the reversed text, and then reversing the results back. For A1X, A2X,
        /// A3X the reversed values X1A, X2A, X3A share X, so the result is the single suffix X.
        /// Unlike prefixes, suffixes are not checked for being integers.
        /// </summary>
        private static List<string> GetSerialNumbersSuffix(params string[] serialNumbers)
        {
            Array.Sort(serialNumbers);

            // Pass 1: find out common suffix for each row
            for (int i = 0; i < serialNumbers.Length; i++)
                serialNumbers[i] = GetReversedString(serialNumbers[i]);

            List<string> suffixes = new List<string>();
            int index = 0;

            for (int i = 0; i < serialNumbers.Count(); i++)
            {
                if (i == 0)
                {
                    suffixes.Add(serialNumbers[i]);
                }
                else
                {
                    StringBuilder sb = new StringBuilder();

                    for (int j = 0; j < (suffixes[index]).Length && j < (serialNumbers[i]).Length; j++)
                    {
                        if ((suffixes[index])[j] == (serialNumbers[i])[j])
                            sb.Append((suffixes[index])[j]);
                        else
                            break;
                    }

                    if (!string.IsNullOrEmpty(sb.ToString()))
                        suffixes[index] = sb.ToString();
                    else
                    {
                        index++;
                        suffixes.Add(serialNumbers[i]);
                    }
                }
            }

            for (int i = 0; i < suffixes.Count; i++)
                suffixes[i] = GetReversedString(suffixes[i]);

            // Remove unnecessary serialnumbers if only 1 serial number is inside suffixes list
            var commonSuffixes = suffixes.Count() == serialNumbers.Count() ? new List<string>() : suffixes;
            return commonSuffixes;
        }

        /// <summary>
        /// Each result entry has the form first =&gt; last [count]. Grouping depends on which of
        /// the prefix and suffix lists are non-empty: both, prefix only, suffix only, or neither.
        /// When neither is, whole serials are compared as numbers.
        /// </summary>
        public static List<string> GetSerialNumbersRange(params string[] serialNumbers)
        {
            var prefixes = GetSerialNumbersPrefix(serialNumbers.ToArray());
            var suffixes = GetSerialNumbersSuffix(serialNumbers.ToArray());

            // The caller's own array is sorted here, so the serials in each group below are
            // visited in sorted order.
            Array.Sort(serialNumbers);

            // Pass 2: find the min & max value for each combination of prefix & suffix
            var serialNumbersRange = new List<string>();

            if (prefixes.Any() && suffixes.Any())
            {
                foreach (var prefix in prefixes)
                {
                    foreach (var suffix in suffixes)
                    {
                        var sb = new StringBuilder();
                        var format = "{0}{1}{2},";
                        // A serial is listed under every prefix and suffix pair it starts and ends
                        // with, and pairs that match no serial add nothing.
                        var list = serialNumbers.Where(o => o.StartsWith(prefix) && o.EndsWith(suffix));

                        if (list.Any())
                        {
                            // The middle part is what remains after stripping the prefix and
                            // suffix; for example, A2X with prefix A and suffix X gives 2.
                            var sns = list.Select(o => o.Substring(prefix.Length, (o.Length - prefix.Length) - suffix.Length)).ToList();
                            for (int i = 0; i < sns.Count(); i++)
                            {
                                if (i == 0)
                                    sb.Append(string.Format(format, prefix, sns[i], suffix));
                                else
                                {
                                    // A middle that is not an integer parses as 0, so it can never
                                    // follow its predecessor and always starts a new range. For
                                    // middles 1, 2, 4 the ranges are 1 to 2 and 4.
                                    int.TryParse(sns[i - 1], out var r);
                                    int.TryParse(sns[i], out var r2);
                                    if ((r + 1) == r2)
                                        sb.Append(string.Format(format, prefix, sns[i], suffix));
                                    else
                                    {
                                        // The range built so far is closed before the current
                                        // serial starts the next one. The trailing comma from the
                                        // format is trimmed so that the later Split gives no empty
                                        // entry.
                                        serialNumbersRange.Add(sb.ToString().TrimEnd(','));
                                        sb.Clear();
                                        sb.Append(string.Format(format, prefix, sns[i], suffix));
                                    }
                                }
                            }
                            serialNumbersRange.Add(sb.ToString().TrimEnd(','));
                        }
                    }
                }
            }
            else if (prefixes.Any())
            {
                foreach (var prefix in prefixes)
                {
                    var sb = new StringBuilder();
                    var format = "{0}{1},";
                    var list = serialNumbers.Where(o => o.StartsWith(prefix));

                    if (list.Any())
                    {
                        var sns = list.Select(o => o.Substring(prefix.Length, (o.Length - prefix.Length))).ToList();
                        for (int i = 0; i < sns.Count(); i++)
                        {
                            if (i == 0)
                                sb.Append(string.Format(format, prefix, sns[i]));
                            else
                            {
                                int.TryParse(sns[i - 1], out var r);
                                int.TryParse(sns[i], out var r2);
                                if ((r + 1) == r2)
                                    sb.Append(string.Format(format, prefix, sns[i]));
                                else
                                {
                                    serialNumbersRange.Add(sb.ToString().TrimEnd(','));
                                    sb.Clear();
                                    sb.Append(string.Format(format, prefix, sns[i]));
                                }
                            }
                        }
                        serialNumbersRange.Add(sb.ToString().TrimEnd(','));
                    }
                }
            }
            else if (suffixes.Any())
            {
                foreach (var suffix in suffixes)
                {
                    var sb = new StringBuilder();
                    var format = "{0}{1},";
                    var list = serialNumbers.Where(o => o.EndsWith(suffix));

                    if (list.Any())
                    {
                        var sns = list.Select(o => o.Substring(0, (o.Length - suffix.Length))).ToList();
                        for (int i = 0; i < sns.Count(); i++)
                        {
                            if (i == 0)
                                sb.Append(string.Format(format, sns[i], suffix));
                            else
                            {
                                int.TryParse(sns[i - 1], out var r);
                                int.TryParse(sns[i], out var r2);
                                if ((r + 1) == r2)
                                    sb.Append(string.Format(format, sns[i], suffix));
                                else
                                {
                                    serialNumbersRange.Add(sb.ToString().TrimEnd(','));
                                    sb.Clear();
                                    sb.Append(string.Format(format, sns[i], suffix));
                                }
                            }
                        }
                        serialNumbersRange.Add(sb.ToString().TrimEnd(','));
                    }
                }
            }
            else
            {
                // Without any shared text, whole serials are compared, so 1001, 1002, 1005 give
                // 1001 => 1002 [2] and 1005 => 1005 [1].
                var sb = new StringBuilder();
                var format = "{0},";
                for (int i = 0; i < serialNumbers.Count(); i++)
                {
                    if (i == 0)
                        sb.Append(string.Format(format, serialNumbers[i]));
                    else
                    {
                        int.TryParse(serialNumbers[i - 1], out var r);
                        int.TryParse(serialNumbers[i], out var r2);
                        if ((r + 1) == r2)
                            sb.Append(string.Format(format, serialNumbers[i]));
                        else
                        {
                            serialNumbersRange.Add(sb.ToString().TrimEnd(','));
                            sb.Clear();
                            sb.Append(string.Format(format, serialNumbers[i]));
                        }
                    }
                }
                serialNumbersRange.Add(sb.ToString().TrimEnd(','));
            }
            var displaySerialNumbers = new List<string>();
            foreach(var serialNumber in serialNumbersRange)
            {
                var tmp = serialNumber.Split(',');
                // The first and last entries of the comma-joined range give its ends, and the
                // entry count gives its length; a single serial shows as SN001 => SN001 [1].
                displaySerialNumbers.Add($"{tmp.FirstOrDefault()} => {tmp.Last()} [{tmp.Count()}]");
            }
            return displaySerialNumbers;
        }

        /// <summary>
        /// The string is split on commas without trimming, so any spaces around entries stay part
        /// of each serial.
        /// </summary>
        public static List<string> GetSerialNumbersRange(string serialNumbers)
        {
            return GetSerialNumbersRange(serialNumbers.Split(','));
        }
    }
}
