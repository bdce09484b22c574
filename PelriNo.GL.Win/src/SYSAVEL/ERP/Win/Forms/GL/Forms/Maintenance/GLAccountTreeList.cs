/*
 * A WinForms user control that shows GL accounts as a DevExpress tree built from Id/ParentId rows,
 * with numeric amount columns that callers append at run time. The Load handler sets everything up
 * in order: it registers the special account types that cannot be edited, creates the amount and
 * rate editors, reads the cutoff and fiscal start dates, then wires the tree events and lookups.
 * On parent rows, amount columns show a recursive subtotal of their leaf cells, and the footer
 * adds up the top-level rows. Editing is limited to leaf rows below the root that do not carry a
 * locked special account type. AppendAmountColumn should be called only after Load, because the
 * editors it assigns are created there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelriNo.BO.Maint;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using PelriNo.Sys;
using DevExpress.ExpressApp.Xpo;
using PelriNo.Common;
using SYSAVEL.ERP.Win.UserControls.Editors;
using PelriNo.Helpers;
using System.Collections.Generic;

namespace SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance
{
    public class GLAccountTreeList : UserControl
    {
        #region variable
        /// <summary>
        /// Amount columns are recognised by reference to this editor (ColumnEdit == repoAmount) in
        /// both the draw and display-value handlers, so only they get subtotals and link styling.
        /// </summary>
        RepositoryItemTextEdit repoAmount;
        /// <summary>
        /// Rate columns use this separate editor, which shows 12 decimals; because it is not
        /// repoAmount, rate cells are never subtotalled or styled.
        /// </summary>
        RepositoryItemTextEdit repoRate;
        /// <summary>
        /// Set during Load from the global account date; nothing in this control reads it.
        /// </summary>
        public DateTime CutOffDate;
        public DateTime FirstFinancialPeriodStartDate;
        #endregion

        private TreeListColumn colDescription;
        private TreeListColumn colGLAccountCode;
        private TreeListColumn colSpecialAccount;
        private TreeListColumn colCurrencyId;
        public TreeList GLAccounts_tree;
        private ImageList imageList1;
        private RepositoryItemLookUpEdit repositoryItemLookUpEdit1;
        private System.ComponentModel.IContainer components = null;

        public GLAccountTreeList()
        {
            InitializeComponent();
        }

        #region Register List of special accounts that cannot be edit manually by User
        /// <summary>
        /// Stays null until Load runs; CustomDrawNodeCell and AllowEdit both call Contains on it.
        /// </summary>
        public List<SAType> NotEditableSpecialAccounts { get; private set; }
        #endregion

        /// <summary>
        /// The locked-type list is filled first because drawing and editor checks depend on it. The
        /// lookup editors are replaced only outside design mode, so the designer keeps
        /// repositoryItemLookUpEdit1 on colSpecialAccount.
        /// </summary>
        private void GLAccountTreeList_Load(object sender, EventArgs e)
        {
            //register editable and not editable special accounts
            NotEditableSpecialAccounts = new List<SAType>();
            NotEditableSpecialAccounts.Add(SAType.Profit);//set the profit as non-editable special account
            NotEditableSpecialAccounts.Add(SAType.RealisedGL);//set the RealisedGL as non-editable special account

            InitAmountEditor();
            InitFinancialPeriodDate();
            InitTree();
            InitFindProvider();
            GLAccounts_tree.CompareNodeValues += new CompareNodeValuesEventHandler(GLAccounts_tree_CompareNodeValues);
            if (!this.DesignMode) InitLookUp();
            GLAccounts_tree.ExpandAll();

        }

        /// <summary>
        /// Reads the fiscal start year and month from system data with a default of 0. If either is
        /// missing, the DateTime constructor throws ArgumentOutOfRangeException, since it needs a
        /// year of 1 to 9999 and a month of 1 to 12.
        /// </summary>
        private void InitFinancialPeriodDate()
        {
            using (DevExpress.ExpressApp.IObjectSpace objectSpace = GlobalData.Application.CreateObjectSpace(typeof(SystemData)))
            {
                CutOffDate = GlobalData.Instance.AccountDate.GetCutoffDate();
                DevExpress.Xpo.Session session = ((XPObjectSpace)objectSpace).Session;
                int year = SystemData.GetSystemData<int>(session, "FiscalStartYear", 0);
                int month = SystemData.GetSystemData<int>(session, "FiscalStartMonth", 0);
                FirstFinancialPeriodStartDate = new DateTime(year, month, 1);
            }
        }

        /// <summary>
        /// Sets ParentFieldName to "ParentId", replacing the empty value set in the designer, so
        /// bound rows nest by Id/ParentId.
        /// </summary>
        private void InitTree()
        {
            GLAccounts_tree.OptionsBehavior.ShowEditorOnMouseUp = true;
            GLAccounts_tree.OptionsNavigation.EnterMovesNextColumn = true;
            GLAccounts_tree.OptionsView.ShowSummaryFooter = true;
            GLAccounts_tree.KeyFieldName = "Id";
            GLAccounts_tree.ParentFieldName = "ParentId";
            GLAccounts_tree.ShowingEditor += new System.ComponentModel.CancelEventHandler(GLAccounts_tree_ShowingEditor);
            GLAccounts_tree.GetNodeDisplayValue += new GetNodeDisplayValueEventHandler(GLAccounts_tree_GetNodeDisplayValue);
            GLAccounts_tree.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(GLAccounts_tree_CustomDrawNodeCell);
            GLAccounts_tree.GetCustomSummaryValue += GLAccounts_tree_GetCustomSummaryValue;
            GLAccounts_tree.GetStateImage += new GetStateImageEventHandler(GLAccounts_tree_GetStateImage);
            GLAccounts_tree.TopVisibleNodeIndexChanged += GLAccounts_tree_TopVisibleNodeIndexChanged;
        }

        /// <summary>
        /// Keeps the focused row inside the visible window after a scroll. For example, with top 10
        /// and 20 visible rows the bottom is 29: focus at 5 moves to 10, and focus at 35 moves to
        /// 29. The handler detaches itself while it moves focus so that the change cannot re-enter
        /// it, then reopens the editor.
        /// </summary>
        private void GLAccounts_tree_TopVisibleNodeIndexChanged(object sender, EventArgs e)
        {
            int curIndex = GLAccounts_tree.GetVisibleIndexByNode(GLAccounts_tree.FocusedNode);
            int mainTopIndex = GLAccounts_tree.TopVisibleNodeIndex;
            int mainBottomIndex = GLAccounts_tree.TopVisibleNodeIndex + GLAccounts_tree.ViewInfo.VisibleRowCount - 1;
            GLAccounts_tree.TopVisibleNodeIndexChanged -= GLAccounts_tree_TopVisibleNodeIndexChanged;
            if (curIndex < mainTopIndex) GLAccounts_tree.FocusedNode = GLAccounts_tree.GetNodeByVisibleIndex(mainTopIndex);
            else
                if (curIndex > mainBottomIndex) GLAccounts_tree.FocusedNode = GLAccounts_tree.GetNodeByVisibleIndex(mainBottomIndex);
            GLAccounts_tree.ShowEditor();
            GLAccounts_tree.TopVisibleNodeIndexChanged += GLAccounts_tree_TopVisibleNodeIndexChanged;
        }

        private void InitFindProvider()
        {
            GLAccounts_tree.OptionsBehavior.AllowIncrementalSearch = true;
            GLAccounts_tree.OptionsBehavior.ExpandNodesOnIncrementalSearch = true;
            GLAccounts_tree.OptionsFilter.AllowFilterEditor = true;
            GLAccounts_tree.OptionsFilter.FilterMode = DevExpress.XtraTreeList.FilterMode.ParentBranch;
            GLAccounts_tree.OptionsFind.AlwaysVisible = true;
            GLAccounts_tree.OptionsFind.AllowFindPanel = true;
            GLAccounts_tree.OptionsBehavior.EnableFiltering = true;
        }

        private void InitAmountEditor()
        {
            repoAmount = new RepositoryItemTextEdit();
            repoAmount.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            repoAmount.Appearance.Options.UseFont = true;
            repoAmount.AutoHeight = false;
            repoAmount.Mask.EditMask = "n2";
            repoAmount.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            repoAmount.Mask.UseMaskAsDisplayFormat = true;
            repoAmount.Name = "repoAmount";
            repoAmount.EditValueChanging += new ChangingEventHandler(repoAmount_EditValueChanging);
            repoAmount.CustomDisplayText += new CustomDisplayTextEventHandler(repoAmount_CustomDisplayText);
            repoAmount.Spin += repoAmount_Spin;

            repoRate = new RepositoryItemTextEdit();
            repoRate.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            repoRate.Appearance.Options.UseFont = true;
            repoRate.AutoHeight = false;
            repoRate.Mask.EditMask = "n12";
            repoRate.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            repoRate.Mask.UseMaskAsDisplayFormat = true;
            repoRate.Name = "repoRate";
            repoRate.EditValueChanging += new ChangingEventHandler(repoAmount_EditValueChanging);
            repoRate.CustomDisplayText += new CustomDisplayTextEventHandler(repoAmount_CustomDisplayText);
            repoRate.Spin += repoAmount_Spin;
        }

        /// <summary>
        /// Turns the mouse wheel over an amount or rate editor into a tree scroll instead of a
        /// value change. A value of -1 from Windows means scroll one page, so VisibleRowCount is
        /// used instead; with 3 lines, spinning up moves the top index by -3.
        /// </summary>
        private void repoAmount_Spin(object sender, SpinEventArgs e)
        {
            int mouseWheelScrollLines = SystemInformation.MouseWheelScrollLines;
            if (mouseWheelScrollLines == -1) mouseWheelScrollLines = GLAccounts_tree.ViewInfo.VisibleRowCount;
            GLAccounts_tree.TopVisibleNodeIndex += e.IsSpinUp ? -mouseWheelScrollLines : mouseWheelScrollLines;
            // Marks the spin as handled so the editor's value is not stepped.
            e.Handled = true;
        }

        /// <summary>
        /// Adds up only the top-level nodes. Their display text is already the subtree subtotal, so
        /// the footer is the grand total without counting anything twice; text that fails to parse,
        /// including the blank shown for zero, counts as 0.
        /// </summary>
        private void GLAccounts_tree_GetCustomSummaryValue(object sender, GetCustomSummaryValueEventArgs e)
        {
            if (e.IsSummaryFooter)
            {
                decimal sum = 0;
                foreach (TreeListNode node in GLAccounts_tree.Nodes)
                {
                    decimal v = 0;
                    Decimal.TryParse(node.GetDisplayText(e.Column), out v);
                    sum += v;
                }
                e.CustomValue = sum;
            }
        }

        /// <summary>
        /// Amount cells on rows with children are drawn blue, italic and underlined, and root rows
        /// are also bold.
        /// </summary>
        private void GLAccounts_tree_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (e.Column.ColumnEdit == repoAmount)
            {
                if (e.Node.HasChildren)
                {

                    FontStyle style = FontStyle.Regular;
                    if (e.Node.ParentNode == null) style = FontStyle.Bold;
                    Font customFont = new Font("Tahoma", 8.25f, style | FontStyle.Underline | FontStyle.Italic);

                    e.Appearance.Font = customFont;
                    e.Appearance.ForeColor = Color.Blue;
                }

                // Gray is applied after blue, so a parent row with a locked special account type
                // ends up gray.
                int sa = 0;
                // A null or non-numeric value leaves sa at 0, which means no special account.
                object saObject = e.Node.GetValue(colSpecialAccount);//retrieve the special account id this field could be empty
                if (saObject != null) int.TryParse(saObject.ToString(), out sa);
                //to color the font as gray 
                if (sa > 0 && NotEditableSpecialAccounts.Contains((SAType)sa)) e.Appearance.ForeColor = Color.Gray;
            }
        }

        /// <summary>
        /// Replaces the value shown for a parent's amount cell with its computed subtotal; leaf
        /// rows and rate columns keep their bound value.
        /// </summary>
        private void GLAccounts_tree_GetNodeDisplayValue(object sender, GetNodeDisplayValueEventArgs e)
        {
            if (e.Column.ColumnEdit == repoAmount && e.Node.HasChildren)
            {
                e.Value = GetSubTotal(e.Node, e.Column);
            }
        }

        /// <summary>
        /// Recurses to the leaves and parses each leaf's display text. For example, a parent with
        /// leaves 100 and 250.50 plus a child group holding 50 returns 400.50. Intermediate groups
        /// are summed through their children, never through their own display value.
        /// </summary>
        private decimal GetSubTotal(TreeListNode node, TreeListColumn col)
        {
            decimal sum = 0;
            if (node.HasChildren)
            {
                foreach (TreeListNode chileNode in node.Nodes)
                {
                    sum += GetSubTotal(chileNode, col);
                }
            }
            else
            {
                decimal m = 0;
                decimal.TryParse(node.GetDisplayText(col), out m);
                sum = m;
            }
            return sum;
        }

        private void GLAccounts_tree_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Returning Cancel stops the in-place editor from opening on rows that AllowEdit
            // rejects.
            bool allowEdit = AllowEdit();
            if (!allowEdit)  e.Cancel = true;
        }

        /// <summary>
        /// Check if the current active node is allow to edit or not based on the special account type defined on the node
        /// </summary>
        /// <returns>bool</returns>
        private bool AllowEdit()
        {
            // Roots and any row with children are always read-only, since their amounts are
            // computed subtotals.
            if (GLAccounts_tree.FocusedNode.ParentNode == null || GLAccounts_tree.FocusedNode.HasChildren) return false;
            else
            {
                int sa = 0;
                object saObject = GLAccounts_tree.FocusedNode.GetValue(colSpecialAccount);//retrieve the special account id this field could be empty
                if (saObject != null) int.TryParse(saObject.ToString(), out sa);
                //only return false when record has a non-editable special account defined
                if (sa > 0 && NotEditableSpecialAccounts.Contains((SAType)sa)) return false;
                else return true;
            }
        }

        /// <summary>
        /// Swaps in the special-account and currency lookup editors built from the helper's field
        /// info. Setting NullText to empty makes null IDs show as blank, and hiding the first
        /// button removes the dropdown button.
        /// </summary>
        private void InitLookUp()
        {
            LookUpField specialAccountLookUp = LookUpFieldHelper.GetLookUpFieldInfo(TableType.glspact);
            LookUpField currencyLookUp = LookUpFieldHelper.GetLookUpFieldInfo(TableType.currency);
            RepositoryItemLookUpEdit specialAccountLookUpEdit = SysaVelEditorHelper.GetLookUpRepository(specialAccountLookUp, null);
            RepositoryItemLookUpEdit currencyLookUpEdit = SysaVelEditorHelper.GetLookUpRepository(currencyLookUp, null);
            specialAccountLookUpEdit.NullText = string.Empty;
            currencyLookUpEdit.NullText = string.Empty;
            specialAccountLookUpEdit.Buttons[0].Visible = false;
            currencyLookUpEdit.Buttons[0].Visible = false;
            colSpecialAccount.ColumnEdit = specialAccountLookUpEdit;
            colCurrencyId.ColumnEdit = currencyLookUpEdit;
        }

        private void GLAccounts_tree_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
        {
            // Returning 0 for level-0 nodes keeps roots in their loaded order during a sort.
            if (e.Node1.Level == 0)
                e.Result = 0; //set to ignore sorting for Level 0 records so it would remain during sort event

        }

        /// <summary>
        /// Image 0 ("Books.png") marks roots and groups, and image 1 ("Check Account.png") marks
        /// leaf accounts, in line with the key names set on imageList1.
        /// </summary>
        private void GLAccounts_tree_GetStateImage(object sender, GetStateImageEventArgs e)
        {
           
            if (e.Node.ParentNode == null || e.Node.HasChildren) e.NodeImageIndex = 0; else e.NodeImageIndex = 1;
        }

        private void repoAmount_EditValueChanging(object sender, ChangingEventArgs e)
        {

        }

        /// <summary>
        /// Shared by the amount and rate editors: a zero or null value shows as blank, for example
        /// 0.00 becomes "". Text that fails to parse is also treated as 0 and blanked.
        /// </summary>
        private void repoAmount_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            decimal value = 0;
            if (e.Value != null) decimal.TryParse(e.Value.ToString(), out value);
            if (value == 0) e.DisplayText = string.Empty;
        }

        /// <summary>
        /// Ctrl+Shift+Left collapses the whole tree and Ctrl+Shift+Right expands it.
        /// </summary>
        private void GLAccounts_tree_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Control && e.Shift) {


                switch (e.KeyCode) {
                    case Keys.Left:
                        GLAccounts_tree.CollapseAll();
                        break;
                    case Keys.Right:
                        GLAccounts_tree.ExpandAll();
                        break;

                }
            }
        }

        /// <summary>
        /// Places the column after the currently visible columns. Field names containing
        /// "CurrencyRate" get the 12-decimal rate editor and therefore no subtotals; every other
        /// field gets repoAmount. The custom footer value comes from GetCustomSummaryValue and is
        /// formatted to 2 decimals.
        /// </summary>
        public TreeListColumn AppendAmountColumn(string fieldName, string caption = null,  bool showSumFooter = true)
        {
            TreeListColumn col = GLAccounts_tree.Columns.AddField(fieldName);
            col.OptionsColumn.AllowSort = false;
            col.VisibleIndex = GLAccounts_tree.VisibleColumns.Count;
            if (!string.IsNullOrEmpty(caption)) col.Caption = caption;
            if (showSumFooter)
            {
                col.SummaryFooter = DevExpress.XtraTreeList.SummaryItemType.Custom;
                col.SummaryFooterStrFormat = "{0:n2}";
            }
            if (fieldName.Contains("CurrencyRate"))
                col.ColumnEdit = repoRate;
            else
                col.ColumnEdit = repoAmount;
            return col;
        }

        /// <summary>
        /// Adds a read-only column. Its VisibleIndex is based on the total column count, hidden
        /// colSpecialAccount included, unlike AppendAmountColumn, which counts only visible
        /// columns.
        /// </summary>
        public TreeListColumn AppendColumn(string fieldName, string caption = null)
        {
            TreeListColumn col = GLAccounts_tree.Columns.AddField(fieldName);
            col.OptionsColumn.AllowSort = false;
            col.OptionsColumn.AllowEdit = false;
            col.VisibleIndex = GLAccounts_tree.Columns.Count -1;
            if (!string.IsNullOrEmpty(caption)) col.Caption = caption;          
            return col;
        }

        /// <summary>
        /// Opens the DevExpress print preview of the tree as it is currently shown.
        /// </summary>
        public void PrintTreeList()
        {
            GLAccounts_tree.ShowPrintPreview();
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns imageList1, so disposing the container releases it as
            // well.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// colSpecialAccount is added without being made visible, but AllowEdit and
        /// CustomDrawNodeCell still read its value through GetValue. The empty ParentFieldName set
        /// here is replaced with "ParentId" during Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraTreeList.StyleFormatConditions.StyleFormatCondition styleFormatCondition1 = new DevExpress.XtraTreeList.StyleFormatConditions.StyleFormatCondition();
            DevExpress.XtraTreeList.StyleFormatConditions.StyleFormatCondition styleFormatCondition2 = new DevExpress.XtraTreeList.StyleFormatConditions.StyleFormatCondition();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GLAccountTreeList));
            this.colSpecialAccount = new TreeListColumn();
            this.repositoryItemLookUpEdit1 = new RepositoryItemLookUpEdit();
            this.colGLAccountCode = new TreeListColumn();
            this.GLAccounts_tree = new TreeList();
            this.colDescription = new TreeListColumn();
            this.colCurrencyId = new TreeListColumn();
            this.imageList1 = new ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GLAccounts_tree)).BeginInit();
            this.SuspendLayout();
            // 
            // colSpecialAccount
            // 
            this.colSpecialAccount.Caption = "SA";
            this.colSpecialAccount.ColumnEdit = this.repositoryItemLookUpEdit1;
            this.colSpecialAccount.FieldName = "SpecialAccountId";
            this.colSpecialAccount.Name = "colSpecialAccount";
            this.colSpecialAccount.OptionsColumn.AllowEdit = false;
            this.colSpecialAccount.OptionsColumn.AllowSort = false;
            this.colSpecialAccount.OptionsColumn.ReadOnly = true;
            this.colSpecialAccount.Width = 96;
            // 
            // repositoryItemLookUpEdit1
            // 
            this.repositoryItemLookUpEdit1.AutoHeight = false;
            this.repositoryItemLookUpEdit1.Name = "repositoryItemLookUpEdit1";
            // 
            // colGLAccountCode
            // 
            this.colGLAccountCode.Caption = "Account Code";
            this.colGLAccountCode.FieldName = "AccountCode";
            this.colGLAccountCode.Name = "colGLAccountCode";
            this.colGLAccountCode.OptionsColumn.AllowEdit = false;
            this.colGLAccountCode.OptionsColumn.AllowSort = false;
            this.colGLAccountCode.OptionsColumn.ReadOnly = true;
            this.colGLAccountCode.Visible = true;
            this.colGLAccountCode.VisibleIndex = 1;
            this.colGLAccountCode.Width = 96;
            // 
            // GLAccounts_tree
            // 
            this.GLAccounts_tree.Columns.AddRange(new TreeListColumn[] {
            this.colDescription,
            this.colGLAccountCode,
            this.colCurrencyId,
            this.colSpecialAccount});
            this.GLAccounts_tree.CustomizationFormBounds = new Rectangle(486, 345, 216, 183);
            this.GLAccounts_tree.Dock = DockStyle.Fill;
            styleFormatCondition1.Appearance.ForeColor = Color.Blue;
            styleFormatCondition1.Appearance.Options.UseForeColor = true;
            styleFormatCondition1.ApplyToRow = true;
            styleFormatCondition1.Column = this.colSpecialAccount;
            styleFormatCondition1.Condition = DevExpress.XtraGrid.FormatConditionEnum.NotEqual;
            styleFormatCondition1.Expression = "IsNull([Special Account])";
            styleFormatCondition2.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);
            styleFormatCondition2.Appearance.Options.UseFont = true;
            styleFormatCondition2.ApplyToRow = true;
            styleFormatCondition2.Column = this.colGLAccountCode;
            styleFormatCondition2.Condition = DevExpress.XtraGrid.FormatConditionEnum.Equal;
            styleFormatCondition2.Expression = "IsNullOrEmpty([GLAccountCode])";
            this.GLAccounts_tree.FormatConditions.AddRange(new DevExpress.XtraTreeList.StyleFormatConditions.StyleFormatCondition[] {
            styleFormatCondition1,
            styleFormatCondition2});
            this.GLAccounts_tree.KeyFieldName = "Id";
            this.GLAccounts_tree.Location = new Point(0, 0);
            this.GLAccounts_tree.Name = "GLAccounts_tree";
            this.GLAccounts_tree.OptionsBehavior.AllowIncrementalSearch = true;
            this.GLAccounts_tree.OptionsBehavior.EnableFiltering = true;
            this.GLAccounts_tree.OptionsBehavior.ExpandNodesOnIncrementalSearch = true;
            this.GLAccounts_tree.OptionsBehavior.PopulateServiceColumns = true;
            this.GLAccounts_tree.OptionsBehavior.ShowEditorOnMouseUp = true;
            this.GLAccounts_tree.OptionsMenu.EnableFooterMenu = false;
            this.GLAccounts_tree.OptionsNavigation.AutoMoveRowFocus = true;
            this.GLAccounts_tree.OptionsNavigation.EnterMovesNextColumn = true;
            this.GLAccounts_tree.OptionsSelection.UseIndicatorForSelection = true;
            this.GLAccounts_tree.OptionsView.ShowPreview = true;
            this.GLAccounts_tree.OptionsView.ShowSummaryFooter = true;
            this.GLAccounts_tree.ParentFieldName = "";
            this.GLAccounts_tree.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
            this.GLAccounts_tree.Size = new Size(656, 380);
            this.GLAccounts_tree.StateImageList = this.imageList1;
            this.GLAccounts_tree.TabIndex = 22;
            this.GLAccounts_tree.KeyDown += new KeyEventHandler(this.GLAccounts_tree_KeyDown);
            // 
            // colDescription
            // 
            this.colDescription.Caption = "Description";
            this.colDescription.FieldName = "Description";
            this.colDescription.MinWidth = 33;
            this.colDescription.Name = "colDescription";
            this.colDescription.OptionsColumn.AllowEdit = false;
            this.colDescription.OptionsColumn.AllowSort = false;
            this.colDescription.OptionsColumn.ReadOnly = true;
            this.colDescription.Visible = true;
            this.colDescription.VisibleIndex = 0;
            this.colDescription.Width = 97;
            // 
            // colCurrencyId
            // 
            this.colCurrencyId.Caption = "Currency";
            this.colCurrencyId.FieldName = "CurrencyId";
            this.colCurrencyId.Name = "colCurrencyId";
            this.colCurrencyId.OptionsColumn.AllowEdit = false;
            this.colCurrencyId.OptionsColumn.AllowSort = false;
            this.colCurrencyId.OptionsColumn.ReadOnly = true;
            this.colCurrencyId.Visible = true;
            this.colCurrencyId.VisibleIndex = 2;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Books.png");
            this.imageList1.Images.SetKeyName(1, "Check Account.png");
            // 
            // GLAccountTreeList
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.GLAccounts_tree);
            this.Name = "GLAccountTreeList";
            this.Size = new Size(656, 380);
            this.Load += new EventHandler(this.GLAccountTreeList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GLAccounts_tree)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
