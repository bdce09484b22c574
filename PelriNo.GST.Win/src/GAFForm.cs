/*
 * Builds GST Audit File (GAF) data for a cycle of months, shows it in a read-only form and exports
 * it as XML files. On load, the taxable period from the GST settings fills the From date and the
 * month count. CreateMonthItems turns those two editors into one radio item per month, each
 * holding that month's DateTime. Selecting a month runs RefreshData, which reloads the shared
 * _Inquiry for that month from the sessions returned by GetInquirySessions and pushes the results
 * into the editors and grids through ReadValues. SaveToXML builds fresh inquiries with the same
 * sessions and writes either one file per month or one file for the whole cycle.
 */
using DevExpress.XtraEditors;
using SYSAVEL.ERP;
using SYSAVEL.ERP.GST.Helpers;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using SYSAVEL.ERP.Win.Forms;
using PelriNo.Sys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SYSAVEL.ERP.Sys.Utils.AccessRight;
using PelriNo.Base.Win.Helpers;
using DevExpress.ExpressApp.Win.Core;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Columns;
using DevExpress.Xpo;
using PelriNo.BO.GST;
using DevExpress.XtraLayout;
using PelriNo.GST.BO;
using System.IO;
using PelriNo.GST.GAF;
using SYSAVEL.ERP.Sys.Utils.Interfaces;
using static PelriNo.Sys.Helpers.ViewHelper;

namespace PelriNo.GST.Win
{
    public partial class GAFForm : SysaVelBaseForm
    {
        /// <summary>
        /// Passed as the GAF version to every GAFInquiry this form creates, so the display and each
        /// exported file carry the same value.
        /// </summary>
        private const string GAFVer = "GAFv2.0";

        #region Fields

        /// <summary>
        /// Created in GAFForm_Load; RefreshData and ReadValues dereference it, so neither may run
        /// before the form has loaded.
        /// </summary>
        private GAFInquiry _Inquiry = null;
        /// <summary>
        /// Taken from GlobalData in GAFForm_Load and used to turn any date into the bounds of its
        /// month; the date-changing handler also depends on it.
        /// </summary>
        private IAccountDateObject accountDate;
        /// <summary>
        /// Key of a GSTGroupProfile; when no profile matches it, including when it is null,
        /// GetInquirySessions falls back to a single new default session.
        /// </summary>
        private object _GSTGroupKey;

        #endregion

        public GAFForm()
            : this(null)
        {
        }

        /// <summary>
        /// Controls must exist before InitControls and InitActions touch them, so
        /// InitializeComponent comes first; the GL grid starts bound to an empty list until
        /// ReadValues rebinds it.
        /// </summary>
        public GAFForm(object gstGroupKey)
        {
            InitializeComponent();
            InitControls();
            InitActions();
            gldata_gc.DataSource = new List<GeneralLedgerLedgerEntry>();
            this._GSTGroupKey = gstGroupKey;
        }

        /// <summary>
        /// Names that match no column are skipped silently. With the format string, 1234.5 shows as
        /// "1,234.50" and -1234.5 as "(1,234.50)", because the section after the semicolon formats
        /// negatives.
        /// </summary>
        void InitDecimalColumns(GridView view, params string[] decimalColumns)
        {
            if (decimalColumns != null)
            {
                foreach (string columnName in decimalColumns)
                {
                    var column = view.Columns[columnName];
                    if (column != null)
                    {
                        column.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                        column.DisplayFormat.FormatString = "{0:#,0.00;(#,0.00)}";
                    }
                }
            }
        }

        /// <summary>
        /// Every editor found in the layout is locked first, then only the four cycle controls
        /// (From, Months, the month list and the one-file check) are unlocked again; an editor
        /// added to the layout is therefore read-only unless it is added to this list.
        /// </summary>
        void InitControls()
        {
            IEnumerable<BaseEdit> editors = GetBaseEditors();
            foreach (var editor in editors)
            {
                editor.Properties.ReadOnly = true;
            }

            this.DateFromDateEdit.Properties.ReadOnly = false;
            this.MonthsSpinEdit.Properties.ReadOnly = false;
            this.rdgMonths.Properties.ReadOnly = false;
            this.chkGenerareOne.Properties.ReadOnly = false;

            supply_gv.DoubleClick += GridView_DoubleClick;
            purchase_gv.DoubleClick += GridView_DoubleClick;
            gldata_gv.DoubleClick += GridView_DoubleClick;
        }

