/*
 * Maps the header row to the writable properties of T by trimmed, case-insensitive match, then
 * builds one T per later row and sets each mapped property from that cell's display text converted
 * to the property's type. Rows whose mapped cells are all empty are skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DevExpress.Spreadsheet;
using PelriNo.Attributes;

namespace BS.IO.Helpers
{
    /// <summary>
    /// Reads a worksheet into objects: its first row names the columns (a property's ExcelMapping
    /// name, else the property name), each further row that is not empty gives one object.
    /// </summary>
    public static class SpreadsheetHelper
    {
        public static List<T> ExcelDataToObjectList<T>(Worksheet sheet) where T : new()
        {
            var columns = new Dictionary<int, PropertyInfo>();
            // If two properties share a header, the one seen last keeps that column.
            foreach (var property in typeof(T).GetProperties().Where(o => o.CanWrite))
            {
                string name = property.GetCustomAttribute<ExcelMappingAttribute>()?.MapTo ?? property.Name;
                for (int column = 0; column < sheet.ColumnCount; column++)
                    if (string.Equals(sheet.Cells[0, column].DisplayText.Trim(), name, StringComparison.OrdinalIgnoreCase))
                        columns[column] = property;
            }
            var result = new List<T>();
            for (int row = 1; row < sheet.RowCount; row++)
            {
                // When no header matched, the key set is empty and All returns true, so every row
                // is skipped and the result is empty.
                if (columns.Keys.All(column => sheet.Cells[row, column].Value.IsEmpty))
                    continue;
                var item = new T();
                foreach (var column in columns)
                {
                    string text = sheet.Cells[row, column.Key].DisplayText;
                    Type type = Nullable.GetUnderlyingType(column.Value.PropertyType) ?? column.Value.PropertyType;
                    // Blank text leaves a non-string property unset, so a nullable property stays
                    // null; a string property still gets the text.
                    if (type != typeof(string) && string.IsNullOrWhiteSpace(text))
                        continue;
                    // Enum names match ignoring case; other values parse with invariant culture.
                    // Text that does not convert, such as "abc" for an int, throws and ends the
                    // whole read.
                    object value = type.IsEnum ? Enum.Parse(type, text.Trim(), true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                    column.Value.SetValue(item, value);
                }
                result.Add(item);
            }
            return result;
        }
    }
}
