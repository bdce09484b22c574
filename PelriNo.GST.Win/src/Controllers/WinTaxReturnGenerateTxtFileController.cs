/*
 * Shows a TapReturnFile in a modal detail view whose accept button, captioned Save, writes the
 * text from the base controller's GetValue to a file the user picks. SaveOnAccept is false, so
 * accepting does not commit the object space. Cancelling the file dialog writes nothing. After
 * writing, the user may open the file with its associated program. The modal is shown from the
 * base class's generate action in the current frame.
 */
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Core;
using PelriNo.GST.Controllers;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PelriNo.GST.Win.Controllers {
    public class WinTaxReturnGenerateTxtFileController : TaxReturnGenerateTxtFileController {
        protected override void GenerateTxtFile(GST.BO.TapReturnFile trf) {

            var parameters = new DevExpress.ExpressApp.ShowViewParameters();

            parameters.CreatedView = Application.CreateDetailView((DevExpress.ExpressApp.IObjectSpace)ObjectSpace, trf, false);
            parameters.TargetWindow = DevExpress.ExpressApp.TargetWindow.NewModalWindow;

            var dc = new DevExpress.ExpressApp.SystemModule.DialogController();
            // Without this, accepting the dialog would commit the object space.
            dc.SaveOnAccept = false;
            dc.AcceptAction.Caption = "Save";
            dc.Accepting += (s, evt) => {
                using(var dlg = new SaveFileDialog()) {
                    dlg.FileName = "GST03.txt";
                    dlg.Filter = "Text File|*.txt";
                    if(dlg.ShowDialog() == DialogResult.OK) {
                        var file = dlg.FileName;
                        using(var sr = new StreamWriter(file)) {
                            // The whole text is built by GetValue and written at once; disposing
                            // the writer flushes and closes the file before the open prompt.
                            var value = this.GetValue(trf);

                            sr.Write(value);
                        }


                        if(Messaging.DefaultMessaging.Show("GST TAP Return file has been generated successfully!\r\nDo you want to open this file?", "Success", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            Process.Start(file);
                    }
                }
            };


            parameters.Controllers.Add(dc);

            // The base class's action is passed as the source of the new view.
            Application.ShowViewStrategy.ShowView(
                parameters, 
                new DevExpress.ExpressApp.ShowViewSource(this.Frame, this._ActionGenerateTxtFile));
        }
    }
}
