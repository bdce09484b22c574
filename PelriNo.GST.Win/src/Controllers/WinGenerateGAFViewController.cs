/*
 * Runs GAF generation for the GenerateGAF object on the Windows side. On activation it gives a
 * shared GAFInquiry the taxable period and company info, sets the object's FromDate and month
 * count, and then reads values and builds the month list. Each change in the month editor parses
 * the chosen year and month, narrows the shared inquiry to that calendar month and reloads it. The
 * XML and TXT exports ask for a folder and refresh, then write one file spanning the first to last
 * listed month, or one file per listed month. Each file comes from its own GAFInquiry, all sharing
 * one set of inquiry sessions that is disposed afterwards.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Core;
using DevExpress.XtraEditors;
using DevExpress.Xpo;
using SYSAVEL.ERP.GST.Helpers;
using PelriNo.Base.Win.Helpers;
using PelriNo.BO.GST;
using PelriNo.GST.Controllers;
using PelriNo.GST.GAF;
using PelriNo.GST.BO;
using PelriNo.Sys;
using DevExpress.XtraEditors.Controls;

namespace PelriNo.GST.Win.Controllers
{
    public class WinGenerateGAFViewController : GenerateGAFViewController
    {
        /// <summary>
        /// Editor for the MonthSelection item. RefreshData parses its control value as text, and
        /// both exports read its control as a RadioGroup whose item values are YearMonth.
        /// </summary>
        PropertyEditor mPe = null;
        protected override void OnActivated()
        {
            // If the item is missing or is not a PropertyEditor, no change handler is attached and
            // RefreshData returns early.
            mPe = View.FindItem("MonthSelection") as PropertyEditor;
            if(mPe != null)
                mPe.ControlValueChanged += new EventHandler(mPe_ControlValueChanged);

            GenerateGAF generateGAF = View.CurrentObject as GenerateGAF;

            // accountDate supplies the FirstDayOfCurrentMonth and EndDateOfCurrentMonth helpers
            // that both exports use to bound each period.
            accountDate = GlobalData.AccountDate;

            // Uses the product name, or the WinForms application name when ProductInfo.Instance is
            // null.
            _Inquiry = new GAFInquiry(ProductInfo.Instance != null ? ProductInfo.Instance.Product : System.Windows.Forms.Application.ProductName, "GAFv2.0");

            using (var session = new Session())
            {
                DateTime periodFrom, periodTo;
                GSTSetting.GetTaxablePeriod(session, out periodFrom, out periodTo);
                _Inquiry.PeriodFrom = periodFrom;
                _Inquiry.PeriodTo = periodTo;

                _Inquiry.LoadCompanyInfo(session);

                DateTime dateFrom;
                DateTime dateTo;
                GSTSetting.GetTaxablePeriod(session, out dateFrom, out dateTo);
                _Inquiry.PeriodFrom = dateFrom;
                _Inquiry.PeriodTo = dateTo;

                generateGAF.FromDate = dateFrom;
                // Counts months inclusively. March to May in one year gives 5 - 3 + 1 = 3.
                // November to January of the next year gives 1 * 12 + 1 - 11 + 1 = 3. When the
                // years differ and dateTo is not after dateFrom, the count falls back to 3.
                if (dateTo.Year == dateFrom.Year)
                    generateGAF.Month = dateTo.Month - dateFrom.Month + 1;
                else if (dateTo > dateFrom)
                {
                    generateGAF.Month = (dateTo.Year - dateFrom.Year) * 12 + dateTo.Month - dateFrom.Month + 1;
                }
                else
                    generateGAF.Month = 3;
            }

            // Called only after the inquiry period and the object's FromDate and Month have been
            // assigned above.
            ReadValues();
            CreateMonthSelection();
        }

        void mPe_ControlValueChanged(object sender, EventArgs e)
        {
            // Every change of the month editor's value triggers a full reload of the shared
            // inquiry.
            RefreshData();
        }

        protected override void RefreshData()
        {
            // The finally block closes this status, also on the early return when the editor or
            // its value is null.
            ProgressHelper.UpdateStatus("RefreshData", "Loading...");
            try
            {
                GenerateGAF gg = View.CurrentObject as GenerateGAF;

                if (mPe == null || mPe.ControlValue == null) return;

                // The text must hold a four-digit year, then one separator character, then a month
                // abbreviation in the current culture. The year is taken from characters 0 to 3,
                // and the month name from index 5 on, so "Mar" parses with "MMM" to m = 3.
                // ParseExact throws if the rest is not such an abbreviation.
                string s = mPe.ControlValue.ToString();
                if (s != null)
                {
                    int yr, m;
                    yr = m = 0;
                    int.TryParse(s.Substring(0, 4), out yr);
                    string mStr = s.Substring(5, s.Count() - 5);

                    DateTime mth = DateTime.ParseExact(mStr, "MMM", CultureInfo.CurrentCulture);
                    m = mth.Month;

                    _Inquiry.PeriodFrom = new DateTime(yr, m, 1);
                    // The last day of the month is the first of the next month minus one day. For
                    // February in a leap year, 1 March minus a day gives the 29th.
                    _Inquiry.PeriodTo = new DateTime(yr, m, 1).AddMonths(1).AddDays(-1);


                    // These sessions are disposed right after the reload, even if ReloadGAFData
                    // throws.
                    var sessions = GetInquirySessions();
                    try
                    {
                        _Inquiry.ReloadGAFData(sessions.ToArray());
                    }
                    finally
                    {
                        foreach (var ses in sessions)
                            ses.Dispose();
                    }
                    // ReadValues and View.Refresh run only after a successful reload, so the view
                    // reflects the newly loaded month.
                    ReadValues();

                    View.Refresh();
                }
            }
            finally
            {
                ProgressHelper.CloseStatus();
            }
        }

        protected override void SaveToXML()
        {

            GenerateGAF generateGAF = View.CurrentObject as GenerateGAF;

            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    // The month list is rebuilt before the radio group items are read below.
                    CreateMonthSelection();

                    string path = folderBrowserDialog.SelectedPath;
                    // RefreshData opens and closes its own loading status before the generating
                    // status is shown.
                    this.RefreshData();
                    ProgressHelper.UpdateStatus("SaveToXML", "Generating GAF...");

                    var sessions = GetInquirySessions();
                    // Items are read in order: the first and last give the span for single-file
                    // mode, and each one gives a file in per-month mode.
                    RadioGroup rgMonths = (mPe as DevExpress.ExpressApp.Editors.ViewItem).Control as RadioGroup;
                    try
                    {
                        // Single-file mode runs from the first day of the first listed month to
                        // the end of the last one. Three listed months make one file, named after
                        // the first month.
                        if (generateGAF.PrintInOneFile == true && rgMonths.Properties.Items.Count > 0)
                        {
                            YearMonth ymdStart = (YearMonth)rgMonths.Properties.Items[0].Value;
                            YearMonth ymdEnd = (YearMonth)rgMonths.Properties.Items[rgMonths.Properties.Items.Count - 1].Value;
                            // Uses a separate inquiry, so the shared _Inquiry keeps the month
                            // chosen in the editor.
                            var granInq = new GAFInquiry(ProductInfo.Instance != null ? ProductInfo.Instance.Product : System.Windows.Forms.Application.ProductName, "GAFv2.0");
                            // Company info is loaded on its own short-lived session, disposed
                            // before the reload, which uses the inquiry sessions instead.
                            using (var session = new Session())
                            {
                                granInq.LoadCompanyInfo(session);
                            }
                            DateTime dStart = new DateTime(ymdStart.Year, ymdStart.Month, 1);
                            DateTime dEnd = new DateTime(ymdEnd.Year, ymdEnd.Month, 1);
                            granInq.PeriodFrom = accountDate.FirstDayOfCurrentMonth(dStart);
                            granInq.PeriodTo = accountDate.EndDateOfCurrentMonth(dEnd); ;
                            string outPath = System.IO.Path.Combine(path, string.Format("GAF - {0:MMM, yyyy}.xml", dStart));

                            granInq.ReloadGAFData(sessions.ToArray());

                            XMLHelper<Company>.Save(granInq.GAF, outPath);


                        }
                        else
                        {
                            // Builds a fresh inquiry per item, so each file holds one month's data
                            // and is named after that month.
                            foreach (RadioGroupItem item in rgMonths.Properties.Items)
                            {
                                // A month with no value is skipped, and later months are still
                                // written.
                                if (item.Value == null)
                                    continue;
                                YearMonth ym = (YearMonth)item.Value;
                                DateTime d = new DateTime(ym.Year, ym.Month, 1);
                                var thisInq = new GAFInquiry(ProductInfo.Instance != null ? ProductInfo.Instance.Product : System.Windows.Forms.Application.ProductName, "GAFv2.0")
                                {
                                    PeriodFrom = accountDate.FirstDayOfCurrentMonth(d),
                                    PeriodTo = accountDate.EndDateOfCurrentMonth(d)
                                };
                                using (var session = new Session())
                                {
                                    thisInq.LoadCompanyInfo(session);
                                }
                                string outPath = System.IO.Path.Combine(path, string.Format("GAF - {0:MMM, yyyy}.xml", d));



                                thisInq.ReloadGAFData(sessions.ToArray());

                                XMLHelper<Company>.Save(thisInq.GAF, outPath);
                            }
                        }

                        // The status is closed here on success and in the catch block on failure,
                        // so it is gone before the prompt appears or the exception propagates.
                        ProgressHelper.CloseStatus();


                        if (Messaging.DefaultMessaging.Show("GAF file(s) has been generated successfully!\r\nDo you want to open the containing folder?", "Success", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            Process.Start(path);
                    }
                    catch
                    {
                        ProgressHelper.CloseStatus();
                        // A bare throw rethrows the original exception with its stack trace
                        // intact.
                        throw;
                    }
                    finally
                    {
                        // Disposed only after every file has been written, whether or not it
                        // succeeded; each inquiry in the loop reloads through these same sessions.
                        foreach (var ses in sessions)
                            ses.Dispose();
                    }
                }
            }

        }

        /// <summary>
        /// Follows the same flow as SaveToXML, but takes text from GetValue for each inquiry and
        /// writes it to a .txt file.
        /// </summary>
        protected override void SaveToTXT()
        {

            GenerateGAF generateGAF = View.CurrentObject as GenerateGAF;

            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    CreateMonthSelection();


                    string path = folderBrowserDialog.SelectedPath;
                    this.RefreshData();
                    ProgressHelper.UpdateStatus("SaveToTXT", "Generating GAF...");

                    var sessions = GetInquirySessions();
                    RadioGroup rgMonths = (mPe as DevExpress.ExpressApp.Editors.ViewItem).Control as RadioGroup;
                    try
                    {
                        if (generateGAF.PrintInOneFile == true && rgMonths.Properties.Items.Count > 0)
                        {
                            YearMonth ymdStart = (YearMonth)rgMonths.Properties.Items[0].Value;
                            YearMonth ymdEnd = (YearMonth)rgMonths.Properties.Items[rgMonths.Properties.Items.Count - 1].Value;
                            var granInq = new GAFInquiry(ProductInfo.Instance != null ? ProductInfo.Instance.Product : System.Windows.Forms.Application.ProductName, "GAFv2.0");
                            using (var session = new Session())
                            {
                                granInq.LoadCompanyInfo(session);
                            }
                            DateTime dStart = new DateTime(ymdStart.Year, ymdStart.Month, 1);
                            DateTime dEnd = new DateTime(ymdEnd.Year, ymdEnd.Month, 1);
                            granInq.PeriodFrom = accountDate.FirstDayOfCurrentMonth(dStart);
                            granInq.PeriodTo = accountDate.EndDateOfCurrentMonth(dEnd); ;
                            granInq.ReloadGAFData(sessions.ToArray());
                            string outPath = System.IO.Path.Combine(path, string.Format("GAF - {0:MMM, yyyy}.txt", dStart));
                            // StreamWriter creates the file, or overwrites one of the same month
                            // name, and writes UTF-8.
                            using (var writer = new StreamWriter(outPath))
                            {
                                var result = GetValue(granInq);
                                writer.Write(result);
                            }
                        }
                        else
                        {
                            foreach (RadioGroupItem item in rgMonths.Properties.Items)
                            {
                                // Items without a value are skipped here too, and later months are
                                // still written.
                                if (item.Value == null)
                                    continue;
                                YearMonth ym = (YearMonth)item.Value;
                                DateTime d = new DateTime(ym.Year, ym.Month, 1);
                                var thisInq = new GAFInquiry(ProductInfo.Instance != null ? ProductInfo.Instance.Product : System.Windows.Forms.Application.ProductName, "GAFv2.0")
                                {
                                    PeriodFrom = accountDate.FirstDayOfCurrentMonth(d),
                                    PeriodTo = accountDate.EndDateOfCurrentMonth(d)
                                };
                                using (var session = new Session())
                                {
                                    thisInq.LoadCompanyInfo(session);
                                }

                                thisInq.ReloadGAFData(sessions.ToArray());
                                string outPath = System.IO.Path.Combine(path, string.Format("GAF - {0:MMM, yyyy}.txt", d));
                                using (var writer = new StreamWriter(outPath))
                                {
                                    var result = GetValue(thisInq);
                                    writer.Write(result);
                                }
                            }
                        }

                        ProgressHelper.CloseStatus();


                        if (Messaging.DefaultMessaging.Show("GAF file(s) has been generated successfully!\r\nDo you want to open the containing folder?", "Success", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            Process.Start(path);
                    }
                    catch
                    {
                        ProgressHelper.CloseStatus();
                        throw;
                    }
                    finally
                    {
                        foreach (var ses in sessions)
                            ses.Dispose();
                    }
                }
            }
        }
    }
}
