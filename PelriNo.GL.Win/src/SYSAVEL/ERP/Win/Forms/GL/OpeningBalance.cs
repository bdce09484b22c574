/*
 * Edits general-ledger opening balances in an account tree. Rows are loaded from an
 * OpeningBalanceObjects source into the tree of a GLAccountTreeList, and the form appends rate and
 * debit/credit columns in local and foreign amounts, then saves through the same source. Load runs
 * InitTreeControl before RefreshData, so the appended columns and tree event handlers already
 * exist when data is bound. Editing a leaf amount recomputes its counterpart columns from the
 * row's rate, and the footer shows debit minus credit, drawn red while the totals differ. Nav bar
 * actions call Save, Print, RefreshData and CloseWindow. A Journals action opens a modal list of
 * opening-balance transactions narrowed by the current features filter.
 */
#region Using Directives
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using BO = PelriNo.BO;
using SYS = PelriNo.Sys;
using SEC = PelriNo.Sys.Security;
using DXA = DevExpress.Xpo;
using QN = PelriNo.Common;
using QC = PelriNo.Sys;
using XA = DevExpress.ExpressApp;
using XU = DevExpress.Utils;
using DXPB = DevExpress.Persistent.Base;
using XC = DevExpress.XtraEditors;
using XUI = DevExpress.XtraEditors.DXErrorProvider;
using XG = DevExpress.XtraGrid;
using SYSAVEL.ERP;

#endregion

