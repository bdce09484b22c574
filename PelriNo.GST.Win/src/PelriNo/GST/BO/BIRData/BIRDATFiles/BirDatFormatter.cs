using System.Linq;
using System.Text.RegularExpressions;

namespace PelriNo.GST.BO.BIRData.BIRDATFiles
{
    /// <summary>
    /// Formats values for the BIR .DAT files, which take a TIN as its nine digits and text without
    /// the characters that would break a record.
    /// </summary>
    public class BirDatFormatter
    {
        public string FormatTIN(string tin)
        {
            return new string((tin ?? "").Where(char.IsDigit).Take(9).ToArray());
        }

        public string RemoveInvalidCharacters(string value)
        {
            return Regex.Replace(value ?? "", @"[^A-Za-z0-9 .\-/#]", "");
        }
    }
}
