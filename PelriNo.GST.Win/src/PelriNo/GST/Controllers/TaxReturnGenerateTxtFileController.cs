/*
 * Adds an export action to GST return detail views. The action copies the return's registration
 * number, taxable period and tax totals into a new return-file object and hands it to a derived
 * controller, which writes the file. GetValue builds the single line that file holds.
 */
using System.Globalization;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using PelriNo.BO.Maint;
using PelriNo.GST.BO;

namespace PelriNo.GST.Controllers
{
    /// <summary>
    /// Exports a GST return as the GST-03 text file: one line of values separated by "|".
    /// </summary>
    public abstract class TaxReturnGenerateTxtFileController : ViewController<DetailView>
    {
        protected SimpleAction _ActionGenerateTxtFile;

        protected TaxReturnGenerateTxtFileController()
        {
            TargetObjectType = typeof(TaxReturns);
            _ActionGenerateTxtFile = new SimpleAction(this, "TaxReturnGenerateTxtFile", "Export") { Caption = "GST-03 Text File" };
            _ActionGenerateTxtFile.Execute += (s, e) =>
            {
                var taxReturn = (TaxReturns)View.CurrentObject;
                var trf = ObjectSpace.CreateObject<TapReturnFile>();
                // With no company profile the registration number is null, and GetValue then
                // leaves the line's first field empty, so the line starts with the separator.
                trf.GSTRegNo = ObjectSpace.FindObject<CompanyProfile>(null)?.GSTRegNo;
                trf.TaxableStartDate = taxReturn.TaxableStartDate;
                trf.TaxableEndDate = taxReturn.TaxableEndDate;
                trf.OutputTax = taxReturn.OutputTax;
                trf.InputTax = taxReturn.InputTax;
                GenerateTxtFile(trf);
            };
        }

        protected abstract void GenerateTxtFile(TapReturnFile trf);

        protected string GetValue(TapReturnFile trf)
        {
            // The fields are the registration number, the start and end dates as ddMMyyyy, output
            // tax, input tax, then output minus input. Amounts have two decimals and a dot, so
            // output 1500.5 and input 200 end the line with 1500.50|200.00|1300.50.
            return string.Join("|", trf.GSTRegNo, trf.TaxableStartDate.ToString("ddMMyyyy"), trf.TaxableEndDate.ToString("ddMMyyyy"),
                trf.OutputTax.ToString("0.00", CultureInfo.InvariantCulture), trf.InputTax.ToString("0.00", CultureInfo.InvariantCulture),
                (trf.OutputTax - trf.InputTax).ToString("0.00", CultureInfo.InvariantCulture));
        }
    }
}
