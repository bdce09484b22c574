// Stand-in for the vendor's printing (DevExpress.XtraPrinting): a print preview of rows of text,
// shown as a read-only grid in a window.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraPrinting
{
    internal static class PrintableComponentPreview
    {
        /// <summary>Shows the rows (one text a column) under the given headers.</summary>
        public static void Show(Control owner, IEnumerable<string[]> rows, string[] headers)
        {
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
            foreach (string header in headers) grid.Columns.Add(header, header);
            foreach (string[] row in rows) grid.Rows.Add(row.Cast<object>().ToArray());
            using (var form = new Form { Text = "Preview", Width = 800, Height = 600, StartPosition = FormStartPosition.CenterParent })
            {
                form.Controls.Add(grid);
                form.ShowDialog(owner?.FindForm());
            }
        }
    }
}