        private void GridView_DoubleClick(object sender, EventArgs e)
        {
            GridView view = (GridView)sender;
            // The view's own hit test needs grid-client coordinates, so the screen mouse position
            // is converted first.
            GridHitInfo hitInfo = view.CalcHitInfo(view.GridControl.PointToClient(MousePosition));
            if (hitInfo.InRow && view.IsValidRowHandle(hitInfo.RowHandle))
            {
                // The first column that exists in the order DocCode, InvoiceNumber,
                // SourceDocumentID decides the key; its display text, not the raw value, is what
                // gets opened.
                GridColumn column = view.Columns["DocCode"] ?? view.Columns["InvoiceNumber"] ?? view.Columns["SourceDocumentID"];
                if (column != null)
                {
                    string cvalue = view.GetRowCellDisplayText(hitInfo.RowHandle, column);
                    ShowDocumentByKeyOrCode(cvalue);
                }
            }
        }

        void InitActions()
        {
            this.GenericNavBar = this.navBar;
            // This Inquiry action rebuilds the month list from the current From and Months values
            // before refreshing, so edits to those two editors take effect only here or on export.
            BaseAction generateGafAction = new BaseAction(null, ModuleName, FormName, null)
            {
                Execute = delegate (object o, ActionExecuteEventArgs e)
                {
                    //Create monthes
                    this.CreateMonthItems();

                    //Refresh data
                    this.RefreshData();

                    this.rdgMonths.SelectedIndex = 0;
                }
            };

            // Runs under the "Read" access right although it writes files; it is captioned
            // "Generate" on the nav bar.
            BaseAction exportAction = new BaseAction("Read", ModuleName, FormName, (t, d) => SaveToXML()) { Caption = "Generate" };
            BaseAction closeAction = new BaseAction(null, ModuleName, FormName, (t, d) => CloseWindow());

            this.navBar.NavItemInquiry.Action = generateGafAction;
            this.navBar.NavItemSave.Action = exportAction;
            this.navBar.NavItemClose.Action = closeAction;

            // Every nav button that has an action gets GenerateGAF as its persistent type,
            // presumably for the access-right check; buttons without an action are skipped.
            foreach (SysavelNavBarItem obj in this.navBar.NavButtons)
            {
                if (obj.Action != null)
                    obj.Action.PersistentType = typeof(GenerateGAF);
            }
        }

        public override void RefreshData()
        {
            ProgressHelper.UpdateStatus("RefreshData", "Loading...");
            try
            {
                // Throws if no month is selected (SelectedIndex of -1), so the month list must be
                // filled and a month selected before this runs.
                DateTime date = (DateTime)rdgMonths.Properties.Items[rdgMonths.SelectedIndex].Value;
                _Inquiry.PeriodFrom = accountDate.FirstDayOfCurrentMonth(date);
                _Inquiry.PeriodTo = accountDate.EndDateOfCurrentMonth(date);

                var sessions = this.GetInquirySessions();
                // The sessions are disposed once ReloadGAFData returns, even if it throws;
                // ReadValues then reads only what the inquiry already holds.
                try
                {
                    _Inquiry.ReloadGAFData(sessions.ToArray());
                }
                finally
                {
                    foreach (var session in sessions)
                        session.Dispose();
                }

                ReadValues();
            }
            finally
            {
                ProgressHelper.CloseStatus();
            }
        }

        /// <summary>
        /// With a matching profile, each company's session is returned and the currentSession used
        /// for the lookup is not added to the list. Without one, that lookup session is the only
        /// entry. Callers dispose every session in the returned array.
        /// </summary>
        private Session[] GetInquirySessions()
        {
            var sessions = new List<Session>();
            var currentSession = new Session();
            var selectedProfile = currentSession.GetObjectByKey<GSTGroupProfile>(_GSTGroupKey);
            if (selectedProfile != null)
            {
                var companies = selectedProfile.Companies;
                foreach (GSTDbItem item in companies)
                {
                    item.CreateSession();
                    sessions.Add(item.DbSession);
                }
            }
            else
            {
                sessions.Add(currentSession);
            }

            return sessions.ToArray();
        }

        private void CreateMonthItems()
        {
            DateTime mFrom = DateFromDateEdit.DateTime;

            rdgMonths.Properties.Items.Clear();
            // i is the month count and j the offset. For example, a From date in Nov 2013 with 3
            // months gives Nov 2013, Dec 2013 and Jan 2014.
            for (int i = Convert.ToInt16(MonthsSpinEdit.Value), j = 0; j < i; j++)
            {
                var date = mFrom.AddMonths(j);
                rdgMonths.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem(date, date.ToString("MMM, yyyy")));
            }
            rdgMonths.SelectedIndex = 0;
        }

