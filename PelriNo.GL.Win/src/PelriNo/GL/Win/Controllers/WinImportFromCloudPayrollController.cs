/*
 * Supplies the import content as the full text of a JSON file the user picks in an open-file
 * dialog. It returns null when the dialog is cancelled.
 */
using PelriNo.GL.Controllers;
using System.IO;
using System.Windows.Forms;

namespace PelriNo.GL.Win.Controllers
{
    public class WinImportFromCloudPayrollController : ImportFromCloudPayrollController
    {
        protected override string GetContent()
        {
            using (OpenFileDialog open = new OpenFileDialog { Filter = "Cloud Payroll JV Data|*.json" })
            {
                if (open.ShowDialog() == DialogResult.OK)
                {
                    return File.ReadAllText(open.FileName);
                }
            }
            return null;
        }
    }
}
