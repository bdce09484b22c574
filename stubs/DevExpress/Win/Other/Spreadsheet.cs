// Stand-in for the vendor's spreadsheet document (DevExpress.Spreadsheet): a workbook of worksheets
// of cells, read from and written to .xlsx files (the plain Office Open XML format, first sheet,
// values only).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DevExpress.Spreadsheet
{
    /// <summary>A cell's value.</summary>
    public class CellValue
    {
        /// <summary>
        /// The constructor is internal and no conversions are declared, so outside code can set a
        /// cell only to a CellValue read from another cell. The vendor's CellValue converts
        /// implicitly from numbers, text, dates and booleans.
        /// </summary>
        internal CellValue(object value) { Value = value; }
        internal object Value { get; }
        public bool IsEmpty => Value == null || (Value is string s && s.Length == 0);
        public bool IsNumeric => Value is double;
        public bool IsText => Value is string;
        public double NumericValue => Value is double d ? d : 0;
        public string TextValue => Value as string;
        public override string ToString() => Value is double d ? d.ToString(CultureInfo.InvariantCulture) : Convert.ToString(Value, CultureInfo.InvariantCulture) ?? "";
    }

    public class Cell
    {
        readonly Worksheet sheet;
        internal Cell(Worksheet sheet, int row, int column) { this.sheet = sheet; RowIndex = row; ColumnIndex = column; }
        public int RowIndex { get; }
        public int ColumnIndex { get; }
        public CellValue Value
        {
            get => new CellValue(sheet.Get(RowIndex, ColumnIndex));
            set => sheet.Set(RowIndex, ColumnIndex, value?.Value);
        }
        /// <summary>
        /// DisplayText is the raw value in invariant culture, so 12.5 shows as "12.5". No number
        /// format or current culture is applied, unlike the vendor's cell text.
        /// </summary>
        public string DisplayText => Value.ToString();
    }

    public class CellCollection
    {
        readonly Worksheet sheet;
        internal CellCollection(Worksheet sheet) { this.sheet = sheet; }
        public Cell this[int row, int column] => new Cell(sheet, row, column);
    }

    /// <summary>A sheet of cells addressed by zero-based row and column.</summary>
    public class Worksheet
    {
        readonly Dictionary<(int, int), object> cells = new Dictionary<(int, int), object>();
        internal Worksheet(string name) { Name = name; Cells = new CellCollection(this); }
        public string Name { get; set; }
        public CellCollection Cells { get; }
        public int RowCount => cells.Count == 0 ? 0 : cells.Keys.Max(k => k.Item1) + 1;
        public int ColumnCount => cells.Count == 0 ? 0 : cells.Keys.Max(k => k.Item2) + 1;
        internal object Get(int row, int column) => cells.TryGetValue((row, column), out object v) ? v : null;
        internal void Set(int row, int column, object value)
        {
            if (value == null || value == DBNull.Value) cells.Remove((row, column));
            else cells[(row, column)] = value is string || value is double ? value : value is IConvertible c && !(value is DateTime) && !(value is bool) && !(value is char) ? (object)c.ToDouble(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        internal IEnumerable<KeyValuePair<(int, int), object>> All => cells;

        /// <summary>Writes a table's rows (and, if asked, its column names first) from a top-left cell.</summary>
        public void Import(DataTable table, bool addHeader, int firstRow, int firstColumn)
        {
            int row = firstRow;
            if (addHeader)
            {
                for (int c = 0; c < table.Columns.Count; c++) Set(row, firstColumn + c, table.Columns[c].ColumnName);
                row++;
            }
            foreach (DataRow r in table.Rows)
            {
                for (int c = 0; c < table.Columns.Count; c++) Set(row, firstColumn + c, r[c]);
                row++;
            }
        }
    }

    /// <summary>
    /// Worksheet's constructor is internal, so outside code cannot create a sheet; a workbook holds
    /// only its default Sheet1 or the sheets last loaded. The vendor's collection can add a new
    /// named sheet.
    /// </summary>
    public class WorksheetCollection : List<Worksheet> { }

    /// <summary>A workbook; LoadDocument and SaveDocument read and write the cell values of an .xlsx file.</summary>
    public class Workbook : IDisposable
    {
        static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        static readonly XNamespace Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        static readonly XNamespace PackageRel = "http://schemas.openxmlformats.org/package/2006/relationships";

        public Workbook() { Worksheets.Add(new Worksheet("Sheet1")); }
        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();

        /// <summary>
        /// Only stored values are read. A formula cell gives its last cached result, and a boolean
        /// cell comes back as the text "1" or "0". A date comes back as its serial number because
        /// number formats are never read. The vendor's workbook keeps formulas, booleans and dates.
        /// </summary>
        public void LoadDocument(string fileName) { using (FileStream f = File.OpenRead(fileName)) LoadDocument(f); }

        public void LoadDocument(Stream stream)
        {
            Dictionary<string, byte[]> zip = Zip.Read(stream);
            {
                XDocument Read(string path) => zip.TryGetValue(path, out byte[] bytes) ? XDocument.Load(new MemoryStream(bytes)) : null;
                List<string> shared = Read("xl/sharedStrings.xml")?.Root.Elements(Main + "si").Select(si => string.Concat(si.Descendants(Main + "t").Select(t => t.Value))).ToList() ?? new List<string>();
                XDocument book = Read("xl/workbook.xml");
                XDocument rels = Read("xl/_rels/workbook.xml.rels");
                Worksheets.Clear();
                foreach (XElement sheetElement in book.Root.Element(Main + "sheets").Elements(Main + "sheet"))
                {
                    string id = (string)sheetElement.Attribute(Rel + "id");
                    string target = rels?.Root.Elements(PackageRel + "Relationship").FirstOrDefault(r => (string)r.Attribute("Id") == id)?.Attribute("Target")?.Value ?? "worksheets/sheet1.xml";
                    var sheet = new Worksheet((string)sheetElement.Attribute("name"));
                    XDocument data = Read("xl/" + target.TrimStart('/').Replace("xl/", ""));
                    foreach (XElement c in data?.Descendants(Main + "c") ?? Enumerable.Empty<XElement>())
                    {
                        (int row, int column) = Address((string)c.Attribute("r"));
                        string type = (string)c.Attribute("t");
                        string v = (string)c.Element(Main + "v");
                        object value = type == "s" ? shared[int.Parse(v)] : type == "inlineStr" ? string.Concat(c.Descendants(Main + "t").Select(t => t.Value))
                            : type == "str" || type == "b" ? v : v == null ? null : (object)double.Parse(v, CultureInfo.InvariantCulture);
                        sheet.Set(row, column, value);
                    }
                    Worksheets.Add(sheet);
                }
            }
        }

        static (int, int) Address(string reference)
        {
            int column = 0, i = 0;
            for (; i < reference.Length && char.IsLetter(reference[i]); i++) column = column * 26 + (char.ToUpperInvariant(reference[i]) - 'A' + 1);
            return (int.Parse(reference.Substring(i)) - 1, column - 1);
        }

        static string Reference(int row, int column)
        {
            var name = new StringBuilder();
            for (int c = column + 1; c > 0; c = (c - 1) / 26) name.Insert(0, (char)('A' + (c - 1) % 26));
            return name.ToString() + (row + 1);
        }

        /// <summary>
        /// The file is always written as an .xlsx package, whatever its extension. Only values go
        /// in: text as inline strings and numbers in round-trip form, with no formats, widths or
        /// formulas. The vendor's SaveDocument chooses the format from the extension.
        /// </summary>
        public void SaveDocument(string fileName) { using (FileStream f = File.Create(fileName)) SaveDocument(f); }

        public void SaveDocument(Stream stream)
        {
            var zip = new Dictionary<string, byte[]>();
            {
                void Write(string path, XElement root)
                {
                    var buffer = new MemoryStream();
                    using (var w = new StreamWriter(buffer, new UTF8Encoding(false))) new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), root).Save(w);
                    zip[path] = buffer.ToArray();
                }
                XNamespace ct = "http://schemas.openxmlformats.org/package/2006/content-types";
                Write("[Content_Types].xml", new XElement(ct + "Types",
                    new XElement(ct + "Default", new XAttribute("Extension", "rels"), new XAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml")),
                    new XElement(ct + "Default", new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/xml")),
                    new XElement(ct + "Override", new XAttribute("PartName", "/xl/workbook.xml"), new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml")),
                    Worksheets.Select((s, i) => new XElement(ct + "Override", new XAttribute("PartName", $"/xl/worksheets/sheet{i + 1}.xml"), new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml")))));
                Write("_rels/.rels", new XElement(PackageRel + "Relationships",
                    new XElement(PackageRel + "Relationship", new XAttribute("Id", "rId1"), new XAttribute("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument"), new XAttribute("Target", "xl/workbook.xml"))));
                Write("xl/workbook.xml", new XElement(Main + "workbook", new XAttribute(XNamespace.Xmlns + "r", Rel),
                    new XElement(Main + "sheets", Worksheets.Select((s, i) => new XElement(Main + "sheet", new XAttribute("name", s.Name), new XAttribute("sheetId", i + 1), new XAttribute(Rel + "id", "rId" + (i + 1)))))));
                Write("xl/_rels/workbook.xml.rels", new XElement(PackageRel + "Relationships",
                    Worksheets.Select((s, i) => new XElement(PackageRel + "Relationship", new XAttribute("Id", "rId" + (i + 1)), new XAttribute("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet"), new XAttribute("Target", $"worksheets/sheet{i + 1}.xml")))));
                for (int i = 0; i < Worksheets.Count; i++)
                    Write($"xl/worksheets/sheet{i + 1}.xml", new XElement(Main + "worksheet", new XElement(Main + "sheetData",
                        Worksheets[i].All.GroupBy(c => c.Key.Item1).OrderBy(g => g.Key).Select(row => new XElement(Main + "row", new XAttribute("r", row.Key + 1),
                            row.OrderBy(c => c.Key.Item2).Select(c => c.Value is double d
                                ? new XElement(Main + "c", new XAttribute("r", Reference(c.Key.Item1, c.Key.Item2)), new XElement(Main + "v", d.ToString("R", CultureInfo.InvariantCulture)))
                                : new XElement(Main + "c", new XAttribute("r", Reference(c.Key.Item1, c.Key.Item2)), new XAttribute("t", "inlineStr"), new XElement(Main + "is", new XElement(Main + "t", c.Value)))))))));
            }
            Zip.Write(stream, zip);
        }

        public void Dispose() { }
    }

    /// <summary>The zip container of an .xlsx file: entries stored or deflated, read and written whole.</summary>
    internal static class Zip
    {
        public static Dictionary<string, byte[]> Read(Stream stream)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            byte[] bytes = data.ToArray();
            int end = bytes.Length - 22;
            while (end >= 0 && BitConverter.ToUInt32(bytes, end) != 0x06054b50) end--;
            if (end < 0) throw new InvalidDataException("The file is not an .xlsx workbook.");
            int count = BitConverter.ToUInt16(bytes, end + 10), at = (int)BitConverter.ToUInt32(bytes, end + 16);
            var entries = new Dictionary<string, byte[]>();
            for (int i = 0; i < count; i++)
            {
                int method = BitConverter.ToUInt16(bytes, at + 10), size = (int)BitConverter.ToUInt32(bytes, at + 24), nameLength = BitConverter.ToUInt16(bytes, at + 28);
                int extra = BitConverter.ToUInt16(bytes, at + 30), comment = BitConverter.ToUInt16(bytes, at + 32), local = (int)BitConverter.ToUInt32(bytes, at + 42);
                string name = Encoding.UTF8.GetString(bytes, at + 46, nameLength);
                int start = local + 30 + BitConverter.ToUInt16(bytes, local + 26) + BitConverter.ToUInt16(bytes, local + 28);
                int compressed = (int)BitConverter.ToUInt32(bytes, at + 20);
                var output = new MemoryStream();
                if (method == 0) output.Write(bytes, start, size);
                else using (var inflate = new DeflateStream(new MemoryStream(bytes, start, compressed), CompressionMode.Decompress)) inflate.CopyTo(output);
                entries[name] = output.ToArray();
                at += 46 + nameLength + extra + comment;
            }
            return entries;
        }

        public static void Write(Stream stream, Dictionary<string, byte[]> entries)
        {
            var central = new MemoryStream();
            var output = new BinaryWriter(stream, Encoding.UTF8, true);
            long start = stream.Position;
            foreach (KeyValuePair<string, byte[]> entry in entries)
            {
                byte[] name = Encoding.UTF8.GetBytes(entry.Key);
                var deflated = new MemoryStream();
                using (var deflate = new DeflateStream(deflated, CompressionMode.Compress, true)) deflate.Write(entry.Value, 0, entry.Value.Length);
                uint crc = Crc(entry.Value), offset = (uint)(stream.Position - start);
                void Header(BinaryWriter w, bool local)
                {
                    w.Write(local ? 0x04034b50u : 0x02014b50u);
                    if (!local) w.Write((ushort)20);
                    w.Write((ushort)20); w.Write((ushort)0); w.Write((ushort)8); w.Write((ushort)0); w.Write((ushort)0x21);
                    w.Write(crc); w.Write((uint)deflated.Length); w.Write((uint)entry.Value.Length); w.Write((ushort)name.Length); w.Write((ushort)0);
                    if (!local) { w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0); w.Write(0u); w.Write(offset); }
                    w.Write(name);
                }
                Header(output, true);
                output.Write(deflated.ToArray());
                using (var w = new BinaryWriter(central, Encoding.UTF8, true)) Header(w, false);
            }
            uint centralStart = (uint)(stream.Position - start);
            output.Write(central.ToArray());
            output.Write(0x06054b50u); output.Write((ushort)0); output.Write((ushort)0);
            output.Write((ushort)entries.Count); output.Write((ushort)entries.Count);
            output.Write((uint)central.Length); output.Write(centralStart); output.Write((ushort)0);
            output.Flush();
        }

        static uint Crc(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
