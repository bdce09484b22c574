/*
 * Shows a small form where the user picks an .xlsx file and starts the import into the given
 * object space. Import reads the first worksheet, treats row 0 as headers, and fills one new
 * object per later row, cell by cell. Reference members are resolved through the referenced type's
 * friendly key. Primitive, enum, string, decimal and date members are converted from the cell's
 * display text.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Spreadsheet;

namespace PelriNo.ImportExport.Win.Wizard
{
    /// <summary>
    /// Imports objects of a type from a spreadsheet: the first row names the members (by member
    /// name), each further row creates one object with the values of its plain members and its
    /// references given by their friendly key (e.g. an account type by its code). The changes are committed every BatchCommitCount objects (0: once, at the end).
    /// </summary>
    public class ExcelmportWizard : Form
    {
        private readonly XPObjectSpace _objectSpace;
        private readonly ITypeInfo _typeInfo;
        private readonly TextBox _fileName = new TextBox { Dock = DockStyle.Top };
        private readonly Label _result = new Label { Dock = DockStyle.Fill };

        /// <summary>
        /// Every created object goes into the object space passed in, which Import commits.
        /// </summary>
        public ExcelmportWizard(XPObjectSpace objectSpace, ITypeInfo typeInfo, XafApplication application, Form owner)
        {
            _objectSpace = objectSpace;
            _typeInfo = typeInfo;
            Owner = owner;
            Text = "Import " + typeInfo.Name;
            var browse = new Button { Text = "Browse...", Dock = DockStyle.Top };
            browse.Click += (s, e) =>
            {
                using (var dialog = new OpenFileDialog { Filter = "Excel File|*.xlsx" })
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        _fileName.Text = dialog.FileName;
            };
            var import = new Button { Text = "Import", Dock = DockStyle.Bottom };
            import.Click += (s, e) => Import();
            Controls.Add(_result);
            Controls.Add(browse);
            Controls.Add(_fileName);
            Controls.Add(import);
        }

        public int BatchCommitCount { get; set; }

        private void Import()
        {
            var workbook = new Workbook();
            workbook.LoadDocument(_fileName.Text);
            var sheet = workbook.Worksheets[0];
            int count = 0;
            // Data starts at row 1. Every row visited creates an object, even when all its cells
            // are empty.
            for (int row = 1; row < sheet.RowCount; row++)
            {
                var obj = _objectSpace.CreateObject(_typeInfo.Type);
                for (int column = 0; column < sheet.ColumnCount; column++)
                {
                    // The header is looked up again for each row. An unknown or blank header gives
                    // a null member, and that column is skipped.
                    var member = _typeInfo.FindMember(sheet.Cells[0, column].DisplayText.Trim());
                    string text = sheet.Cells[row, column].DisplayText;
                    // A member whose type carries FriendlyKeyPropertyAttribute is a reference; the
                    // cell text is matched against that key property.
                    var key = member?.MemberTypeInfo?.FindAttribute<FriendlyKeyPropertyAttribute>();
                    // When no object has the key, FindObject returns null and the reference is set
                    // to null.
                    if (key != null && !string.IsNullOrEmpty(text))
                        member.SetValue(obj, _objectSpace.FindObject(member.MemberType, new BinaryOperator(key.MemberName, text)));
                    // References also reach this test and are skipped because their type is not
                    // simple. Empty cells leave the member at its default.
                    if (member == null || !(member.MemberType.IsPrimitive || member.MemberType.IsEnum || member.MemberType == typeof(string) || member.MemberType == typeof(decimal) || member.MemberType == typeof(DateTime)) || string.IsNullOrEmpty(text))
                        continue;
                    // Enums parse by name, ignoring case. Other values use the invariant culture,
                    // so decimals need a dot, e.g. "12.50". A text that fails to convert throws
                    // and ends the import.
                    member.SetValue(obj, member.MemberType.IsEnum ? Enum.Parse(member.MemberType, text, true) : Convert.ChangeType(text, member.MemberType, CultureInfo.InvariantCulture));
                }
                // With BatchCommitCount 100, commits happen after rows 100, 200 and so on. If a
                // later row fails, earlier batches stay saved.
                if (BatchCommitCount > 0 && ++count % BatchCommitCount == 0)
                    _objectSpace.CommitChanges();
            }
            // Saves the remainder, or every row when BatchCommitCount is 0 or less.
            _objectSpace.CommitChanges();
            // Counts every data row of the sheet, not the objects actually filled.
            _result.Text = string.Format("{0} row(s) imported.", sheet.RowCount - 1);
        }
    }
}
