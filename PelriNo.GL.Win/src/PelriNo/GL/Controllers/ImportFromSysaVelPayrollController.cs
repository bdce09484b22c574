/*
 * Adds an action on journal list views that reads a payroll XML document from a stream supplied by
 * a derived class. It creates one journal from the root's Date and Description, and one detail per
 * Line element through PayrollJournalHelper, all in a fresh object space. It then opens that
 * journal's detail view. The action itself never commits.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using PelriNo.BO.GL;

namespace PelriNo.GL.Controllers
{
    /// <summary>
    /// Imports the payroll journal of a payroll XML file as a new general journal:
    /// &lt;PayrollJournal Date="yyyy-MM-dd" Description=".."&gt; with one
    /// &lt;Line Account=".." Description=".." Debit=".." Credit=".."/&gt; per line.
    /// </summary>
    public abstract class ImportFromSysaVelPayrollController : ViewController<ListView>
    {
        protected ImportFromSysaVelPayrollController()
        {
            TargetObjectType = typeof(Journal);
            var import = new SimpleAction(this, "ImportFromSysaVelPayroll", PredefinedCategory.Edit) { Caption = "Import Payroll Journal (XML)" };
            import.Execute += (s, e) =>
            {
                using (var stream = GetFileStream())
                {
                    // A null stream ends the action before any object space is created.
                    if (stream == null)
                        return;
                    var os = Application.CreateObjectSpace();
                    var root = XDocument.Load(stream).Root;
                    // The date is parsed with the invariant culture; a missing Date attribute
                    // casts to null, and DateTime.Parse throws.
                    var journal = PayrollJournalHelper.CreateJournal(os, DateTime.Parse((string)root.Attribute("Date"), CultureInfo.InvariantCulture), (string)root.Attribute("Description"));
                    // A missing Debit or Credit counts as 0. An unknown account code throws in
                    // AddLine and stops the whole import.
                    foreach (var line in root.Elements("Line"))
                        PayrollJournalHelper.AddLine(os, journal, (string)line.Attribute("Account"), (string)line.Attribute("Description"),
                            (decimal?)line.Attribute("Debit") ?? 0m, (decimal?)line.Attribute("Credit") ?? 0m);
                    e.ShowViewParameters.CreatedView = Application.CreateDetailView(os, journal, true);
                }
            };
        }

        /// <summary>
        /// The returned stream is disposed by the action once the import ends.
        /// </summary>
        protected abstract Stream GetFileStream();
    }
}
