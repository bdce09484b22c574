/*
 * Maintains a monthly budget for every GL account in a tree grid for one chosen year, with save,
 * print, and XML or Excel import and export. The constructor wires the context menu, navigation
 * actions and data source. OnLoad empties the feature group and dispatches binding events around
 * InitControls, and OnShown runs the first inquiry. RefreshData reloads the source for the
 * spin-edit year, rebinds the tree, restores focus, resolves the project and cost-centre codes
 * from the source's filters into two fields, and may disable saving. The import and export
 * routines read those two fields and the save button's enabled state, so they depend on a refresh
 * having run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BS.IO.Helpers;
using DevExpress.ExpressApp.Utils;
using DevExpress.Spreadsheet;
using DevExpress.Xpo;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using PelriNo.Sys;
using SYSAVEL.ERP.BusinessObjects.GL;
using SYSAVEL.ERP.Sys.Plugin.Events;
using SYSAVEL.ERP.Win.UserControls;
using PelriNo.Sys.Security;
using PelriNo.BO.GL;
using PelriNo.Base;
using System.Xml.Serialization;

namespace SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance
{
    [SecurityType(typeof(MonthlyBudget))]
    public partial class BudgetForm : GLBaseForm
    {
        /// <summary>
        /// Holds the budget rows (Source, read as DataRowView items), the BudgetYear and the
        /// feature filters. After each refresh it is the tree's data source, and Save persists it.
        /// </summary>
        private MonthlyBudgetObjects _dataSource;
        /// <summary>
        /// Project code resolved in RefreshData from a "projectid" filter. It is set to empty when
        /// that filter has no "=", and stays null until a refresh meets the key. Exports write it
        /// to each account row, and imports match file rows against it.
        /// </summary>
        private string ProjectFilter;
        /// <summary>
        /// Cost-centre code resolved the same way from a "costcentreid" filter. It is written to
        /// exported account rows and used to match imported rows.
        /// </summary>
        private string CostCentreFilter;

        /// <summary>
        /// InitializeComponent must run first so the controls exist. InitActions sets
        /// GenericNavBar, which the IO handlers built in InitEvents read only when clicked, so
        /// those two calls can run in this order.
        /// </summary>
        public BudgetForm()
        {
            InitializeComponent();
            // Attaching the popup to the inner tree makes a right-click there open popupMenu1. Its
            // BeforePopup handler then decides which node items appear.
            barManager1.SetPopupContextMenu(glAccountTreeList1.GLAccounts_tree, popupMenu1);
            InitEvents();
            InitActions();
            _dataSource = new MonthlyBudgetObjects();
            // Any year change reloads the data, including the programmatic ones. InitControls sets
            // the value when it differs from the designer's 2000. LocateTo sets it and then calls
            // RefreshData again itself.
            year_se.EditValueChanged += (o, e) =>
            {
                RefreshData();
            };
            FeatureGroup = features_lcg;
            DataControl = glAccountTreeList1.GLAccounts_tree;
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Every designer item is cleared before the binding events, including the designer's
            // empty space item. Removing from the end keeps the remaining indexes valid. EnableSave
            // later scans whatever this group holds.
            for (int i = features_lcg.Items.Count - 1; i >= 0; i--)
                features_lcg.Items.RemoveAt(i);
            // The before and after events bracket the banner setup, Owner and InitControls.
            // Handlers therefore see the emptied group and the data source first, and then the
            // state after the year and columns are set.
            DispatchFormObjectEvent(FormEventType.BeforeDataBinding, features_lcg, _dataSource);
            formBanner1.BannerPanel.Appearance.BackColor2 = this.BackColor;
            formBanner1.BannerPanel.ContentImage = null;
            formBanner1.Title.Text = this.Text;
            formBanner1.LinkInfo.Visible = false;
            // Owner is set here and again on each RefreshData, so the source has an owner before
            // any reload runs.
            _dataSource.Owner = this;
            // Setting the year inside InitControls can run RefreshData through the
            // EditValueChanged handler before AfterDataBinding is dispatched.
            InitControls();
            DispatchFormObjectEvent(FormEventType.AfterDataBinding, features_lcg, _dataSource);
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The first full inquiry waits until the form is visible. It reloads the data for the
            // current year and best-fits the columns, and only then does the tree receive focus.
            DoInquiry();
            glAccountTreeList1.Focus();
        }
        /// <summary>
        /// Gives each navigation item a BaseAction with a right name ("Print", "Write", "Read" or
        /// null) plus the module and form names, and hooks Execute to the matching method.
        /// GenericNavBar set here is how EnableSave and the IO handlers reach the "save_btn" entry.
        /// </summary>
        private void InitActions()
        {
            GenericNavBar = navBar;

            navBar.NavItemClose.Action = new BaseAction(null, ModuleName, FormName, null);
            navBar.NavItemClose.Action.Execute += (o, e) => CloseWindow();

            navBar.NavItemPrint.Action = new BaseAction("Print", ModuleName, FormName, null);
            navBar.NavItemPrint.Action.Execute += (o, e) => Print();

            navBar.NavItemSave.Action = new BaseAction("Write", ModuleName, FormName, null);
            navBar.NavItemSave.Action.Execute += (o, e) => Save();

            navBar.NavItemInquiry.Action = new BaseAction("Read", ModuleName, FormName, null);
            navBar.NavItemInquiry.Action.Execute += (o, e) => DoInquiry();

            // The help link is wrapped in a nav-bar item and added to NavButtons so that the loop
            // below also gives its action the persistent type.
            var nvitem = navBar.AddLinkButton("Online Help", ImageLoader.Instance.GetImageInfo("Video").Image);
            var video = new SYSAVEL.ERP.Sys.Utils.AccessRight.SysavelNavBarItem(nvitem.Item, null);
            video.Action = new BaseAction(null, ModuleName, FormName, null);
            video.Action.Execute += (o, e) => { OpenVideo(); };
            navBar.NavButtons.Add(video);

            // Runs after every button, the help one included, has been added. Each button that has
            // an action gets MonthlyBudget as its persistent type, and buttons with no action are
            // skipped.
            foreach(var n in navBar.NavButtons)
            {
                if (n.Action != null)
                    n.Action.PersistentType = typeof(MonthlyBudget);
            }

        }
        private void InitEvents()
        {
            // Hit-tests the tree at the current mouse position. Clicking empty space cancels the
            // menu. Otherwise the clicked node gains focus, so the node items act on the row under
            // the cursor.
            popupMenu1.BeforePopup += (sender, e) =>
            {
                TreeListHitInfo info = glAccountTreeList1.GLAccounts_tree.CalcHitInfo(glAccountTreeList1.GLAccounts_tree.PointToClient(MousePosition));
                if (info.HitInfoType == HitInfoType.Empty)
                    e.Cancel = true;
                else
                {
                    if (info.Node != null)
                        glAccountTreeList1.GLAccounts_tree.FocusedNode = info.Node;

                    // Both node items are hidden first, and at most one of them is shown again.
                    // With no focused node, only IO and the tree-wide items remain. An expanded
                    // node offers collapse, and a collapsed node offers expand.
                    collapseNode_bbi.Visibility = BarItemVisibility.Never;
                    expandNode_bbi.Visibility = BarItemVisibility.Never;
                    if (glAccountTreeList1.GLAccounts_tree.FocusedNode != null)
                    {
                        if (glAccountTreeList1.GLAccounts_tree.FocusedNode.Expanded)
                            collapseNode_bbi.Visibility = BarItemVisibility.Always;
                        else
                            expandNode_bbi.Visibility = BarItemVisibility.Always;
                    }

                }
            };

            // Every IO action is gated on the save button's enabled state, which EnableSave turns
            // off when a filter editor holds 0. When it is off, the action only shows a message.
            exportXml_bbi.ItemClick += (sender, e) =>
            {
                if (GenericNavBar.NavButtons["save_btn"].BarItem.Enabled)
                {
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "XML Documents|*.xml";
                    using (dlg)
                    {
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                            ExportXml(dlg.FileName);
                    }
                }
                else
                    SysaVelMessageBox.Show("Exporting Data is not allowed with All Project Filter.");
            };
            importXml_bbi.ItemClick += (sender, e) => {
                if (GenericNavBar.NavButtons["save_btn"].BarItem.Enabled)
                {
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Filter = "XML Documents|*.xml";
                    using (dlg)
                    {
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            // Yes passes overwrite = true, so every non-empty month in the file
                            // replaces the grid value. No passes false, so only grid months that
                            // are currently empty are filled.
                            if (SysaVelMessageBox.Show("Do you wish to overwrite existing data?", "Import XML", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                ImportXml(dlg.FileName, true);
                            else
                                ImportXml(dlg.FileName, false);
                        }
                    }
                }
                else
                    SysaVelMessageBox.Show("Importing Data is not allowed with All Project Filter.");
            };
            exportExcel_bbi.ItemClick += (sender, e) =>
            {
                if (GenericNavBar.NavButtons["save_btn"].BarItem.Enabled)
                {
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "MS Excel | *.XLS | MS Excel 2007 | *.XLSX";
                    using (dlg)
                    {
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                            ExportExcel(dlg.FileName);
                    }
                }
                else
                    SysaVelMessageBox.Show("Exporting Data is not allowed with All Project Filter.");

            };
            importExcel_bbi.ItemClick += (sender, e) =>
            {
                if (GenericNavBar.NavButtons["save_btn"].BarItem.Enabled)
                {
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Filter = "MS Excel|*.XLS|MS Excel 2007|*.XLSX";
                    using (dlg)
                    {
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            // The same Yes/No choice as the XML import selects overwrite or
                            // fill-empty-only for the Excel rows.
                            if (SysaVelMessageBox.Show("Do you wish to overwrite existing data?", "Import Excel", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                ImportExcel(dlg.FileName, true);
                            else
                                ImportExcel(dlg.FileName, false);
                        }
                    }
                }
                else
                    SysaVelMessageBox.Show("Importing Data is not allowed with All Project Filter.");
            };

            // Collapse Node closes only the focused node, and Expand Node opens it with all its
            // descendants. Both act on the node that BeforePopup focused.
            collapseNode_bbi.ItemClick += (sender, e) => glAccountTreeList1.GLAccounts_tree.FocusedNode.Expanded = false;
            collapseTree_bbi.ItemClick += (sender, e) => glAccountTreeList1.GLAccounts_tree.CollapseAll();
            expandNode_bbi.ItemClick += (sender, e) => glAccountTreeList1.GLAccounts_tree.FocusedNode.ExpandAll();
            expandTree_bbi.ItemClick += (sender, e) => glAccountTreeList1.GLAccounts_tree.ExpandAll();
        }

        /// <summary>
        /// Opens one of two online help links through the shell. The link is chosen by comparing
        /// GlobalData.CountryCode with a single code.
        /// </summary>
        private void OpenVideo()
        {
            if (GlobalData.CountryCode == "MM")
                System.Diagnostics.Process.Start("https://youtu.be/CZ7qxcs7_yA");
            else
                System.Diagnostics.Process.Start("https://youtu.be/yg1O5PvvdSQ");
        }

        /// <summary>
        /// The working year is set before InitTreeList. A year change can therefore run RefreshData
        /// before the month columns are appended. DoInquiry in OnShown reloads the data after they
        /// exist.
        /// </summary>
        private void InitControls()
        {
            year_se.Value = GlobalData.AccountDate.CurrentWorkingYear;
            InitTreeList();
        }
        private void DoInquiry()
        {
            // AutoWidth is turned off before BestFitColumns so each column keeps its content
            // width, instead of all of them being squeezed to the tree's width.
            RefreshData();

            glAccountTreeList1.GLAccounts_tree.OptionsView.AutoWidth = false;
            glAccountTreeList1.GLAccounts_tree.BestFitColumns(false);
        }

        /// <summary>
        /// Sets keyboard navigation for data entry, so Enter and Tab step across columns and focus
        /// moves on while editing. It puts Description before AccountCode, appends one amount
        /// column per Month enum name in declaration order, and hides CurrencyId with VisibleIndex
        /// -1.
        /// </summary>
        private void InitTreeList()
        {
            glAccountTreeList1.GLAccounts_tree.OptionsNavigation.AutoMoveRowFocus = true;
            glAccountTreeList1.GLAccounts_tree.OptionsNavigation.MoveOnEdit = true;
            glAccountTreeList1.GLAccounts_tree.OptionsNavigation.UseTabKey = true;
            glAccountTreeList1.GLAccounts_tree.OptionsNavigation.EnterMovesNextColumn = true;
            glAccountTreeList1.GLAccounts_tree.Columns["Description"].VisibleIndex = 0;
            glAccountTreeList1.GLAccounts_tree.Columns["AccountCode"].VisibleIndex = 1;

            // The enum names double as column names, and they match the row fields Jan through
            // Dec, spelled "Sept", that the import and export code reads and writes.
            var months = Enum.GetNames(typeof(MonthlyBudgetObjects.Month));
            foreach (var m in months)
                glAccountTreeList1.AppendAmountColumn(m);
            glAccountTreeList1.GLAccounts_tree.Columns["CurrencyId"].VisibleIndex = -1;
        }
        public override void Print()
        {
            glAccountTreeList1.PrintTreeList();
        }
        /// <summary>
        /// PostEditor commits a cell still being edited, so the value last typed reaches the data
        /// source before SaveRecord. Any exception is shown in a message and not rethrown.
        /// </summary>
        public override void Save()
        {
            glAccountTreeList1.GLAccounts_tree.PostEditor();
            try
            {
                _dataSource.SaveRecord();
                SysaVelMessageBox.Show("Budget has been updated successfully.", MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                SysaVelMessageBox.Show("Failed to save budget!\r\nError Info: " + ex.Message, this.Text);
            }
        }
        public override void RefreshData()
        {
            // The focused node is captured before rebinding, because the reload replaces the
            // nodes. It is matched again afterwards by account code.
            TreeListNode focusedNode = glAccountTreeList1.GLAccounts_tree.FocusedNode;
            // If the text does not parse, year is left at 0 and becomes the BudgetYear.
            Int32.TryParse(year_se.Text, out var year);
            if (_dataSource == null)
                _dataSource = new MonthlyBudgetObjects();
            _dataSource.Owner = this;
            _dataSource.BudgetYear = year;

            // The sort and node-reload locks bracket the data reload and rebinding, so the tree
            // does not rebuild or re-sort for each change. They are released in reverse order.
            glAccountTreeList1.GLAccounts_tree.BeginSort();
            glAccountTreeList1.GLAccounts_tree.LockReloadNodes();
            _dataSource.RefreshData();
            glAccountTreeList1.GLAccounts_tree.BeginUpdate();
            glAccountTreeList1.GLAccounts_tree.DataSource = _dataSource.Source;
            glAccountTreeList1.GLAccounts_tree.RefreshDataSource();
            glAccountTreeList1.GLAccounts_tree.EndUpdate();

            glAccountTreeList1.GLAccounts_tree.UnlockReloadNodes();
            glAccountTreeList1.GLAccounts_tree.EndSort();

            glAccountTreeList1.GLAccounts_tree.ExpandAll();

            if (focusedNode != null)
            {
                // Looks up the new node whose AccountCode equals the old node's value at column
                // index 1. FindNodeByFieldValue gives null when no node matches.
                focusedNode = glAccountTreeList1.GLAccounts_tree.FindNodeByFieldValue("AccountCode", focusedNode.GetValue(1));
                glAccountTreeList1.GLAccounts_tree.SetFocusedNode(focusedNode);
            }

            // A filter value containing "=" is resolved to a code: spaces are removed, the text
            // after "=" is taken, and single quotes are trimmed. For example, "ProjectId = '12'"
            // becomes "ProjectId='12'", then "'12'", then the id "12". Keys are compared in lower
            // case, and any other key is ignored.
            foreach (var filter in _dataSource.FeaturesFilter.Filters)
            {
                if (filter.Value.Contains("="))
                {
                    string id = filter.Value.Replace(" ", string.Empty).Split('=')[1];

                    if (filter.Key.ToLower() == "projectid")
                    {
                        string query = "SELECT ProjectCode FROM Projects WHERE Id = @id";
                        using (var session = new Session())
                        {
                            // Each lookup opens its own Session and runs a parameterised scalar
                            // query by Id, storing the returned code as text.
                            ProjectFilter = session.ExecuteScalar(query, new string[] { "@id" }, new object[] { id.Trim('\'') }).ToString();
                        }
                    }
                    else if (filter.Key.ToLower() == "costcentreid")
                    {
                        string query = "SELECT CostCentreCode FROM CostCentre WHERE Id = @id";
                        using (var session = new Session())
                        {
                            CostCentreFilter = session.ExecuteScalar(query, new string[] { "@id" }, new object[] { id.Trim('\'') }).ToString();
                        }
                    }
                }
                else
                {
                    // A filter without "=" clears the matching code to empty. Exports then write
                    // an empty project or cost centre, and imports accept only file rows whose
                    // project or cost centre is empty.
                    if (filter.Key.ToLower() == "projectid")
                        ProjectFilter = string.Empty;
                    else if (filter.Key.ToLower() == "costcentreid")
                        CostCentreFilter = string.Empty;
                }


            }


            // EnableSave runs after every refresh, once the filters are known, and can only turn
            // saving off.
            EnableSave();
        }

        /// <summary>
        /// Scans the feature group's layout items. The first BaseEdit whose value is neither null
        /// nor DBNull and converts to 0 disables "save_btn", and the scan stops. Nothing in this
        /// method sets Enabled back to true.
        /// </summary>
        private void EnableSave()
        {
            foreach (BaseLayoutItem item in features_lcg.Items)
            {
                LayoutControlItem layout = item as LayoutControlItem;
                if (layout != null)
                {
                    BaseEdit editor = layout.Control as BaseEdit;
                    // The null and DBNull checks come before Convert.ToInt32, so editors with no
                    // value never reach the conversion.
                    if (editor != null && editor.EditValue != null && editor.EditValue != DBNull.Value && Convert.ToInt32(editor.EditValue) == 0)
                    {
                        GenericNavBar.NavButtons["save_btn"].BarItem.Enabled = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Treats the id as a year. A value of 1 or less, including the 0 that a failed parse
        /// leaves, is ignored. Otherwise the spin edit is set and the data reloaded.
        /// </summary>
        public override void LocateTo(object id)
        {
            if (id != null)
            {
                int year;
                Int32.TryParse(id.ToString(), out year);

                if (year > 1)
                {
                    year_se.Value = year;
                    RefreshData();
                }
            }

        }

        /// <summary>
        /// Builds a DataTable with one column per MonthlyBudgetMapping property, typed by the
        /// property. Three display names are relabelled as account, project and cost-centre code
        /// headings. The table is written to the first worksheet of a new workbook and saved to the
        /// chosen path. Errors are shown in a message box.
        /// </summary>
        private void ExportExcel(string targetFile)
        {

            try
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(MonthlyBudgetMapping));
                DataTable dataTable = new DataTable();
                foreach (PropertyDescriptor prop in props)
                {
                    string dataColName = prop.DisplayName;
                    if (dataColName == "GLAccount")
                        dataColName = "Account No.";
                    if (dataColName == "Project")
                        dataColName = "Project Code";
                    if (dataColName == "CostCentre")
                        dataColName = "CostCentre Code";

                    dataTable.Columns.Add(dataColName, prop.PropertyType);
                }

                Workbook wb = new Workbook();
                Worksheet ws = wb.Worksheets[0];

                for (int i = 0; i < _dataSource.Source.Count; i++)
                {
                    DataRow row = (_dataSource.Source[i] as DataRowView).Row;
                    // Values are added by position, so their order must match the mapping's
                    // property order: description, account, year, project, cost centre, then Jan
                    // through Dec. Rows without an account code get empty year, project and cost
                    // centre.
                    dataTable.Rows.Add(new object[] { row["Description"].ToString(), row["GLAccountCode"].ToString(),
                    !string.IsNullOrEmpty(row["GLAccountCode"].ToString()) ? _dataSource.BudgetYear.ToString() : "" ,
                    !string.IsNullOrEmpty(row["GLAccountCode"].ToString()) ? ProjectFilter : "",
                    !string.IsNullOrEmpty(row["GLAccountCode"].ToString()) ? CostCentreFilter : "",
                    row["Jan"].ToString(), row["Feb"].ToString(), row["Mar"].ToString(), row["Apr"].ToString(),
                    row["May"].ToString(), row["Jun"].ToString(), row["Jul"].ToString(), row["Aug"].ToString(),
                    row["Sept"].ToString(), row["Oct"].ToString(), row["Nov"].ToString(), row["Dec"].ToString()});

                }
                // Passing true writes the column names as a header row, placed at the sheet's
                // first cell (row 0, column 0).
                ws.Import(dataTable, true, 0, 0);
                wb.SaveDocument(targetFile);

            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ex.Message, this.Text);
            }
        }

        /// <summary>
        /// Reads the first worksheet into MonthlyBudgetMapping objects and updates only the
        /// in-memory rows. Nothing is persisted until Save. For example, with overwrite false, a
        /// grid row with Jan empty and Feb "500", and a file row with Jan "100" and Feb "700", Jan
        /// becomes "100" and Feb stays "500".
        /// </summary>
        private void ImportExcel(string targetFile, bool isOverwrite)
        {
            Workbook wb = new Workbook();
            wb.LoadDocument(targetFile);

            Worksheet sheet = wb.Worksheets[0];

            var monthlyBudgets = SpreadsheetHelper.ExcelDataToObjectList<MonthlyBudgetMapping>(sheet);
            // Sheet rows with an empty Year or GLAccount are dropped. This removes heading rows
            // that were exported without an account code.
            var filteredData = monthlyBudgets.Where(a => !string.IsNullOrEmpty(a.Year) && !string.IsNullOrEmpty(a.GLAccount));
            for (int i = 0; i < _dataSource.Source.Count; i++)
            {
                DataRow row = (_dataSource.Source[i] as DataRowView).Row;

                if (!string.IsNullOrEmpty(row["GLAccountCode"].ToString()))
                {
                    // The year is matched as text against BudgetYear.ToString(), so only file rows
                    // for the year on screen apply.
                    var updateData = filteredData.Where(a => a.GLAccount == row["GLAccountCode"].ToString() && a.Year == _dataSource.BudgetYear.ToString());

                    // An empty project filter matches only file rows with no project. A set filter
                    // requires an exact code match, and the cost centre is handled the same way
                    // below.
                    if (!string.IsNullOrEmpty(ProjectFilter))
                        updateData = updateData.Where(a => a.Project == ProjectFilter);
                    else
                        updateData = updateData.Where(a => string.IsNullOrEmpty(a.Project));

                    if (!string.IsNullOrEmpty(CostCentreFilter))
                        updateData = updateData.Where(a => a.CostCentre == CostCentreFilter);
                    else
                        updateData = updateData.Where(a => string.IsNullOrEmpty(a.CostCentre));

                    // When several file rows match, only the first is used.
                    var dataExist = updateData.FirstOrDefault();
                    if (dataExist != null)
                    {
                        // Each month is copied only when the file value is non-empty, and then
                        // only if overwrite is on or the grid cell is empty. Column names come
                        // from the Month enum's names.
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Jan.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Jan))
                            row[MonthlyBudgetObjects.Month.Jan.ToString()] = dataExist.Jan;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Feb.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Feb))
                            row[MonthlyBudgetObjects.Month.Feb.ToString()] = dataExist.Feb;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Mar.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Mar))
                            row[MonthlyBudgetObjects.Month.Mar.ToString()] = dataExist.Mar;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Apr.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Apr))
                            row[MonthlyBudgetObjects.Month.Apr.ToString()] = dataExist.Apr;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.May.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.May))
                            row[MonthlyBudgetObjects.Month.May.ToString()] = dataExist.May;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Jun.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Jun))
                            row[MonthlyBudgetObjects.Month.Jun.ToString()] = dataExist.Jun;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Jul.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Jul))
                            row[MonthlyBudgetObjects.Month.Jul.ToString()] = dataExist.Jul;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Aug.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Aug))
                            row[MonthlyBudgetObjects.Month.Aug.ToString()] = dataExist.Aug;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Sept.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Sept))
                            row[MonthlyBudgetObjects.Month.Sept.ToString()] = dataExist.Sept;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Oct.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Oct))
                            row[MonthlyBudgetObjects.Month.Oct.ToString()] = dataExist.Oct;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Nov.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Nov))
                            row[MonthlyBudgetObjects.Month.Nov.ToString()] = dataExist.Nov;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Dec.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Dec))
                            row[MonthlyBudgetObjects.Month.Dec.ToString()] = dataExist.Dec;
                    }
                }

            }
        }

        /// <summary>
        /// Serialises one MonthlyBudgetMapping per source row into an XML list. Rows without an
        /// account code get a single space for year, project and cost centre, where the Excel
        /// export writes an empty string.
        /// </summary>
        private void ExportXml(string targetFile)
        {

            try
            {
                List<MonthlyBudgetMapping> budgetList = new List<MonthlyBudgetMapping>();

                for (int i = 0; i < _dataSource.Source.Count; i++)
                {
                    DataRow dRow = (_dataSource.Source[i] as DataRowView).Row;
                    var mapping = new MonthlyBudgetMapping();
                    mapping.Description = dRow["Description"].ToString();
                    mapping.GLAccount = dRow["GLAccountCode"].ToString();
                    mapping.Year = !string.IsNullOrEmpty(dRow["GLAccountCode"].ToString()) ? _dataSource.BudgetYear.ToString() : " ";
                    mapping.Project = !string.IsNullOrEmpty(dRow["GLAccountCode"].ToString()) ? ProjectFilter : " ";
                    mapping.CostCentre = !string.IsNullOrEmpty(dRow["GLAccountCode"].ToString()) ? CostCentreFilter : " ";
                    mapping.Jan = dRow["Jan"].ToString();
                    mapping.Feb = dRow["Feb"].ToString();
                    mapping.Mar = dRow["Mar"].ToString();
                    mapping.Apr = dRow["Apr"].ToString();
                    mapping.May = dRow["May"].ToString();
                    mapping.Jun = dRow["Jun"].ToString();
                    mapping.Jul = dRow["Jul"].ToString();
                    mapping.Aug = dRow["Aug"].ToString();
                    mapping.Sept = dRow["Sept"].ToString();
                    mapping.Oct = dRow["Oct"].ToString();
                    mapping.Nov = dRow["Nov"].ToString();
                    mapping.Dec = dRow["Dec"].ToString();
                    budgetList.Add(mapping);
                }

                XmlSerializer ser = new XmlSerializer(typeof(List<MonthlyBudgetMapping>));
                // FileMode.Create replaces any existing file at the path.
                using (System.IO.FileStream stream = new System.IO.FileStream(targetFile, FileMode.Create))
                {
                    ser.Serialize(stream, budgetList);
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ex.Message, this.Text);
            }
        }

        /// <summary>
        /// Deserialises the XML list and applies the same matching and per-month copy rules as
        /// ImportExcel, changing only the in-memory rows. FileShare.ReadWrite lets the file be read
        /// while another process has it open.
        /// </summary>
        private void ImportXml(string targetFile, bool isOverwrite)
        {
            List<MonthlyBudgetMapping> monthlyBudgets;
            XmlSerializer ser = new XmlSerializer(typeof(List<MonthlyBudgetMapping>));
            using (FileStream stream = new FileStream(targetFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                monthlyBudgets = ser.Deserialize(stream) as List<MonthlyBudgetMapping>;
            }
            // Heading rows exported with a space as their year still have an empty GLAccount, so
            // this filter drops them.
            var filteredData = monthlyBudgets.Where(a => !string.IsNullOrEmpty(a.Year) && !string.IsNullOrEmpty(a.GLAccount));
            for (int i = 0; i < _dataSource.Source.Count; i++)
            {
                DataRow row = (_dataSource.Source[i] as DataRowView).Row;
                if (!string.IsNullOrEmpty(row["GLAccountCode"].ToString()))
                {
                    var updateData = filteredData.Where(a => a.GLAccount == row["GLAccountCode"].ToString() && a.Year == _dataSource.BudgetYear.ToString());

                    // As in ImportExcel, an empty project or cost-centre filter matches only file
                    // rows with an empty project or cost centre.
                    if (!string.IsNullOrEmpty(ProjectFilter))
                        updateData = updateData.Where(a => a.Project == ProjectFilter);
                    else
                        updateData = updateData.Where(a => string.IsNullOrEmpty(a.Project));
                    if (!string.IsNullOrEmpty(CostCentreFilter))
                        updateData = updateData.Where(a => a.CostCentre == CostCentreFilter);
                    else
                        updateData = updateData.Where(a => string.IsNullOrEmpty(a.CostCentre));

                    // Only the first file row that matches is applied to the grid row.
                    var dataExist = updateData.FirstOrDefault();
                    if (dataExist != null)
                    {
                        // Copies each month unless its file value is empty, and only when
                        // overwriting or when the grid cell is empty.
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Jan.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Jan))
                            row[MonthlyBudgetObjects.Month.Jan.ToString()] = dataExist.Jan;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Feb.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Feb))
                            row[MonthlyBudgetObjects.Month.Feb.ToString()] = dataExist.Feb;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Mar.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Mar))
                            row[MonthlyBudgetObjects.Month.Mar.ToString()] = dataExist.Mar;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Apr.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Apr))
                            row[MonthlyBudgetObjects.Month.Apr.ToString()] = dataExist.Apr;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.May.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.May))
                            row[MonthlyBudgetObjects.Month.May.ToString()] = dataExist.May;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Jun.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Jun))
                            row[MonthlyBudgetObjects.Month.Jun.ToString()] = dataExist.Jun;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Jul.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Jul))
                            row[MonthlyBudgetObjects.Month.Jul.ToString()] = dataExist.Jul;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Aug.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Aug))
                            row[MonthlyBudgetObjects.Month.Aug.ToString()] = dataExist.Aug;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Sept.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Sept))
                            row[MonthlyBudgetObjects.Month.Sept.ToString()] = dataExist.Sept;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Oct.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Oct))
                            row[MonthlyBudgetObjects.Month.Oct.ToString()] = dataExist.Oct;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Nov.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Nov))
                            row[MonthlyBudgetObjects.Month.Nov.ToString()] = dataExist.Nov;
                        if ((isOverwrite || string.IsNullOrEmpty(row[MonthlyBudgetObjects.Month.Dec.ToString()].ToString())) && !string.IsNullOrEmpty(dataExist.Dec))
                            row[MonthlyBudgetObjects.Month.Dec.ToString()] = dataExist.Dec;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the path the user picks, or null if the dialog is cancelled. CheckFileExists is
        /// false so a new file name is accepted, and AddExtension appends the filter's extension
        /// when none is typed.
        /// </summary>
        private string GetFilePath(string fileFilter)
        {
            SaveFileDialog sfd = new SaveFileDialog
            {
                CheckFileExists = false,
                AddExtension = true,
                Filter = fileFilter
            };
            DialogResult result = sfd.ShowDialog();
            return result == DialogResult.OK ? sfd.FileName : null;
        }
        /// <summary>
        /// Rewinds the source stream before copying, so content written earlier, which leaves the
        /// position at the end, is copied in full. File.Create overwrites the target. The stream
        /// must be seekable, and the caller keeps ownership of it.
        /// </summary>
        private void SaveToFile(Stream stream, string fileName)
        {
            using (FileStream outStream = File.Create(fileName))
            {
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(outStream);
            }
        }
    }

}