        /// <summary>
        /// The SelectedIndexChanged handler is attached only at the end, so building the first
        /// month list here does not trigger a data reload.
        /// </summary>
        private void GAFForm_Load(object sender, EventArgs e)
        {
            // Has to be set before DateFromDateEdit is assigned below, because that assignment
            // raises EditValueChanging, whose handler uses accountDate.
            accountDate = GlobalData.AccountDate;

            #region Init Inquiry

            _Inquiry = new GAFInquiry(ProductInfo.Instance != null ? ProductInfo.Instance.Product : Application.ProductName, GAFVer);
            using (Session session = new Session())
            {
                DateTime periodFrom, periodTo;
                GSTSetting.GetTaxablePeriod(session, out periodFrom, out periodTo);
                _Inquiry.PeriodFrom = periodFrom;
                _Inquiry.PeriodTo = periodTo;

                _Inquiry.LoadCompanyInfo(session);

                DateTime dateFrom, dateTo;
                GSTSetting.GetTaxablePeriod(session, out dateFrom, out dateTo);
                _Inquiry.PeriodFrom = dateFrom;
                _Inquiry.PeriodTo = dateTo;

                DateFromDateEdit.EditValue = dateFrom;
                // The month count is inclusive. Jan to Mar 2014 gives 3 - 1 + 1 = 3. Nov 2013 to
                // Jan 2014 takes the cross-year branch: 1 * 12 + 1 - 11 + 1 = 3. An end date in an
                // earlier year falls back to 3.
                if (dateTo.Year == dateFrom.Year)
                    MonthsSpinEdit.Value = dateTo.Month - dateFrom.Month + 1;
                else if (dateTo > dateFrom)
                {
                    MonthsSpinEdit.Value = (dateTo.Year - dateFrom.Year) * 12 + dateTo.Month - dateFrom.Month + 1;
                }
                else
                    MonthsSpinEdit.Value = 3;
            }
            #endregion

            // Design-time data bindings are removed so that ReadValues can assign EditValue
            // directly without a bound source writing it back.
            ClearBindings();
            ReadValues();

            // Passes names such as GSTFCY that do not appear as field names in the designer; any
            // name not found is skipped by InitDecimalColumns.
            InitDecimalColumns(purchase_gv, "GSTFCY", "PurchaseFCY", "GSTValueMYR", "PurchaseValueMYR");
            InitDecimalColumns(supply_gv, "SupplyValueMYR", "GSTValueMYR", "SupplyFCY", "GSTFCY");
            InitDecimalColumns(gldata_gv, "Debit", "Credit", "Balance");
            CreateMonthItems();
            rdgMonths.SelectedIndexChanged += rdgMonths_SelectedIndexChanged;
        }

