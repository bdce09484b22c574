/*
 * Abstract base for the controller on a GenerateGAF detail view, with two export actions that call
 * SaveToXML and SaveToTXT; derived classes supply these along with RefreshData. The helpers share
 * the _Inquiry field, which this class never sets itself. ReadValues copies its company name and
 * record counts onto the object, and GetValue turns an inquiry into pipe-separated text.
 * GetInquirySessions gives the sessions to run an inquiry on, and CreateMonthSelection asks the
 * month editor to rebuild its list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Xpo;
using PelriNo.BO.GST;
using PelriNo.GST.BO;
using PelriNo.GST.GAF;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.GST.Controllers
{
    /// <summary>
    /// GST audit file (GAF) of the months chosen on a <see cref="GenerateGAF"/>: shows the chosen
    /// month's figures and saves the file as XML or text.
    /// </summary>
    public abstract class GenerateGAFViewController : ViewController<DetailView>
    {
        protected IAccountDateObject accountDate;
        /// <summary>
        /// Must hold an inquiry with a filled GAF before ReadValues runs, or reading its parts
        /// throws a NullReferenceException.
        /// </summary>
        protected GAFInquiry _Inquiry;

        protected GenerateGAFViewController()
        {
            TargetObjectType = typeof(GenerateGAF);
            var saveXml = new SimpleAction(this, "GenerateGAFXML", "Export") { Caption = "Generate XML" };
            saveXml.Execute += (s, e) => SaveToXML();
            var saveTxt = new SimpleAction(this, "GenerateGAFTXT", "Export") { Caption = "Generate TXT" };
            saveTxt.Execute += (s, e) => SaveToTXT();
        }

        protected abstract void RefreshData();

        protected abstract void SaveToXML();

        protected abstract void SaveToTXT();

        /// <summary>
        /// Shows the inquiry's company and record counts on the object.
        /// </summary>
        protected void ReadValues()
        {
            // The cast holds because TargetObjectType limits the controller to GenerateGAF views.
            var generateGAF = (GenerateGAF)View.CurrentObject;
            generateGAF.CompanyName = _Inquiry.GAF.CompanyInfo.CompanyName;
            generateGAF.SupplyCount = _Inquiry.GAF.Supply.CountSupplyRecord;
            generateGAF.PurchaseCount = _Inquiry.GAF.Purchase.CountPurchaseRecord;
            generateGAF.LedgerCount = _Inquiry.GAF.GLData.CountLedgerRecord;
        }

        /// <summary>
        /// Lists the months again in the month selection editor.
        /// </summary>
        protected void CreateMonthSelection()
        {
            (View.FindItem(nameof(GenerateGAF.MonthSelection)) as IMonthsRadioGroupPropertyEditor)?.PopulateMonths();
        }

        /// <summary>
        /// One session on each company of the GST group, or on this company's database.
        /// </summary>
        protected List<Session> GetInquirySessions()
        {
            var sessions = new List<Session>();
            var generateGAF = (GenerateGAF)View.CurrentObject;
            // A parameterless XPO Session works on the default data layer; here it serves to look
            // up the group profile.
            var currentSession = new Session();
            var group = currentSession.GetObjectByKey<GSTGroupProfile>(generateGAF.GSTGroupId);
            // When no profile matches GSTGroupId, the lookup session itself is returned for this
            // company and stays open for the caller.
            if (group == null)
            {
                sessions.Add(currentSession);
                return sessions;
            }
            // Each company item opens its own session through CreateSession, and the returned
            // sessions stay open for the caller.
            foreach (GSTDbItem item in group.Companies)
            {
                item.CreateSession();
                sessions.Add(item.DbSession);
            }
            // The lookup session is disposed only on this path, where the group's sessions take
            // its place.
            currentSession.Dispose();
            return sessions;
        }

        /// <summary>
        /// The audit file as text: one line a record, its values separated by "|".
        /// </summary>
        protected string GetValue(GAFInquiry inquiry)
        {
            var gaf = inquiry.GAF;
            var text = new StringBuilder();
            // Dates print as dd/MM/yyyy and decimals with two places and a dot in any culture;
            // other values go through Convert.ToString, so null becomes an empty field. Example:
            // 1234.5m gives 1234.50, and 5 March 2024 gives 05/03/2024.
            Action<object[]> line = values => text.AppendLine(string.Join("|", values.Select(o => o is DateTime d ? d.ToString("dd/MM/yyyy")
                : o is decimal m ? m.ToString("0.00", CultureInfo.InvariantCulture) : Convert.ToString(o))));
            var ci = gaf.CompanyInfo;
            // The C header record; its creation time is the moment of writing, and the period and
            // versions come from the inquiry rather than from CompanyInfo.
            line(new object[] { "C", ci.CompanyName, ci.CompanyBRN, ci.CompanyGSTNo, inquiry.PeriodFrom, inquiry.PeriodTo, DateTime.Now, inquiry.ProductVer, inquiry.GAFVer });
            // Then the P purchase lines, S supply lines and L ledger lines follow, each line with
            // its fields in a fixed order.
            foreach (var o in gaf.Purchase.PurchaseLines)
                line(new object[] { "P", o.SupplierName, o.SupplierBRN, o.InvoiceDate, o.InvoiceNo, o.ImportK1Number, o.LineNo, o.ProductDescription, o.PurchaseValueMYR, o.PurchaseGSTValueMYR, o.TaxCode, o.FCYCode, o.PurchaseValueFCY, o.PurchaseGSTValueFCY });
            foreach (var o in gaf.Supply.SupplyLines)
                line(new object[] { "S", o.CustomerName, o.CustomerBRN, o.InvoiceDate, o.InvoiceNo, o.LineNo, o.ProductDescription, o.SupplyValueMYR, o.SupplyGSTValueMYR, o.TaxCode, o.Country, o.FCYCode, o.SupplyValueFCY, o.SupplyGSTValueFCY });
            foreach (var o in gaf.GLData.GLDataLines)
                line(new object[] { "L", o.TransactionDate, o.AccountID, o.AccountName, o.TransactionDescription, o.EntityName, o.TransactionID, o.SourceDocumentID, o.SourceType, o.Debit, o.Credit, o.RunningBalance });
            // The closing F record repeats the counts and sums held in the GAF; they are not
            // recomputed from the lines written above.
            line(new object[] { "F", gaf.Purchase.CountPurchaseRecord, gaf.Purchase.SumPurchaseValueMYR, gaf.Purchase.SumPurchaseGSTValueMYR,
                gaf.Supply.CountSupplyRecord, gaf.Supply.SumSupplyValueMYR, gaf.Supply.SumSupplyGSTValueMYR,
                gaf.GLData.CountLedgerRecord, gaf.GLData.SumLedgerDebit, gaf.GLData.SumLedgerCredit, gaf.GLData.SumLedgerClosingBalance });
            return text.ToString();
        }
    }
}