namespace SYSAVEL.ERP.Win.Forms.GL
    {
    [SEC.SecurityTypeAttribute(typeof(BO.GL.GLOpeningBalance))]
    public partial class OpeningBalance : GL.Forms.GLBaseForm
    {
        /// <summary>
        /// Holds the rows bound to the tree, the OpeningBalanceDate bound to the date editor, and
        /// the features filter read by the Journals action; Save and RefreshData both work through
        /// it.
        /// </summary>
        SYSAVEL.ERP.BusinessObjects.GL.OpeningBalanceObjects dataSource;
        public OpeningBalance()
        {
            // InitializeComponent must run first because InitActions wires handlers onto navBar,
            // and the assignments below refer to designer-created controls.
            InitializeComponent();
            InitActions();
            // Owner points the data object back at this form; RefreshData recreates the object
            // without Owner only if this field has become null.
            this.dataSource = new SYSAVEL.ERP.BusinessObjects.GL.OpeningBalanceObjects() { Owner = this };
            // FeatureGroup and DataControl hand the hidden filter group and the account tree to
            // the base form.
            this.FeatureGroup = this.features_lcg;
            this.DataControl = this.glAccountTreeList1.GLAccounts_tree;
            
        }

        /// <summary>
        /// Reloads the source and rebinds both the tree and the date editor, so it serves both the
        /// first load and the Refresh nav action.
        /// </summary>
        public override void RefreshData()
        {
            if (dataSource == null)
                this.dataSource = new SYSAVEL.ERP.BusinessObjects.GL.OpeningBalanceObjects();

            // Sorting and node reloading are suspended while the data source is swapped, so the
            // tree rebuilds once at UnlockReloadNodes/EndSort rather than on each change.
            this.glAccountTreeList1.GLAccounts_tree.BeginSort();
            this.glAccountTreeList1.GLAccounts_tree.LockReloadNodes();

            this.dataSource.RefreshData();
            this.glAccountTreeList1.GLAccounts_tree.DataSource = this.dataSource.Source;

            // Clearing first matters because WinForms rejects a second binding to the same
            // EditValue property when Refresh runs again.
            this.opening_de.DataBindings.Clear();
            this.opening_de.DataBindings.Add("EditValue", this.dataSource, "OpeningBalanceDate");
                
            this.glAccountTreeList1.GLAccounts_tree.UnlockReloadNodes();
            this.glAccountTreeList1.GLAccounts_tree.EndSort();

            // ExpandAll runs after unlocking so that the newly built nodes are the ones expanded.
            this.glAccountTreeList1.GLAccounts_tree.ExpandAll();
        }

        /// <summary>
        /// Errors from saving are caught and shown in a message box, not rethrown, so a failed save
        /// leaves the form open with its edits in place.
        /// </summary>
        public override void Save()
        {
            try
            {
                // Commits the value in the cell editor that is still open, so an amount typed but
                // not yet confirmed reaches the data source before SaveRecord reads it.
                this.glAccountTreeList1.GLAccounts_tree.PostEditor();//to wakeup the PostEditing in TreeList
                this.dataSource.SaveRecord();
                SysaVelMessageBox.Show("Opening Balance has been saved successfully!", MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                SysaVelMessageBox.Show(e.Message,"Save Opening Balance Error");
            }
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
        }

        public override void Print()
        {
            this.glAccountTreeList1.PrintTreeList();
        }

        /// <summary>
        /// Order matters: Retrieving fires before any data loads, columns and handlers are set up
        /// before RefreshData binds rows, and Retrieved fires last.
        /// </summary>
        private void OpeningBalance_Load(object sender, EventArgs e)
        {
            DispatchFormObjectEvent(SYSAVEL.ERP.Sys.Plugin.Events.FormEventType.Retrieving, this.features_lcg, this.dataSource);

            this.LayoutController = this.layoutControl2;
            
            this.formBanner1.BannerPanel.Appearance.BackColor2 = this.BackColor;
            this.formBanner1.BannerPanel.ContentImage = null;            
            this.formBanner1.Title.Text = this.Text;
            this.formBanner1.LinkInfo.Visible = false;
               
            InitTreeControl();            
            RefreshData();
            // Focusing Nodes[0] assumes RefreshData produced at least one root node.
            this.glAccountTreeList1.GLAccounts_tree.FocusedNode = this.glAccountTreeList1.GLAccounts_tree.Nodes[0];

            this.opening_de.Properties.ReadOnly = true;            
            // The warning label is shown only when the cut-off date equals the first financial
            // period start date, the same condition GLAccounts_tree_ShowingEditor checks before
            // blocking edits.
            if (this.glAccountTreeList1.CutOffDate == this.glAccountTreeList1.FirstFinancialPeriodStartDate)
                this.financialPeriodCheck_lci.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;

            DispatchFormObjectEvent(SYSAVEL.ERP.Sys.Plugin.Events.FormEventType.Retrieved, this.features_lcg, this.dataSource);
        }

        /// <summary>
        /// Builds every nav bar action. Close, Print, Save and Refresh each get a BaseAction whose
        /// first argument is null, "Print", "Write" or "Read", and then the Journals action and the
        /// Online Help link are added.
        /// </summary>
        private void InitActions()
        {
            this.GenericNavBar = this.navBar;
            this.navBar.NavItemClose.Action = new BaseAction(null, this.ModuleName, this.FormName);
            this.navBar.NavItemClose.Action.Execute = (o, e) => CloseWindow();
            this.navBar.NavItemPrint.Action = new BaseAction("Print", this.ModuleName, this.FormName);
            this.navBar.NavItemPrint.Action.Execute = (o, e) => Print();
            this.navBar.NavItemSave.Action = new BaseAction("Write", this.ModuleName, this.FormName);
            this.navBar.NavItemSave.Action.Execute = (o, e) => Save();
            this.navBar.NavItemRefresh.Action = new BaseAction("Read", this.ModuleName, this.FormName);
            this.navBar.NavItemRefresh.Action.Execute = (o, e) => RefreshData();

            
            // Opens the GL transactions whose TransactionType is OB in a modal popup list. It adds
            // Project, CostCentre and Department criteria built from the current features filter.
            XA.Actions.SimpleAction journalAction = new XA.Actions.SimpleAction { ImageName = "Action_Report_Object_Inplace_Preview", Caption = "Journals" };
            journalAction.Execute += (o, e) =>
            {
                // The object space is disposed when the using block ends, after ShowView has been
                // called with the view created from it.
                using (XA.IObjectSpace objectSpace = PelriNo.Sys.GlobalData.Application.CreateObjectSpace())
                {
                    XA.CollectionSource collectionSource = new XA.CollectionSource(objectSpace, typeof(BO.Posting.GLTransaction));
                    collectionSource.SetCriteria("Document", new DevExpress.Data.Filtering.BinaryOperator("TransactionType", QN.TranxType.OB).ToString());

                    if (this.dataSource != null)
                    {
                        // Each id starts at 0, and that means filter on null. A filter value of
                        // empty text becomes -1, meaning no criterion. A positive id means an
                        // equality criterion.
                        int projectId = 0;
                        int costCentreId = 0;
                        int departmentId = 0;

                        foreach (string key in this.dataSource.FeaturesFilter.Filters.Keys)
                        {
                            // Filter entries whose text contains "null" are skipped, which leaves
                            // the matching id at 0.
                            if (dataSource.FeaturesFilter.Filters[key].Contains("null"))
                                continue;
                            string value = GetFilterStringValue(dataSource.FeaturesFilter.Filters[key]);

                            if (value == null)
                                continue;

                            // Example: "ProjectId=5" gives projectId 5 and the criterion Project =
                            // 5. "ProjectId=" gives empty text, then -1, then no Project
                            // criterion. A missing key or unparsable text leaves 0, which adds
                            // Project is null.
                            switch (key)
                            {
                                case "ProjectId":
                                    if (value == string.Empty)
                                        int.TryParse("-1", out projectId);
                                    else
                                        int.TryParse(value, out projectId);
                                    break;
                                case "CostCentreId":
                                    if (value == string.Empty)
                                        int.TryParse("-1", out costCentreId);
                                    else
                                        int.TryParse(value, out costCentreId);
                                    break;
                                case "DepartmentId":
                                    if (value == string.Empty)
                                        int.TryParse("-1", out departmentId);
                                    else
                                        int.TryParse(value, out departmentId);
                                    break;
                            }
                        }

                        // Negative ids fall through both branches, so no criterion is set for that
                        // dimension.
                        if (projectId == 0)
                            collectionSource.SetCriteria("Project", new DevExpress.Data.Filtering.NullOperator("Project").ToString());
                        else if (projectId > 0)
                            collectionSource.SetCriteria("Project", new DevExpress.Data.Filtering.BinaryOperator("Project", projectId).ToString());
                        
                        if (costCentreId == 0)
                            collectionSource.SetCriteria("CostCentre", new DevExpress.Data.Filtering.NullOperator("CostCentre").ToString());
                        else if (costCentreId > 0)
                            collectionSource.SetCriteria("CostCentre", new DevExpress.Data.Filtering.BinaryOperator("CostCentre", costCentreId).ToString());
                        
                        if (departmentId == 0)
                            collectionSource.SetCriteria("Department", new DevExpress.Data.Filtering.NullOperator("Department").ToString());
                        else if (departmentId > 0)
                            collectionSource.SetCriteria("Department", new DevExpress.Data.Filtering.BinaryOperator("Department", departmentId).ToString());
                    }

                    // Uses the application's default list view for GLTransaction, filled from the
                    // filtered collection source.
                    string listViewId = PelriNo.Sys.GlobalData.Application.GetListViewId(typeof(BO.Posting.GLTransaction));
                    e.ShowViewParameters.CreatedView = PelriNo.Sys.GlobalData.Application.CreateListView(listViewId, collectionSource, false);
                    e.ShowViewParameters.TargetWindow = XA.TargetWindow.NewModalWindow;
                    e.ShowViewParameters.Context = XA.TemplateContext.PopupWindow;
                    PelriNo.Sys.GlobalData.Application.ShowViewStrategy.ShowView(e.ShowViewParameters, new XA.ShowViewSource(null, null));
                }
            };
            navBar.Register(journalAction);    
            
            // Adds an "Online Help" link with a BaseAction that opens a video through OpenVideo.
            DevExpress.XtraNavBar.NavBarItemLink vidoeLink = this.navBar.AddLinkButton("Online Help", DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Video").Image, 1);
            SYSAVEL.ERP.Sys.Utils.AccessRight.SysavelNavBarItem videoLink = new SYSAVEL.ERP.Sys.Utils.AccessRight.SysavelNavBarItem(vidoeLink.Item,null);
            videoLink.Action = new BaseAction(null, ModuleName, FormName);
            videoLink.Action.Execute = (o, e) =>
            {
                OpenVideo();
            };
            this.navBar.NavButtons.Add(videoLink);

            // Stamps GLOpeningBalance as the persistent type on every nav button's action. The
            // foreach casts each element, so every entry in NavButtons must be a
            // SysavelNavBarItem.
            foreach (SYSAVEL.ERP.Sys.Utils.AccessRight.SysavelNavBarItem c in this.navBar.NavButtons)
            {
                if (c.Action != null)
                    c.Action.PersistentType = typeof(BO.GL.GLOpeningBalance);
            }        
        }

        /// <summary>
        /// Returns the text after the first '=': "ProjectId=5" gives "5" and "ProjectId=" gives
        /// empty text. With no '=', IndexOf returns -1, so the whole string comes back.
        /// </summary>
        private static string GetFilterStringValue(string data)
        {
            string result = data.Substring(data.IndexOf("=") + 1, data.Length - data.IndexOf("=") - 1);

            return result;
        }

        /// <summary>
        /// Opens one of two online help videos in the default handler, chosen by comparing the
        /// global country code with "MM".
        /// </summary>
        private void OpenVideo()
        {
            if (PelriNo.Sys.GlobalData.CountryCode == "MM")
                Process.Start("https://youtu.be/g5NmH6MA-9Q");
            else
                Process.Start("https://youtu.be/4tJrWnGWlU0");
        }

        #region TreeControl defination
        /// <summary>
        /// Appends Rate, foreign and local debit/credit columns, marks certain special accounts
        /// non-editable, and subscribes the tree handlers that keep amounts and the footer
        /// consistent.
        /// </summary>
        private void InitTreeControl()
        {
            // These navigation options let Tab and Enter move through cells and start editing as
            // focus moves, for keyboard data entry.
            this.glAccountTreeList1.GLAccounts_tree.OptionsNavigation.AutoMoveRowFocus = true;
            this.glAccountTreeList1.GLAccounts_tree.OptionsNavigation.MoveOnEdit = true;
            this.glAccountTreeList1.GLAccounts_tree.OptionsNavigation.UseTabKey = true;
            this.glAccountTreeList1.GLAccounts_tree.OptionsNavigation.EnterMovesNextColumn = true;

            this.glAccountTreeList1.GLAccounts_tree.Columns["Description"].VisibleIndex = 0;
            this.glAccountTreeList1.GLAccounts_tree.Columns["AccountCode"].VisibleIndex = 1;

            // The appended column objects are kept in fields, and the handlers below compare
            // e.Column against them by reference.
            this.colCurrencyRate = this.glAccountTreeList1.AppendAmountColumn("CurrencyRate", "Rate", false);
            this.colDebitForeign = this.glAccountTreeList1.AppendAmountColumn("DebitForeign", "F. Debit", true);
            this.colCreditForeign = this.glAccountTreeList1.AppendAmountColumn("CreditForeign", "F. Credit", true);
            this.colDebit = this.glAccountTreeList1.AppendAmountColumn("Debit", "Local Debit", true);
            this.colCredit = this.glAccountTreeList1.AppendAmountColumn("Credit", "Local Credit", true);

            // Rows for these special account types cannot be edited in this form.
            this.glAccountTreeList1.NotEditableSpecialAccounts.Add(QN.SAType.CurrentYearEarning);
            this.glAccountTreeList1.NotEditableSpecialAccounts.Add(QN.SAType.RetainedEarning);
            this.glAccountTreeList1.NotEditableSpecialAccounts.Add(QN.SAType.TradeCreditor);
            this.glAccountTreeList1.NotEditableSpecialAccounts.Add(QN.SAType.TradeDebtor);
            this.glAccountTreeList1.NotEditableSpecialAccounts.Add(QN.SAType.Stock);

            // The AccountCode footer holds a custom summary filled by
            // GLAccounts_tree_GetCustomSummaryValue and shown as "DIFF: " with two decimals.
            this.glAccountTreeList1.GLAccounts_tree.Columns["AccountCode"].SummaryFooter = DevExpress.XtraTreeList.SummaryItemType.Custom;
            this.glAccountTreeList1.GLAccounts_tree.Columns["AccountCode"].SummaryFooterStrFormat = "DIFF: {0:n2}";

            this.glAccountTreeList1.GLAccounts_tree.GetCustomSummaryValue += GLAccounts_tree_GetCustomSummaryValue;
            this.glAccountTreeList1.GLAccounts_tree.CellValueChanged += GLAccounts_tree_CellValueChanged;
            this.glAccountTreeList1.GLAccounts_tree.CellValueChanging += GLAccounts_tree_CellValueChanging;
            this.glAccountTreeList1.GLAccounts_tree.CustomDrawFooter += GLAccounts_tree_CustomDrawFooter;
            this.glAccountTreeList1.GLAccounts_tree.ShowingEditor += GLAccounts_tree_ShowingEditor;

            // Without the MultiCurrency module, the currency, rate and foreign amount columns are
            // hidden with VisibleIndex -1. They still exist, so the handlers that read them keep
            // working.
            if (!PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(SYS.ModuleValue.MultiCurrency, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.Standard))
            {
                this.glAccountTreeList1.GLAccounts_tree.Columns["CurrencyId"].VisibleIndex = -1;
                this.glAccountTreeList1.GLAccounts_tree.Columns[this.colCurrencyRate.FieldName].VisibleIndex = -1;
                this.glAccountTreeList1.GLAccounts_tree.Columns[this.colDebitForeign.FieldName].VisibleIndex = -1;
                this.glAccountTreeList1.GLAccounts_tree.Columns[this.colCreditForeign.FieldName].VisibleIndex = -1;
            }
        }

        /// <summary>
        /// Cancels cell editing only while the first financial period start equals the cut-off
        /// date, and only for an account whose account type ChartSequence is below 10.
        /// </summary>
        private void GLAccounts_tree_ShowingEditor(object sender, CancelEventArgs e)
        {
            if (this.glAccountTreeList1.FirstFinancialPeriodStartDate == this.glAccountTreeList1.CutOffDate)
            {
                object codeValue = this.glAccountTreeList1.GLAccounts_tree.FocusedNode.GetValue(this.glAccountTreeList1.GLAccounts_tree.Columns["AccountCode"]);
                if (codeValue != null)
                {
                    string accountCode = codeValue.ToString();
                    using (DXA.Session session = new DXA.Session())
                    {
                        // If no account matches the code, FirstOrDefault returns 0, which is below
                        // 10, so editing is cancelled in that case too.
                        int chartSequence = DXA.XPQueryExtensions.Query<BO.GL.GLAccount>(session)
                            .Where(o => o.GLAccountCode == accountCode)
                            .Select(o => o.AccountType.ChartSequence)
                            .FirstOrDefault();
                        if (chartSequence < 10)
                            e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Any decimal value that is not positive is replaced with zero while it is being entered.
        /// Other value types pass through unchanged.
        /// </summary>
        private void GLAccounts_tree_CellValueChanging(object sender, DevExpress.XtraTreeList.CellValueChangedEventArgs e)
        {
            if (e.Value is decimal && !((decimal)e.Value > 0))
                e.Value = decimal.Zero;
        }

        /// <summary>
        /// Fills the AccountCode footer with total local debit minus total local credit. Example:
        /// debits of 1500 and credits of 1200 show "DIFF: 300.00". A summary that is missing or
        /// unparsable counts as 0.
        /// </summary>
        private void GLAccounts_tree_GetCustomSummaryValue(object sender, DevExpress.XtraTreeList.GetCustomSummaryValueEventArgs e)
        {
            if (e.Column == this.glAccountTreeList1.GLAccounts_tree.Columns["AccountCode"])
            {
                object debitSummary = this.glAccountTreeList1.GLAccounts_tree.GetSummaryValue(this.colDebit);
                object creditSummary = this.glAccountTreeList1.GLAccounts_tree.GetSummaryValue(this.colCredit);
                decimal debit = 0, credit = 0;
                if (debitSummary != null)
                    decimal.TryParse(debitSummary.ToString(), out debit);
                if (creditSummary != null)
                    decimal.TryParse(creditSummary.ToString(), out credit);
                e.CustomValue = debit - credit;
            }
        }

        /// <summary>
        /// Colours the footer red while the local Debit and Credit summaries are unequal and blue
        /// when they match. The two boxed summary values are compared with Equals.
        /// </summary>
        private void GLAccounts_tree_CustomDrawFooter(object sender, DevExpress.XtraTreeList.CustomDrawEventArgs e)
        {
            object debitSummary = this.glAccountTreeList1.GLAccounts_tree.GetSummaryValue(this.colDebit);
            object creditSummary = this.glAccountTreeList1.GLAccounts_tree.GetSummaryValue(this.colCredit);
            if (!creditSummary.Equals(debitSummary))
                e.Appearance.ForeColor = Color.Red;
            else
                e.Appearance.ForeColor = Color.Blue;
        }

        /// <summary>
        /// Keeps one leaf row consistent after a cell edit. Amounts are moved between debit and
        /// credit and converted between local and foreign with the row's rate: local = foreign ×
        /// rate, foreign = local ÷ rate.
        /// </summary>
        private void GLAccounts_tree_CellValueChanged(object sender, DevExpress.XtraTreeList.CellValueChangedEventArgs e)
        {
            // The handler detaches itself while it works so that its own SetValue calls do not
            // raise CellValueChanged again, and reattaches at the end.
            this.glAccountTreeList1.GLAccounts_tree.CellValueChanged -= GLAccounts_tree_CellValueChanged;
            if (!e.Node.HasChildren)
            {
                if (e.Column != this.colCurrencyRate)
                {
                    decimal value = 0, localRate = 1;
                    if (e.Value != null)
                        decimal.TryParse(e.Value.ToString(), out value);
                    if (e.Node.GetValue(this.colCurrencyRate).ToString() != null)
                        decimal.TryParse(e.Node.GetValue(this.colCurrencyRate).ToString(), out localRate);
                    // A zero or unparsable rate is treated as 1, which avoids dividing by zero.
                    if (localRate == 0)
                        localRate = 1;

                    // These defaults cover an edit to the local Credit column. Example at rate 2:
                    // entering 100 in Credit zeroes Debit and F. Debit and sets F. Credit to 100 ÷
                    // 2 = 50.
                    DevExpress.XtraTreeList.Columns.TreeListColumn oppositeOriginalColumn = this.colDebit;
                    DevExpress.XtraTreeList.Columns.TreeListColumn updateOriginalColumn = (value > 0) ? this.colCreditForeign : this.colDebitForeign;
                    DevExpress.XtraTreeList.Columns.TreeListColumn updateForeignColumn = (value > 0) ? this.colDebitForeign : this.colCreditForeign;

                    bool isOriginal = true;
                    if (e.Column == this.colDebit)
                    {
                        oppositeOriginalColumn = this.colCredit;
                        updateOriginalColumn = (value > 0) ? this.colDebitForeign : this.colCreditForeign;
                        updateForeignColumn = (value > 0) ? this.colCreditForeign : this.colDebitForeign;
                    }
                    else if (e.Column == this.colDebitForeign)
                    {
                        oppositeOriginalColumn = this.colCreditForeign;
                        updateOriginalColumn = (value > 0) ? this.colDebit : this.colCredit;
                        updateForeignColumn = (value > 0) ? this.colCredit : this.colDebit;
                        isOriginal = false;
                    }
                    else if (e.Column == this.colCreditForeign)
                    {
                        oppositeOriginalColumn = this.colDebitForeign;
                        updateOriginalColumn = (value > 0) ? this.colCredit : this.colDebit;
                        updateForeignColumn = (value > 0) ? this.colDebit : this.colCredit;
                        isOriginal = false;
                    }

                    if (value > 0)
                    {
                        e.Node.SetValue(oppositeOriginalColumn, 0);
                        e.Node.SetValue(updateForeignColumn, 0);
                        e.Node.SetValue(updateOriginalColumn, isOriginal ? value / localRate : value * localRate);
                    }
                    else if (value < 0)
                    {
                        e.Node.SetValue(oppositeOriginalColumn, -value);
                        e.Node.SetValue(e.Column, 0);
                        e.Node.SetValue(updateForeignColumn, 0);
                        e.Node.SetValue(updateOriginalColumn, isOriginal ? -value / localRate : -value * localRate);
                    }
                    else if (value == 0)
                    {
                        e.Node.SetValue(this.colDebit, 0);
                        e.Node.SetValue(this.colDebitForeign, 0);
                        e.Node.SetValue(this.colCredit, 0);
                        e.Node.SetValue(this.colCreditForeign, 0);
                    }
                }
                else if (e.Column == this.colCurrencyRate)
                {
                    decimal newRate = 1, debit = 0, credit = 0;
                    if (e.Value != null)
                        decimal.TryParse(e.Value.ToString(), out newRate);
                    // A zero or unparsable rate is forced to 1 and written back into the cell.
                    if (newRate == 0)
                    {
                        newRate = 1;
                        e.Node.SetValue(e.Column, 1);
                    }
                    decimal.TryParse(e.Node.GetValue(this.colDebitForeign).ToString(), out debit);
                    decimal.TryParse(e.Node.GetValue(this.colCreditForeign).ToString(), out credit);

                    if (debit > 0)
                        e.Node.SetValue(this.colDebit, debit * newRate);
                    else if (credit > 0)
                        e.Node.SetValue(this.colCredit, credit * newRate);
                }
            }
            this.glAccountTreeList1.GLAccounts_tree.CellValueChanged += GLAccounts_tree_CellValueChanged;
        }
        /// <summary>
        /// Pressing Enter in the date editor moves focus to the account tree.
        /// </summary>
        private void opening_de_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.glAccountTreeList1.Focus();
            }
        }

        #endregion
        
        /// <summary>
        /// Prints the account tree the same way as Print().
        /// </summary>
        private void print_btn_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e)
        {
            this.glAccountTreeList1.PrintTreeList();
        }

    }
}