        private void rdgMonths_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.RefreshData();
        }

        public void ReadValues()
        {
            CompanyInformationCompany ci = _Inquiry.GAF.CompanyInfo;

            CompanyNameTextEdit.EditValue = ci.CompanyName;
            CompanyRNTextEdit.EditValue = ci.CompanyBRN;
            GSTNoTextEdit.EditValue = ci.CompanyGSTNo;
            PeriodStartDateEdit.EditValue = _Inquiry.PeriodFrom;
            PeriodEndDateEdit.EditValue = _Inquiry.PeriodTo;
            // Set to the current time on every call, so each refresh shows a new creation date.
            GAFCreationDateDateEdit.EditValue = DateTime.Now;
            ProductVersionTextEdit.EditValue = _Inquiry.ProductVer;
            GAFVersionTextEdit.EditValue = _Inquiry.GAFVer;

            CompanyPurchase purchase = _Inquiry.GAF.Purchase;
            purchase_gc.DataSource = purchase.PurchaseLines;
            // Best fit measures at most 20 rows, which keeps resizing quick on long listings.
            purchase_gv.BestFitMaxRowCount = 20;
            purchase_gv.BestFitColumns();

            CompanySupply supply = _Inquiry.GAF.Supply;
            supply_gc.DataSource = supply.SupplyLines;
            supply_gv.BestFitMaxRowCount = 20;
            supply_gv.BestFitColumns();

            CompanyGLData gldata = _Inquiry.GAF.GLData;
            gldata_gc.DataSource = gldata.GLDataLines;
            gldata_gv.BestFitMaxRowCount = 20;
            gldata_gv.BestFitColumns();

            PurchaseTotalMYRSpinEdit.EditValue = purchase.SumPurchaseValueMYR;
            PurchaseGSTTotalMYRSpinEdit.EditValue = purchase.SumPurchaseGSTValueMYR;
            PurchaseTransactionCountTotalSpinEdit.EditValue = purchase.CountPurchaseRecord;

            SupplyTotalMYRSpinEdit.EditValue = supply.SumSupplyValueMYR;
            SupplyGSTTotalMYRSpinEdit.EditValue = supply.SumSupplyGSTValueMYR;
            SupplyTransactionCountTotalSpinEdit.EditValue = supply.CountSupplyRecord;

            GLTCurrencySpinEdit.EditValue = gldata.SumLedgerClosingBalance;
            TotalCreditSpinEdit.EditValue = gldata.SumLedgerCredit;
            TotalDebitSpinEdit.EditValue = gldata.SumLedgerDebit;
            GLTransactionCountTotalSpinEdit.EditValue = gldata.CountLedgerRecord;
        }

        private void ClearBindings()
        {
            this.layoutControl1.DataSource = null;
            foreach (var item in GetBaseEditors())
                item.DataBindings.Clear();
        }

        private void SaveToXML()
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    //Create moths
                    CreateMonthItems();

                    string saveDir = fbd.SelectedPath;
                    ProgressHelper.UpdateStatus("SaveToXML", "Generating GAF...");
                    var sessions = this.GetInquirySessions();
                    try
                    {
                        // Falls back to the per-month loop when the box is unchecked; with no
                        // month items that loop simply writes nothing.
                        if (chkGenerareOne.Checked && rdgMonths.Properties.Items.Count > 0)
                        {
                            var itemFrom = rdgMonths.Properties.Items[0];
                            var itemTo = rdgMonths.Properties.Items[rdgMonths.Properties.Items.Count - 1];

                            GAFInquiry inquiry = new GAFInquiry(ProductInfo.Instance != null ? ProductInfo.Instance.Product : Application.ProductName, GAFVer);
                            using (Session session = new Session())
                            {
                                // Company info is read from a new default session, not from the
                                // group sessions used for the data.
                                inquiry.LoadCompanyInfo(session);
                            }

                            var dateFrom = (DateTime)itemFrom.Value;
                            var dateTo = (DateTime)itemTo.Value;
                            inquiry.PeriodFrom = accountDate.FirstDayOfCurrentMonth(dateFrom);
                            inquiry.PeriodTo = accountDate.EndDateOfCurrentMonth(dateTo);

                            // The file is named after the first month only, for example "GAF -
                            // Nov, 2013.xml", while its period runs to the end of the last month.
                            var fileName = Path.Combine(saveDir, string.Format("GAF - {0:MMM, yyyy}.xml", dateFrom));

                            inquiry.ReloadGAFData(sessions.ToArray());
                            XMLHelper<Company>.Save(inquiry.GAF, fileName);
                        }
                        else
                        {
                            foreach (DevExpress.XtraEditors.Controls.RadioGroupItem item in rdgMonths.Properties.Items)
                            {
                                var date = (DateTime)item.Value;
                                GAFInquiry inquiry = new GAFInquiry(ProductInfo.Instance != null ? ProductInfo.Instance.Product : Application.ProductName, GAFVer)
                                {
                                    PeriodFrom = accountDate.FirstDayOfCurrentMonth(date),
                                    PeriodTo = accountDate.EndDateOfCurrentMonth(date)
                                };

                                using (Session session = new Session())
                                {
                                    inquiry.LoadCompanyInfo(session);
                                }

                                var fileName = Path.Combine(saveDir, string.Format("GAF - {0:MMM, yyyy}.xml", date));

                                inquiry.ReloadGAFData(sessions.ToArray());
                                XMLHelper<Company>.Save(inquiry.GAF, fileName);
                            }
                        }

                        ProgressHelper.CloseStatus();
                        if (Messaging.DefaultMessaging.Show("GAF file(s) has been generated successfully!\r\nDo you want to open the containing folder?", "Success", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            System.Diagnostics.Process.Start(saveDir);
                    }
                    catch
                    {
                        ProgressHelper.CloseStatus();
                        throw;
                    }
                    finally
                    {
                        foreach (var session in sessions)
                        {
                            session.Dispose();
                        }
                    }
                }
            }
        }

        IEnumerable<BaseEdit> GetBaseEditors()
        {
            // The query runs again each time it is enumerated, so it always reflects the layout's
            // items at that moment.
            var editors = layoutControl1.Items.OfType<LayoutControlItem>()
                .Where(o => o.Control is BaseEdit).Select(o => o.Control as BaseEdit);
            return editors;
        }

        private void DateFromDateEdit_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            // A value that is not a DateTime, such as null, becomes DateTime.MinValue before being
            // normalised, so the editor never keeps an empty value.
            var date = DateTime.MinValue;
            if (e.NewValue is DateTime)
                date = (DateTime)e.NewValue;

            e.NewValue = accountDate.FirstDayOfCurrentMonth(date);
        }

    }
}
