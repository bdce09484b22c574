/*
 * Supplies the payroll import with its input file through an open-file dialog limited to XML
 * files.
 */
using System.Windows.Forms;
using System.IO;

using PelriNo.GL.Controllers;

namespace PelriNo.GL.Win.Controllers
{
    public class WinImportFromSysaVelPayrollController: ImportFromSysaVelPayrollController
    {
        protected override Stream GetFileStream()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "SysaVel Payrol Xml File|*.xml";
            using (dlg)
            {
                // Cancelling returns null. Otherwise the file is opened read-only and shared, and
                // the caller closes the stream.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    return new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
                return null;
            }

        }
    }
}
