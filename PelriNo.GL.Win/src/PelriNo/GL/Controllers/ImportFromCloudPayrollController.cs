/*
 * Adds an import action to journal lists. The subclass supplies the JSON text, and a journal is
 * created in a new object space with one line added for each JSON line. That journal then opens in
 * a detail view.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using Newtonsoft.Json.Linq;
using PelriNo.BO.GL;

namespace PelriNo.GL.Controllers
{
    /// <summary>
    /// Imports the journal of a cloud payroll JSON file as a new general journal:
    /// {"Date": .., "Description": .., "Lines": [{"Account": .., "Description": .., "Debit": .., "Credit": ..}]}.
    /// </summary>
    public abstract class ImportFromCloudPayrollController : ViewController<ListView>
    {
        protected ImportFromCloudPayrollController()
        {
            TargetObjectType = typeof(Journal);
            var import = new SimpleAction(this, "ImportFromCloudPayroll", PredefinedCategory.Edit) { Caption = "Import Cloud Payroll Journal (JSON)" };
            import.Execute += (s, e) =>
            {
                var content = GetContent();
                // A null from GetContent ends the action without creating anything.
                if (content == null)
                    return;
                var os = Application.CreateObjectSpace();
                // Malformed JSON throws here; a missing Date or Lines throws just below, before
                // any line is added.
                var data = JObject.Parse(content);
                var journal = PayrollJournalHelper.CreateJournal(os, (DateTime)data["Date"], (string)data["Description"]);
                // A missing or null Debit or Credit counts as 0.
                foreach (var line in data["Lines"])
                    PayrollJournalHelper.AddLine(os, journal, (string)line["Account"], (string)line["Description"],
                        (decimal?)line["Debit"] ?? 0m, (decimal?)line["Credit"] ?? 0m);
                // The detail view uses the new object space, not the list's, so the journal's
                // changes stay apart from the list view.
                e.ShowViewParameters.CreatedView = Application.CreateDetailView(os, journal, true);
            };
        }

        protected abstract string GetContent();
    }
}
