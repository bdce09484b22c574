namespace PelriNo.GST.Win
{
    partial class GAFForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject5 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject6 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject7 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject8 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject9 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject10 = new DevExpress.Utils.SerializableAppearanceObject();
            this.layoutControl1 = new DevExpress.XtraDataLayout.DataLayoutControl();
            this.chkGenerareOne = new DevExpress.XtraEditors.CheckEdit();
            this.rdgMonths = new DevExpress.XtraEditors.RadioGroup();
            this.MonthsSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.DateFromDateEdit = new DevExpress.XtraEditors.DateEdit();
            this.gldata_gc = new PelriNo.Base.Win.Controls.SysaVelGridControl();
            this.generalLedgerLedgerEntryBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gldata_gv = new PelriNo.Base.Win.Controls.SysaVelGridView();
            this.colTransactionDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAccountID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAccountName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTransactionDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTransactionID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSourceDocumentID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSourceType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDebit = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCredit = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colBalance = new DevExpress.XtraGrid.Columns.GridColumn();
            this.supply_gc = new PelriNo.Base.Win.Controls.SysaVelGridControl();
            this.supplyListingSupplyBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.supply_gv = new PelriNo.Base.Win.Controls.SysaVelGridView();
            this.colCustomerName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerBRN = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colInvoiceDate1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colInvoiceNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLineNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colProductDescription1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSupplyValueMYR = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGSTValueMYR1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTaxCode1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCountry = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFCYCode1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSupplyFCY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGSTFCY1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDocCode1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.purchase_gc = new PelriNo.Base.Win.Controls.SysaVelGridControl();
            this.purchaseListingPurchaseBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.purchase_gv = new PelriNo.Base.Win.Controls.SysaVelGridView();
            this.colSupplierName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSupplierBRN = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colInvoiceDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colInvoiceNumber1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colImportDeclarationNo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLineNumber1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colProductDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPurchaseValueMYR = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGSTValueMYR = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTaxCode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFCYCode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPurchaseFCY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGSTFCY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDocCode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.CompanyNameTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.CompanyRNTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.GSTNoTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.PeriodStartDateEdit = new DevExpress.XtraEditors.DateEdit();
            this.PeriodEndDateEdit = new DevExpress.XtraEditors.DateEdit();
            this.GAFCreationDateDateEdit = new DevExpress.XtraEditors.DateEdit();
            this.ProductVersionTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.GAFVersionTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.SupplyTotalMYRSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.SupplyGSTTotalMYRSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.SupplyTransactionCountTotalSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.PurchaseTotalMYRSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.PurchaseGSTTotalMYRSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.PurchaseTransactionCountTotalSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.TotalDebitSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.TotalCreditSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.GLTransactionCountTotalSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.GLTCurrencySpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.tabbedControlGroup1 = new DevExpress.XtraLayout.TabbedControlGroup();
            this.layoutControlGroup4 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForSupplyTotalMYR = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForSupplyGSTTotalMYR = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForSupplyTransactionCountTotal = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForPurchaseTotalMYR = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForPurchaseGSTTotalMYR = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForPruchaseTransactionCountTotal = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroup5 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForTotalDebit = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForTotalCredit = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForGLTCurrency = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForGLTransactionCountTotal = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.ItemForCompanyName = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForGAFCreationDate = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForCompanyRN = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForProductVersion = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForGAFVersion = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForGSTNo = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForPeriodStart = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForPeriodEnd = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroup6 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.simpleSeparator1 = new DevExpress.XtraLayout.SimpleSeparator();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.navBar = new SYSAVEL.ERP.Win.UserControls.GenericNavBar();
            this.colCustomerGST = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSupplierGST = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkGenerareOne.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdgMonths.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MonthsSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DateFromDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DateFromDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gldata_gc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.generalLedgerLedgerEntryBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gldata_gv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.supply_gc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.supplyListingSupplyBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.supply_gv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.purchase_gc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.purchaseListingPurchaseBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.purchase_gv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CompanyNameTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CompanyRNTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GSTNoTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodStartDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodStartDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodEndDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodEndDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GAFCreationDateDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GAFCreationDateDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ProductVersionTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GAFVersionTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SupplyTotalMYRSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SupplyGSTTotalMYRSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SupplyTransactionCountTotalSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PurchaseTotalMYRSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PurchaseGSTTotalMYRSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PurchaseTransactionCountTotalSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TotalDebitSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TotalCreditSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GLTransactionCountTotalSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GLTCurrencySpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForSupplyTotalMYR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForSupplyGSTTotalMYR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForSupplyTransactionCountTotal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForPurchaseTotalMYR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForPurchaseGSTTotalMYR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForPruchaseTransactionCountTotal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForTotalDebit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForTotalCredit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForGLTCurrency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForGLTransactionCountTotal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForCompanyName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForGAFCreationDate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForCompanyRN)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForProductVersion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForGAFVersion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForGSTNo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForPeriodStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForPeriodEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleSeparator1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.chkGenerareOne);
            this.layoutControl1.Controls.Add(this.rdgMonths);
            this.layoutControl1.Controls.Add(this.MonthsSpinEdit);
            this.layoutControl1.Controls.Add(this.DateFromDateEdit);
            this.layoutControl1.Controls.Add(this.gldata_gc);
            this.layoutControl1.Controls.Add(this.supply_gc);
            this.layoutControl1.Controls.Add(this.purchase_gc);
            this.layoutControl1.Controls.Add(this.CompanyNameTextEdit);
            this.layoutControl1.Controls.Add(this.CompanyRNTextEdit);
            this.layoutControl1.Controls.Add(this.GSTNoTextEdit);
            this.layoutControl1.Controls.Add(this.PeriodStartDateEdit);
            this.layoutControl1.Controls.Add(this.PeriodEndDateEdit);
            this.layoutControl1.Controls.Add(this.GAFCreationDateDateEdit);
            this.layoutControl1.Controls.Add(this.ProductVersionTextEdit);
            this.layoutControl1.Controls.Add(this.GAFVersionTextEdit);
            this.layoutControl1.Controls.Add(this.SupplyTotalMYRSpinEdit);
            this.layoutControl1.Controls.Add(this.SupplyGSTTotalMYRSpinEdit);
            this.layoutControl1.Controls.Add(this.SupplyTransactionCountTotalSpinEdit);
            this.layoutControl1.Controls.Add(this.PurchaseTotalMYRSpinEdit);
            this.layoutControl1.Controls.Add(this.PurchaseGSTTotalMYRSpinEdit);
            this.layoutControl1.Controls.Add(this.PurchaseTransactionCountTotalSpinEdit);
            this.layoutControl1.Controls.Add(this.TotalDebitSpinEdit);
            this.layoutControl1.Controls.Add(this.TotalCreditSpinEdit);
            this.layoutControl1.Controls.Add(this.GLTransactionCountTotalSpinEdit);
            this.layoutControl1.Controls.Add(this.GLTCurrencySpinEdit);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(-8, -8, 1452, 912);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(835, 524);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // chkGenerareOne
            // 
            this.chkGenerareOne.Location = new System.Drawing.Point(312, 42);
            this.chkGenerareOne.Name = "chkGenerareOne";
            this.chkGenerareOne.Properties.Caption = "Print in one file";
            this.chkGenerareOne.Size = new System.Drawing.Size(93, 19);
            this.chkGenerareOne.StyleController = this.layoutControl1;
            this.chkGenerareOne.TabIndex = 36;
            // 
            // rdgMonths
            // 
            this.rdgMonths.Location = new System.Drawing.Point(433, 12);
            this.rdgMonths.Name = "rdgMonths";
            this.rdgMonths.Properties.Columns = 6;
            this.rdgMonths.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "JAN, 2013"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "FEB, 2013"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "MAR, 2013"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "APR, 2013")});
            this.rdgMonths.Size = new System.Drawing.Size(390, 62);
            this.rdgMonths.StyleController = this.layoutControl1;
            this.rdgMonths.TabIndex = 34;
            // 
            // MonthsSpinEdit
            // 
            this.MonthsSpinEdit.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.MonthsSpinEdit.Location = new System.Drawing.Point(229, 42);
            this.MonthsSpinEdit.Name = "MonthsSpinEdit";
            this.MonthsSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.MonthsSpinEdit.Properties.Mask.EditMask = "n0";
            this.MonthsSpinEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.MonthsSpinEdit.Properties.MaxValue = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.MonthsSpinEdit.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.MonthsSpinEdit.Size = new System.Drawing.Size(52, 20);
            this.MonthsSpinEdit.StyleController = this.layoutControl1;
            this.MonthsSpinEdit.TabIndex = 33;
            // 
            // DateFromDateEdit
            // 
            this.DateFromDateEdit.EditValue = null;
            this.DateFromDateEdit.Location = new System.Drawing.Point(53, 42);
            this.DateFromDateEdit.Name = "DateFromDateEdit";
            this.DateFromDateEdit.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.DateFromDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.DateFromDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.DateFromDateEdit.Properties.DisplayFormat.FormatString = "dd MMM, yyyy";
            this.DateFromDateEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.DateFromDateEdit.Properties.Mask.EditMask = "MMM, yyyy";
            this.DateFromDateEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTimeAdvancingCaret;
            this.DateFromDateEdit.Properties.VistaCalendarViewStyle = DevExpress.XtraEditors.VistaCalendarViewStyle.YearView;
            this.DateFromDateEdit.Size = new System.Drawing.Size(132, 20);
            this.DateFromDateEdit.StyleController = this.layoutControl1;
            this.DateFromDateEdit.TabIndex = 31;
            this.DateFromDateEdit.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.DateFromDateEdit_EditValueChanging);
            // 
            // gldata_gc
            // 
            this.gldata_gc.DataSource = this.generalLedgerLedgerEntryBindingSource;
            this.gldata_gc.Location = new System.Drawing.Point(24, 274);
            this.gldata_gc.MainView = this.gldata_gv;
            this.gldata_gc.Name = "gldata_gc";
            this.gldata_gc.Size = new System.Drawing.Size(787, 226);
            this.gldata_gc.TabIndex = 8;
            this.gldata_gc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gldata_gv});
            // 
            // generalLedgerLedgerEntryBindingSource
            // 
            this.generalLedgerLedgerEntryBindingSource.DataSource = typeof(GeneralLedgerLedgerEntry);
            // 
            // gldata_gv
            // 
            this.gldata_gv.AllowEditColumnCaption = true;
            this.gldata_gv.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colTransactionDate,
            this.colAccountID,
            this.colAccountName,
            this.colTransactionDescription,
            this.colName,
            this.colTransactionID,
            this.colSourceDocumentID,
            this.colSourceType,
            this.colDebit,
            this.colCredit,
            this.colBalance});
            this.gldata_gv.GridControl = this.gldata_gc;
            this.gldata_gv.GroupCount = 1;
            this.gldata_gv.GroupFormat = "[#image]{1} {2}";
            this.gldata_gv.LayoutName = "SysaVelBaseForm.GL_gc.gridView3";
            this.gldata_gv.Name = "gldata_gv";
            this.gldata_gv.OptionsBehavior.Editable = false;
            this.gldata_gv.OptionsBehavior.ReadOnly = true;
            this.gldata_gv.OptionsLayout.Columns.StoreAllOptions = true;
            this.gldata_gv.OptionsView.ColumnAutoWidth = false;
            this.gldata_gv.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colAccountName, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colTransactionDate, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // colTransactionDate
            // 
            this.colTransactionDate.FieldName = "TransactionDate";
            this.colTransactionDate.Name = "colTransactionDate";
            this.colTransactionDate.ToolTip = "TransactionDate";
            this.colTransactionDate.Visible = true;
            this.colTransactionDate.VisibleIndex = 0;
            // 
            // colAccountID
            // 
            this.colAccountID.FieldName = "AccountID";
            this.colAccountID.Name = "colAccountID";
            this.colAccountID.ToolTip = "AccountID";
            this.colAccountID.Visible = true;
            this.colAccountID.VisibleIndex = 1;
            // 
            // colAccountName
            // 
            this.colAccountName.FieldName = "AccountName";
            this.colAccountName.Name = "colAccountName";
            this.colAccountName.ToolTip = "AccountName";
            this.colAccountName.Visible = true;
            this.colAccountName.VisibleIndex = 2;
            // 
            // colTransactionDescription
            // 
            this.colTransactionDescription.FieldName = "TransactionDescription";
            this.colTransactionDescription.Name = "colTransactionDescription";
            this.colTransactionDescription.ToolTip = "TransactionDescription";
            this.colTransactionDescription.Visible = true;
            this.colTransactionDescription.VisibleIndex = 2;
            // 
            // colName
            // 
            this.colName.FieldName = "EntityName";
            this.colName.Name = "colName";
            this.colName.ToolTip = "EntityName";
            this.colName.Visible = true;
            this.colName.VisibleIndex = 3;
            // 
            // colTransactionID
            // 
            this.colTransactionID.FieldName = "TransactionID";
            this.colTransactionID.Name = "colTransactionID";
            this.colTransactionID.ToolTip = "TransactionID";
            this.colTransactionID.Visible = true;
            this.colTransactionID.VisibleIndex = 4;
            // 
            // colSourceDocumentID
            // 
            this.colSourceDocumentID.FieldName = "SourceDocumentID";
            this.colSourceDocumentID.Name = "colSourceDocumentID";
            this.colSourceDocumentID.ToolTip = "SourceDocumentID";
            this.colSourceDocumentID.Visible = true;
            this.colSourceDocumentID.VisibleIndex = 5;
            // 
            // colSourceType
            // 
            this.colSourceType.FieldName = "SourceType";
            this.colSourceType.Name = "colSourceType";
            this.colSourceType.ToolTip = "SourceType";
            this.colSourceType.Visible = true;
            this.colSourceType.VisibleIndex = 6;
            // 
            // colDebit
            // 
            this.colDebit.FieldName = "Debit";
            this.colDebit.Name = "colDebit";
            this.colDebit.ToolTip = "Debit";
            this.colDebit.Visible = true;
            this.colDebit.VisibleIndex = 7;
            // 
            // colCredit
            // 
            this.colCredit.FieldName = "Credit";
            this.colCredit.Name = "colCredit";
            this.colCredit.ToolTip = "Credit";
            this.colCredit.Visible = true;
            this.colCredit.VisibleIndex = 8;
            // 
            // colBalance
            // 
            this.colBalance.FieldName = "RunningBalance";
            this.colBalance.Name = "colBalance";
            this.colBalance.ToolTip = "RunningBalance";
            this.colBalance.Visible = true;
            this.colBalance.VisibleIndex = 9;
            // 
            // supply_gc
            // 
            this.supply_gc.DataSource = this.supplyListingSupplyBindingSource;
            this.supply_gc.Location = new System.Drawing.Point(24, 274);
            this.supply_gc.MainView = this.supply_gv;
            this.supply_gc.Name = "supply_gc";
            this.supply_gc.Size = new System.Drawing.Size(787, 226);
            this.supply_gc.TabIndex = 7;
            this.supply_gc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.supply_gv});
            // 
            // supplyListingSupplyBindingSource
            // 
            this.supplyListingSupplyBindingSource.DataSource = typeof(SupplyListingSupply);
            // 
            // supply_gv
            // 
            this.supply_gv.AllowEditColumnCaption = true;
            this.supply_gv.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colCustomerName,
            this.colCustomerBRN,
            this.colCustomerGST,
            this.colInvoiceDate1,
            this.colInvoiceNumber,
            this.colLineNumber,
            this.colProductDescription1,
            this.colSupplyValueMYR,
            this.colGSTValueMYR1,
            this.colTaxCode1,
            this.colCountry,
            this.colFCYCode1,
            this.colSupplyFCY,
            this.colGSTFCY1,
            this.colDocCode1});
            this.supply_gv.GridControl = this.supply_gc;
            this.supply_gv.LayoutName = "SysaVelBaseForm.supply_gc.gridView2";
            this.supply_gv.Name = "supply_gv";
            this.supply_gv.OptionsBehavior.Editable = false;
            this.supply_gv.OptionsView.ColumnAutoWidth = false;
            this.supply_gv.OptionsView.ShowGroupPanel = false;
            // 
            // colCustomerName
            // 
            this.colCustomerName.FieldName = "CustomerName";
            this.colCustomerName.Name = "colCustomerName";
            this.colCustomerName.ToolTip = "CustomerName";
            this.colCustomerName.Visible = true;
            this.colCustomerName.VisibleIndex = 0;
            // 
            // colCustomerBRN
            // 
            this.colCustomerBRN.FieldName = "CustomerBRN";
            this.colCustomerBRN.Name = "colCustomerBRN";
            this.colCustomerBRN.ToolTip = "CustomerBRN";
            this.colCustomerBRN.Visible = true;
            this.colCustomerBRN.VisibleIndex = 1;
            // 
            // colInvoiceDate1
            // 
            this.colInvoiceDate1.FieldName = "InvoiceDate";
            this.colInvoiceDate1.Name = "colInvoiceDate1";
            this.colInvoiceDate1.ToolTip = "InvoiceDate";
            this.colInvoiceDate1.Visible = true;
            this.colInvoiceDate1.VisibleIndex = 3;
            // 
            // colInvoiceNumber
            // 
            this.colInvoiceNumber.FieldName = "InvoiceNo";
            this.colInvoiceNumber.Name = "colInvoiceNumber";
            this.colInvoiceNumber.ToolTip = "InvoiceNo";
            this.colInvoiceNumber.Visible = true;
            this.colInvoiceNumber.VisibleIndex = 4;
            // 
            // colLineNumber
            // 
            this.colLineNumber.FieldName = "LineNo";
            this.colLineNumber.Name = "colLineNumber";
            this.colLineNumber.ToolTip = "LineNo";
            this.colLineNumber.Visible = true;
            this.colLineNumber.VisibleIndex = 5;
            // 
            // colProductDescription1
            // 
            this.colProductDescription1.FieldName = "ProductDescription";
            this.colProductDescription1.Name = "colProductDescription1";
            this.colProductDescription1.ToolTip = "ProductDescription";
            this.colProductDescription1.Visible = true;
            this.colProductDescription1.VisibleIndex = 6;
            // 
            // colSupplyValueMYR
            // 
            this.colSupplyValueMYR.FieldName = "SupplyValueMYR";
            this.colSupplyValueMYR.Name = "colSupplyValueMYR";
            this.colSupplyValueMYR.ToolTip = "SupplyValueMYR";
            this.colSupplyValueMYR.Visible = true;
            this.colSupplyValueMYR.VisibleIndex = 7;
            // 
            // colGSTValueMYR1
            // 
            this.colGSTValueMYR1.FieldName = "SupplyGSTValueMYR";
            this.colGSTValueMYR1.Name = "colGSTValueMYR1";
            this.colGSTValueMYR1.ToolTip = "SupplyGSTValueMYR";
            this.colGSTValueMYR1.Visible = true;
            this.colGSTValueMYR1.VisibleIndex = 8;
            // 
            // colTaxCode1
            // 
            this.colTaxCode1.FieldName = "TaxCode";
            this.colTaxCode1.Name = "colTaxCode1";
            this.colTaxCode1.ToolTip = "TaxCode";
            this.colTaxCode1.Visible = true;
            this.colTaxCode1.VisibleIndex = 9;
            // 
            // colCountry
            // 
            this.colCountry.FieldName = "Country";
            this.colCountry.Name = "colCountry";
            this.colCountry.ToolTip = "Country";
            this.colCountry.Visible = true;
            this.colCountry.VisibleIndex = 10;
            // 
            // colFCYCode1
            // 
            this.colFCYCode1.FieldName = "FCYCode";
            this.colFCYCode1.Name = "colFCYCode1";
            this.colFCYCode1.ToolTip = "FCYCode";
            this.colFCYCode1.Visible = true;
            this.colFCYCode1.VisibleIndex = 11;
            // 
            // colSupplyFCY
            // 
            this.colSupplyFCY.FieldName = "SupplyValueFCY";
            this.colSupplyFCY.Name = "colSupplyFCY";
            this.colSupplyFCY.ToolTip = "SupplyValueFCY";
            this.colSupplyFCY.Visible = true;
            this.colSupplyFCY.VisibleIndex = 12;
            // 
            // colGSTFCY1
            // 
            this.colGSTFCY1.FieldName = "SupplyGSTValueFCY";
            this.colGSTFCY1.Name = "colGSTFCY1";
            this.colGSTFCY1.ToolTip = "SupplyGSTValueFCY";
            this.colGSTFCY1.Visible = true;
            this.colGSTFCY1.VisibleIndex = 13;
            // 
            // colDocCode1
            // 
            this.colDocCode1.Caption = "Doc Code";
            this.colDocCode1.FieldName = "DocCode";
            this.colDocCode1.Name = "colDocCode1";
            this.colDocCode1.ToolTip = "DocCode";
            // 
            // purchase_gc
            // 
            this.purchase_gc.DataSource = this.purchaseListingPurchaseBindingSource;
            this.purchase_gc.Location = new System.Drawing.Point(24, 274);
            this.purchase_gc.MainView = this.purchase_gv;
            this.purchase_gc.Name = "purchase_gc";
            this.purchase_gc.Size = new System.Drawing.Size(787, 226);
            this.purchase_gc.TabIndex = 6;
            this.purchase_gc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.purchase_gv});
            // 
            // purchaseListingPurchaseBindingSource
            // 
            this.purchaseListingPurchaseBindingSource.DataSource = typeof(PurchaseListingPurchase);
            // 
            // purchase_gv
            // 
            this.purchase_gv.AllowEditColumnCaption = true;
            this.purchase_gv.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colSupplierName,
            this.colSupplierBRN,
            this.colSupplierGST,
            this.colInvoiceDate,
            this.colInvoiceNumber1,
            this.colImportDeclarationNo,
            this.colLineNumber1,
            this.colProductDescription,
            this.colPurchaseValueMYR,
            this.colGSTValueMYR,
            this.colTaxCode,
            this.colFCYCode,
            this.colPurchaseFCY,
            this.colGSTFCY,
            this.colDocCode});
            this.purchase_gv.GridControl = this.purchase_gc;
            this.purchase_gv.LayoutName = "SysaVelBaseForm.purchase_gc.gridView1";
            this.purchase_gv.Name = "purchase_gv";
            this.purchase_gv.OptionsBehavior.Editable = false;
            this.purchase_gv.OptionsView.ColumnAutoWidth = false;
            this.purchase_gv.OptionsView.ShowGroupPanel = false;
            // 
            // colSupplierName
            // 
            this.colSupplierName.FieldName = "SupplierName";
            this.colSupplierName.Name = "colSupplierName";
            this.colSupplierName.ToolTip = "SupplierName";
            this.colSupplierName.Visible = true;
            this.colSupplierName.VisibleIndex = 0;
            // 
            // colSupplierBRN
            // 
            this.colSupplierBRN.FieldName = "SupplierBRN";
            this.colSupplierBRN.Name = "colSupplierBRN";
            this.colSupplierBRN.ToolTip = "SupplierBRN";
            this.colSupplierBRN.Visible = true;
            this.colSupplierBRN.VisibleIndex = 1;
            // 
            // colInvoiceDate
            // 
            this.colInvoiceDate.FieldName = "InvoiceDate";
            this.colInvoiceDate.Name = "colInvoiceDate";
            this.colInvoiceDate.ToolTip = "InvoiceDate";
            this.colInvoiceDate.Visible = true;
            this.colInvoiceDate.VisibleIndex = 3;
            // 
            // colInvoiceNumber1
            // 
            this.colInvoiceNumber1.FieldName = "InvoiceNo";
            this.colInvoiceNumber1.Name = "colInvoiceNumber1";
            this.colInvoiceNumber1.ToolTip = "InvoiceNo";
            this.colInvoiceNumber1.Visible = true;
            this.colInvoiceNumber1.VisibleIndex = 4;
            // 
            // colImportDeclarationNo
            // 
            this.colImportDeclarationNo.FieldName = "ImportK1Number";
            this.colImportDeclarationNo.Name = "colImportDeclarationNo";
            this.colImportDeclarationNo.ToolTip = "ImportK1Number";
            this.colImportDeclarationNo.Visible = true;
            this.colImportDeclarationNo.VisibleIndex = 5;
            // 
            // colLineNumber1
            // 
            this.colLineNumber1.FieldName = "LineNo";
            this.colLineNumber1.Name = "colLineNumber1";
            this.colLineNumber1.ToolTip = "LineNo";
            this.colLineNumber1.Visible = true;
            this.colLineNumber1.VisibleIndex = 6;
            // 
            // colProductDescription
            // 
            this.colProductDescription.FieldName = "ProductDescription";
            this.colProductDescription.Name = "colProductDescription";
            this.colProductDescription.ToolTip = "ProductDescription";
            this.colProductDescription.Visible = true;
            this.colProductDescription.VisibleIndex = 7;
            // 
            // colPurchaseValueMYR
            // 
            this.colPurchaseValueMYR.FieldName = "PurchaseValueMYR";
            this.colPurchaseValueMYR.Name = "colPurchaseValueMYR";
            this.colPurchaseValueMYR.ToolTip = "PurchaseValueMYR";
            this.colPurchaseValueMYR.Visible = true;
            this.colPurchaseValueMYR.VisibleIndex = 8;
            // 
            // colGSTValueMYR
            // 
            this.colGSTValueMYR.FieldName = "PurchaseGSTValueMYR";
            this.colGSTValueMYR.Name = "colGSTValueMYR";
            this.colGSTValueMYR.ToolTip = "PurchaseGSTValueMYR";
            this.colGSTValueMYR.Visible = true;
            this.colGSTValueMYR.VisibleIndex = 9;
            // 
            // colTaxCode
            // 
            this.colTaxCode.FieldName = "TaxCode";
            this.colTaxCode.Name = "colTaxCode";
            this.colTaxCode.ToolTip = "TaxCode";
            this.colTaxCode.Visible = true;
            this.colTaxCode.VisibleIndex = 10;
            // 
            // colFCYCode
            // 
            this.colFCYCode.FieldName = "FCYCode";
            this.colFCYCode.Name = "colFCYCode";
            this.colFCYCode.ToolTip = "FCYCode";
            this.colFCYCode.Visible = true;
            this.colFCYCode.VisibleIndex = 11;
            // 
            // colPurchaseFCY
            // 
            this.colPurchaseFCY.FieldName = "PurchaseValueFCY";
            this.colPurchaseFCY.Name = "colPurchaseFCY";
            this.colPurchaseFCY.ToolTip = "PurchaseValueFCY";
            this.colPurchaseFCY.Visible = true;
            this.colPurchaseFCY.VisibleIndex = 12;
            // 
            // colGSTFCY
            // 
            this.colGSTFCY.FieldName = "PurchaseGSTValueFCY";
            this.colGSTFCY.Name = "colGSTFCY";
            this.colGSTFCY.ToolTip = "PurchaseGSTValueFCY";
            this.colGSTFCY.Visible = true;
            this.colGSTFCY.VisibleIndex = 13;
            // 
            // colDocCode
            // 
            this.colDocCode.Caption = "Doc Code";
            this.colDocCode.FieldName = "DocCode";
            this.colDocCode.Name = "colDocCode";
            this.colDocCode.ToolTip = "DocCode";
            // 
            // CompanyNameTextEdit
            // 
            this.CompanyNameTextEdit.Location = new System.Drawing.Point(142, 108);
            this.CompanyNameTextEdit.Name = "CompanyNameTextEdit";
            this.CompanyNameTextEdit.Size = new System.Drawing.Size(669, 20);
            this.CompanyNameTextEdit.StyleController = this.layoutControl1;
            this.CompanyNameTextEdit.TabIndex = 13;
            // 
            // CompanyRNTextEdit
            // 
            this.CompanyRNTextEdit.Location = new System.Drawing.Point(142, 132);
            this.CompanyRNTextEdit.Name = "CompanyRNTextEdit";
            this.CompanyRNTextEdit.Size = new System.Drawing.Size(259, 20);
            this.CompanyRNTextEdit.StyleController = this.layoutControl1;
            this.CompanyRNTextEdit.TabIndex = 14;
            // 
            // GSTNoTextEdit
            // 
            this.GSTNoTextEdit.Location = new System.Drawing.Point(523, 132);
            this.GSTNoTextEdit.Name = "GSTNoTextEdit";
            this.GSTNoTextEdit.Size = new System.Drawing.Size(288, 20);
            this.GSTNoTextEdit.StyleController = this.layoutControl1;
            this.GSTNoTextEdit.TabIndex = 15;
            // 
            // PeriodStartDateEdit
            // 
            this.PeriodStartDateEdit.EditValue = null;
            this.PeriodStartDateEdit.Location = new System.Drawing.Point(142, 156);
            this.PeriodStartDateEdit.Name = "PeriodStartDateEdit";
            this.PeriodStartDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PeriodStartDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PeriodStartDateEdit.Size = new System.Drawing.Size(259, 20);
            this.PeriodStartDateEdit.StyleController = this.layoutControl1;
            this.PeriodStartDateEdit.TabIndex = 16;
            // 
            // PeriodEndDateEdit
            // 
            this.PeriodEndDateEdit.EditValue = null;
            this.PeriodEndDateEdit.Location = new System.Drawing.Point(523, 156);
            this.PeriodEndDateEdit.Name = "PeriodEndDateEdit";
            this.PeriodEndDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PeriodEndDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PeriodEndDateEdit.Size = new System.Drawing.Size(288, 20);
            this.PeriodEndDateEdit.StyleController = this.layoutControl1;
            this.PeriodEndDateEdit.TabIndex = 17;
            // 
            // GAFCreationDateDateEdit
            // 
            this.GAFCreationDateDateEdit.EditValue = null;
            this.GAFCreationDateDateEdit.Location = new System.Drawing.Point(142, 180);
            this.GAFCreationDateDateEdit.Name = "GAFCreationDateDateEdit";
            this.GAFCreationDateDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.GAFCreationDateDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.GAFCreationDateDateEdit.Size = new System.Drawing.Size(126, 20);
            this.GAFCreationDateDateEdit.StyleController = this.layoutControl1;
            this.GAFCreationDateDateEdit.TabIndex = 18;
            // 
            // ProductVersionTextEdit
            // 
            this.ProductVersionTextEdit.Location = new System.Drawing.Point(390, 180);
            this.ProductVersionTextEdit.Name = "ProductVersionTextEdit";
            this.ProductVersionTextEdit.Size = new System.Drawing.Size(136, 20);
            this.ProductVersionTextEdit.StyleController = this.layoutControl1;
            this.ProductVersionTextEdit.TabIndex = 19;
            // 
            // GAFVersionTextEdit
            // 
            this.GAFVersionTextEdit.Location = new System.Drawing.Point(648, 180);
            this.GAFVersionTextEdit.Name = "GAFVersionTextEdit";
            this.GAFVersionTextEdit.Size = new System.Drawing.Size(163, 20);
            this.GAFVersionTextEdit.StyleController = this.layoutControl1;
            this.GAFVersionTextEdit.TabIndex = 20;
            // 
            // SupplyTotalMYRSpinEdit
            // 
            this.SupplyTotalMYRSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.SupplyTotalMYRSpinEdit.Location = new System.Drawing.Point(142, 250);
            this.SupplyTotalMYRSpinEdit.Name = "SupplyTotalMYRSpinEdit";
            this.SupplyTotalMYRSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, true)});
            this.SupplyTotalMYRSpinEdit.Properties.Mask.EditMask = "n2";
            this.SupplyTotalMYRSpinEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.SupplyTotalMYRSpinEdit.Size = new System.Drawing.Size(123, 20);
            this.SupplyTotalMYRSpinEdit.StyleController = this.layoutControl1;
            this.SupplyTotalMYRSpinEdit.TabIndex = 21;
            // 
            // SupplyGSTTotalMYRSpinEdit
            // 
            this.SupplyGSTTotalMYRSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.SupplyGSTTotalMYRSpinEdit.Location = new System.Drawing.Point(387, 250);
            this.SupplyGSTTotalMYRSpinEdit.Name = "SupplyGSTTotalMYRSpinEdit";
            this.SupplyGSTTotalMYRSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "", null, null, true)});
            this.SupplyGSTTotalMYRSpinEdit.Properties.Mask.EditMask = "n2";
            this.SupplyGSTTotalMYRSpinEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.SupplyGSTTotalMYRSpinEdit.Size = new System.Drawing.Size(123, 20);
            this.SupplyGSTTotalMYRSpinEdit.StyleController = this.layoutControl1;
            this.SupplyGSTTotalMYRSpinEdit.TabIndex = 22;
            // 
            // SupplyTransactionCountTotalSpinEdit
            // 
            this.SupplyTransactionCountTotalSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.SupplyTransactionCountTotalSpinEdit.Location = new System.Drawing.Point(632, 250);
            this.SupplyTransactionCountTotalSpinEdit.Name = "SupplyTransactionCountTotalSpinEdit";
            this.SupplyTransactionCountTotalSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject3, "", null, null, true)});
            this.SupplyTransactionCountTotalSpinEdit.Properties.Mask.EditMask = "n0";
            this.SupplyTransactionCountTotalSpinEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.SupplyTransactionCountTotalSpinEdit.Size = new System.Drawing.Size(179, 20);
            this.SupplyTransactionCountTotalSpinEdit.StyleController = this.layoutControl1;
            this.SupplyTransactionCountTotalSpinEdit.TabIndex = 23;
            // 
            // PurchaseTotalMYRSpinEdit
            // 
            this.PurchaseTotalMYRSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.PurchaseTotalMYRSpinEdit.Location = new System.Drawing.Point(142, 250);
            this.PurchaseTotalMYRSpinEdit.Name = "PurchaseTotalMYRSpinEdit";
            this.PurchaseTotalMYRSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject4, "", null, null, true)});
            this.PurchaseTotalMYRSpinEdit.Properties.Mask.EditMask = "n2";
            this.PurchaseTotalMYRSpinEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.PurchaseTotalMYRSpinEdit.Size = new System.Drawing.Size(142, 20);
            this.PurchaseTotalMYRSpinEdit.StyleController = this.layoutControl1;
            this.PurchaseTotalMYRSpinEdit.TabIndex = 24;
            // 
            // PurchaseGSTTotalMYRSpinEdit
            // 
            this.PurchaseGSTTotalMYRSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.PurchaseGSTTotalMYRSpinEdit.Location = new System.Drawing.Point(406, 250);
            this.PurchaseGSTTotalMYRSpinEdit.Name = "PurchaseGSTTotalMYRSpinEdit";
            this.PurchaseGSTTotalMYRSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject5, "", null, null, true)});
            this.PurchaseGSTTotalMYRSpinEdit.Properties.Mask.EditMask = "n2";
            this.PurchaseGSTTotalMYRSpinEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.PurchaseGSTTotalMYRSpinEdit.Size = new System.Drawing.Size(130, 20);
            this.PurchaseGSTTotalMYRSpinEdit.StyleController = this.layoutControl1;
            this.PurchaseGSTTotalMYRSpinEdit.TabIndex = 25;
            // 
            // PurchaseTransactionCountTotalSpinEdit
            // 
            this.PurchaseTransactionCountTotalSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.PurchaseTransactionCountTotalSpinEdit.Location = new System.Drawing.Point(658, 250);
            this.PurchaseTransactionCountTotalSpinEdit.Name = "PurchaseTransactionCountTotalSpinEdit";
            this.PurchaseTransactionCountTotalSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject6, "", null, null, true)});
            this.PurchaseTransactionCountTotalSpinEdit.Properties.Mask.EditMask = "n0";
            this.PurchaseTransactionCountTotalSpinEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.PurchaseTransactionCountTotalSpinEdit.Size = new System.Drawing.Size(153, 20);
            this.PurchaseTransactionCountTotalSpinEdit.StyleController = this.layoutControl1;
            this.PurchaseTransactionCountTotalSpinEdit.TabIndex = 26;
            // 
            // TotalDebitSpinEdit
            // 
            this.TotalDebitSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.TotalDebitSpinEdit.Location = new System.Drawing.Point(340, 250);
            this.TotalDebitSpinEdit.Name = "TotalDebitSpinEdit";
            this.TotalDebitSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject7, "", null, null, true)});
            this.TotalDebitSpinEdit.Properties.Mask.EditMask = "n2";
            this.TotalDebitSpinEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.TotalDebitSpinEdit.Size = new System.Drawing.Size(76, 20);
            this.TotalDebitSpinEdit.StyleController = this.layoutControl1;
            this.TotalDebitSpinEdit.TabIndex = 27;
            // 
            // TotalCreditSpinEdit
            // 
            this.TotalCreditSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.TotalCreditSpinEdit.Location = new System.Drawing.Point(538, 250);
            this.TotalCreditSpinEdit.Name = "TotalCreditSpinEdit";
            this.TotalCreditSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject8, "", null, null, true)});
            this.TotalCreditSpinEdit.Properties.Mask.EditMask = "n2";
            this.TotalCreditSpinEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.TotalCreditSpinEdit.Size = new System.Drawing.Size(76, 20);
            this.TotalCreditSpinEdit.StyleController = this.layoutControl1;
            this.TotalCreditSpinEdit.TabIndex = 28;
            // 
            // GLTransactionCountTotalSpinEdit
            // 
            this.GLTransactionCountTotalSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.GLTransactionCountTotalSpinEdit.Location = new System.Drawing.Point(736, 250);
            this.GLTransactionCountTotalSpinEdit.Name = "GLTransactionCountTotalSpinEdit";
            this.GLTransactionCountTotalSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject9, "", null, null, true)});
            this.GLTransactionCountTotalSpinEdit.Properties.Mask.EditMask = "n0";
            this.GLTransactionCountTotalSpinEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.GLTransactionCountTotalSpinEdit.Size = new System.Drawing.Size(75, 20);
            this.GLTransactionCountTotalSpinEdit.StyleController = this.layoutControl1;
            this.GLTransactionCountTotalSpinEdit.TabIndex = 29;
            // 
            // GLTCurrencySpinEdit
            // 
            this.GLTCurrencySpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.GLTCurrencySpinEdit.Location = new System.Drawing.Point(142, 250);
            this.GLTCurrencySpinEdit.Name = "GLTCurrencySpinEdit";
            this.GLTCurrencySpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject10, "", null, null, true)});
            this.GLTCurrencySpinEdit.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.GLTCurrencySpinEdit.Properties.Mask.EditMask = "n2";
            this.GLTCurrencySpinEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.GLTCurrencySpinEdit.Size = new System.Drawing.Size(76, 20);
            this.GLTCurrencySpinEdit.StyleController = this.layoutControl1;
            this.GLTCurrencySpinEdit.TabIndex = 30;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "Root";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.tabbedControlGroup1,
            this.layoutControlGroup2,
            this.layoutControlGroup6,
            this.layoutControlItem6,
            this.simpleSeparator1,
            this.emptySpaceItem2});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(835, 524);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // tabbedControlGroup1
            // 
            this.tabbedControlGroup1.CustomizationFormText = "tabbedControlGroup1";
            this.tabbedControlGroup1.Location = new System.Drawing.Point(0, 204);
            this.tabbedControlGroup1.Name = "tabbedControlGroup1";
            this.tabbedControlGroup1.SelectedTabPage = this.layoutControlGroup4;
            this.tabbedControlGroup1.SelectedTabPageIndex = 0;
            this.tabbedControlGroup1.Size = new System.Drawing.Size(815, 300);
            this.tabbedControlGroup1.TabPages.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlGroup4,
            this.layoutControlGroup3,
            this.layoutControlGroup5});
            // 
            // layoutControlGroup4
            // 
            this.layoutControlGroup4.CustomizationFormText = "Supply";
            this.layoutControlGroup4.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem4,
            this.ItemForSupplyTotalMYR,
            this.ItemForSupplyGSTTotalMYR,
            this.ItemForSupplyTransactionCountTotal});
            this.layoutControlGroup4.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup4.Name = "layoutControlGroup4";
            this.layoutControlGroup4.Size = new System.Drawing.Size(791, 254);
            this.layoutControlGroup4.Text = "Supply";
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.supply_gc;
            this.layoutControlItem4.CustomizationFormText = "layoutControlItem4";
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(791, 230);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // ItemForSupplyTotalMYR
            // 
            this.ItemForSupplyTotalMYR.Control = this.SupplyTotalMYRSpinEdit;
            this.ItemForSupplyTotalMYR.CustomizationFormText = "Supply Total MYR";
            this.ItemForSupplyTotalMYR.Location = new System.Drawing.Point(0, 0);
            this.ItemForSupplyTotalMYR.Name = "ItemForSupplyTotalMYR";
            this.ItemForSupplyTotalMYR.Size = new System.Drawing.Size(245, 24);
            this.ItemForSupplyTotalMYR.Text = "Supply Total MYR";
            this.ItemForSupplyTotalMYR.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForSupplyGSTTotalMYR
            // 
            this.ItemForSupplyGSTTotalMYR.Control = this.SupplyGSTTotalMYRSpinEdit;
            this.ItemForSupplyGSTTotalMYR.CustomizationFormText = "GST Total MYR";
            this.ItemForSupplyGSTTotalMYR.Location = new System.Drawing.Point(245, 0);
            this.ItemForSupplyGSTTotalMYR.Name = "ItemForSupplyGSTTotalMYR";
            this.ItemForSupplyGSTTotalMYR.Size = new System.Drawing.Size(245, 24);
            this.ItemForSupplyGSTTotalMYR.Text = "GST Total MYR";
            this.ItemForSupplyGSTTotalMYR.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForSupplyTransactionCountTotal
            // 
            this.ItemForSupplyTransactionCountTotal.Control = this.SupplyTransactionCountTotalSpinEdit;
            this.ItemForSupplyTransactionCountTotal.CustomizationFormText = "Transaction Count Total";
            this.ItemForSupplyTransactionCountTotal.Location = new System.Drawing.Point(490, 0);
            this.ItemForSupplyTransactionCountTotal.Name = "ItemForSupplyTransactionCountTotal";
            this.ItemForSupplyTransactionCountTotal.Size = new System.Drawing.Size(301, 24);
            this.ItemForSupplyTransactionCountTotal.Text = "Transaction Count Total";
            this.ItemForSupplyTransactionCountTotal.TextSize = new System.Drawing.Size(115, 13);
            // 
            // layoutControlGroup3
            // 
            this.layoutControlGroup3.CustomizationFormText = "Purchase";
            this.layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem3,
            this.ItemForPurchaseTotalMYR,
            this.ItemForPurchaseGSTTotalMYR,
            this.ItemForPruchaseTransactionCountTotal});
            this.layoutControlGroup3.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup3.Name = "layoutControlGroup3";
            this.layoutControlGroup3.Size = new System.Drawing.Size(791, 254);
            this.layoutControlGroup3.Text = "Purchase";
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.purchase_gc;
            this.layoutControlItem3.CustomizationFormText = "layoutControlItem3";
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(791, 230);
            this.layoutControlItem3.TextLocation = DevExpress.Utils.Locations.Right;
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // ItemForPurchaseTotalMYR
            // 
            this.ItemForPurchaseTotalMYR.Control = this.PurchaseTotalMYRSpinEdit;
            this.ItemForPurchaseTotalMYR.CustomizationFormText = "Purchase Total MYR";
            this.ItemForPurchaseTotalMYR.Location = new System.Drawing.Point(0, 0);
            this.ItemForPurchaseTotalMYR.Name = "ItemForPurchaseTotalMYR";
            this.ItemForPurchaseTotalMYR.Size = new System.Drawing.Size(264, 24);
            this.ItemForPurchaseTotalMYR.Text = "Purchase Total MYR";
            this.ItemForPurchaseTotalMYR.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForPurchaseGSTTotalMYR
            // 
            this.ItemForPurchaseGSTTotalMYR.Control = this.PurchaseGSTTotalMYRSpinEdit;
            this.ItemForPurchaseGSTTotalMYR.CustomizationFormText = "GST Total MYR";
            this.ItemForPurchaseGSTTotalMYR.Location = new System.Drawing.Point(264, 0);
            this.ItemForPurchaseGSTTotalMYR.Name = "ItemForPurchaseGSTTotalMYR";
            this.ItemForPurchaseGSTTotalMYR.Size = new System.Drawing.Size(252, 24);
            this.ItemForPurchaseGSTTotalMYR.Text = "GST Total MYR";
            this.ItemForPurchaseGSTTotalMYR.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForPruchaseTransactionCountTotal
            // 
            this.ItemForPruchaseTransactionCountTotal.Control = this.PurchaseTransactionCountTotalSpinEdit;
            this.ItemForPruchaseTransactionCountTotal.CustomizationFormText = "Transaction Count Total";
            this.ItemForPruchaseTransactionCountTotal.Location = new System.Drawing.Point(516, 0);
            this.ItemForPruchaseTransactionCountTotal.Name = "ItemForPruchaseTransactionCountTotal";
            this.ItemForPruchaseTransactionCountTotal.Size = new System.Drawing.Size(275, 24);
            this.ItemForPruchaseTransactionCountTotal.Text = "Transaction Count Total";
            this.ItemForPruchaseTransactionCountTotal.TextSize = new System.Drawing.Size(115, 13);
            // 
            // layoutControlGroup5
            // 
            this.layoutControlGroup5.CustomizationFormText = "Journals";
            this.layoutControlGroup5.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem5,
            this.ItemForTotalDebit,
            this.ItemForTotalCredit,
            this.ItemForGLTCurrency,
            this.ItemForGLTransactionCountTotal});
            this.layoutControlGroup5.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup5.Name = "layoutControlGroup5";
            this.layoutControlGroup5.Size = new System.Drawing.Size(791, 254);
            this.layoutControlGroup5.Text = "GL Data";
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.gldata_gc;
            this.layoutControlItem5.CustomizationFormText = "layoutControlItem5";
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(791, 230);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // ItemForTotalDebit
            // 
            this.ItemForTotalDebit.Control = this.TotalDebitSpinEdit;
            this.ItemForTotalDebit.CustomizationFormText = "Total Debit";
            this.ItemForTotalDebit.Location = new System.Drawing.Point(198, 0);
            this.ItemForTotalDebit.Name = "ItemForTotalDebit";
            this.ItemForTotalDebit.Size = new System.Drawing.Size(198, 24);
            this.ItemForTotalDebit.Text = "Total Debit";
            this.ItemForTotalDebit.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForTotalCredit
            // 
            this.ItemForTotalCredit.Control = this.TotalCreditSpinEdit;
            this.ItemForTotalCredit.CustomizationFormText = "Total Credit";
            this.ItemForTotalCredit.Location = new System.Drawing.Point(396, 0);
            this.ItemForTotalCredit.Name = "ItemForTotalCredit";
            this.ItemForTotalCredit.Size = new System.Drawing.Size(198, 24);
            this.ItemForTotalCredit.Text = "Total Credit";
            this.ItemForTotalCredit.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForGLTCurrency
            // 
            this.ItemForGLTCurrency.Control = this.GLTCurrencySpinEdit;
            this.ItemForGLTCurrency.CustomizationFormText = "GLT Currency";
            this.ItemForGLTCurrency.Location = new System.Drawing.Point(0, 0);
            this.ItemForGLTCurrency.Name = "ItemForGLTCurrency";
            this.ItemForGLTCurrency.Size = new System.Drawing.Size(198, 24);
            this.ItemForGLTCurrency.Text = "Balance";
            this.ItemForGLTCurrency.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForGLTransactionCountTotal
            // 
            this.ItemForGLTransactionCountTotal.Control = this.GLTransactionCountTotalSpinEdit;
            this.ItemForGLTransactionCountTotal.CustomizationFormText = "Transaction Count Total";
            this.ItemForGLTransactionCountTotal.Location = new System.Drawing.Point(594, 0);
            this.ItemForGLTransactionCountTotal.Name = "ItemForGLTransactionCountTotal";
            this.ItemForGLTransactionCountTotal.Size = new System.Drawing.Size(197, 24);
            this.ItemForGLTransactionCountTotal.Text = "Transaction Count Total";
            this.ItemForGLTransactionCountTotal.TextSize = new System.Drawing.Size(115, 13);
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.CustomizationFormText = "Company Info";
            this.layoutControlGroup2.ExpandButtonVisible = true;
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.ItemForCompanyName,
            this.ItemForGAFCreationDate,
            this.ItemForCompanyRN,
            this.ItemForProductVersion,
            this.ItemForGAFVersion,
            this.ItemForGSTNo,
            this.ItemForPeriodStart,
            this.ItemForPeriodEnd});
            this.layoutControlGroup2.Location = new System.Drawing.Point(0, 66);
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            this.layoutControlGroup2.Size = new System.Drawing.Size(815, 138);
            this.layoutControlGroup2.Text = "Company Info";
            // 
            // ItemForCompanyName
            // 
            this.ItemForCompanyName.Control = this.CompanyNameTextEdit;
            this.ItemForCompanyName.CustomizationFormText = "Company Name";
            this.ItemForCompanyName.Location = new System.Drawing.Point(0, 0);
            this.ItemForCompanyName.Name = "ItemForCompanyName";
            this.ItemForCompanyName.Size = new System.Drawing.Size(791, 24);
            this.ItemForCompanyName.Text = "Company Name";
            this.ItemForCompanyName.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForGAFCreationDate
            // 
            this.ItemForGAFCreationDate.Control = this.GAFCreationDateDateEdit;
            this.ItemForGAFCreationDate.CustomizationFormText = "GAF Creation Date";
            this.ItemForGAFCreationDate.Location = new System.Drawing.Point(0, 72);
            this.ItemForGAFCreationDate.Name = "ItemForGAFCreationDate";
            this.ItemForGAFCreationDate.Size = new System.Drawing.Size(248, 24);
            this.ItemForGAFCreationDate.Text = "GAF Creation Date";
            this.ItemForGAFCreationDate.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForCompanyRN
            // 
            this.ItemForCompanyRN.Control = this.CompanyRNTextEdit;
            this.ItemForCompanyRN.CustomizationFormText = "Company RN";
            this.ItemForCompanyRN.Location = new System.Drawing.Point(0, 24);
            this.ItemForCompanyRN.Name = "ItemForCompanyRN";
            this.ItemForCompanyRN.Size = new System.Drawing.Size(381, 24);
            this.ItemForCompanyRN.Text = "Company RN";
            this.ItemForCompanyRN.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForProductVersion
            // 
            this.ItemForProductVersion.Control = this.ProductVersionTextEdit;
            this.ItemForProductVersion.CustomizationFormText = "Product Version";
            this.ItemForProductVersion.Location = new System.Drawing.Point(248, 72);
            this.ItemForProductVersion.Name = "ItemForProductVersion";
            this.ItemForProductVersion.Size = new System.Drawing.Size(258, 24);
            this.ItemForProductVersion.Text = "Product Version";
            this.ItemForProductVersion.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForGAFVersion
            // 
            this.ItemForGAFVersion.Control = this.GAFVersionTextEdit;
            this.ItemForGAFVersion.CustomizationFormText = "GAF Version";
            this.ItemForGAFVersion.Location = new System.Drawing.Point(506, 72);
            this.ItemForGAFVersion.Name = "ItemForGAFVersion";
            this.ItemForGAFVersion.Size = new System.Drawing.Size(285, 24);
            this.ItemForGAFVersion.Text = "GAF Version";
            this.ItemForGAFVersion.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForGSTNo
            // 
            this.ItemForGSTNo.Control = this.GSTNoTextEdit;
            this.ItemForGSTNo.CustomizationFormText = "GSTNo";
            this.ItemForGSTNo.Location = new System.Drawing.Point(381, 24);
            this.ItemForGSTNo.Name = "ItemForGSTNo";
            this.ItemForGSTNo.Size = new System.Drawing.Size(410, 24);
            this.ItemForGSTNo.Text = "GSTNo";
            this.ItemForGSTNo.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForPeriodStart
            // 
            this.ItemForPeriodStart.Control = this.PeriodStartDateEdit;
            this.ItemForPeriodStart.CustomizationFormText = "Period Start";
            this.ItemForPeriodStart.Location = new System.Drawing.Point(0, 48);
            this.ItemForPeriodStart.Name = "ItemForPeriodStart";
            this.ItemForPeriodStart.Size = new System.Drawing.Size(381, 24);
            this.ItemForPeriodStart.Text = "Period Start";
            this.ItemForPeriodStart.TextSize = new System.Drawing.Size(115, 13);
            // 
            // ItemForPeriodEnd
            // 
            this.ItemForPeriodEnd.Control = this.PeriodEndDateEdit;
            this.ItemForPeriodEnd.CustomizationFormText = "Period End";
            this.ItemForPeriodEnd.Location = new System.Drawing.Point(381, 48);
            this.ItemForPeriodEnd.Name = "ItemForPeriodEnd";
            this.ItemForPeriodEnd.Size = new System.Drawing.Size(410, 24);
            this.ItemForPeriodEnd.Text = "Period End";
            this.ItemForPeriodEnd.TextSize = new System.Drawing.Size(115, 13);
            // 
            // layoutControlGroup6
            // 
            this.layoutControlGroup6.CustomizationFormText = "GST Cycle";
            this.layoutControlGroup6.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.layoutControlItem1,
            this.emptySpaceItem1,
            this.layoutControlItem8});
            this.layoutControlGroup6.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup6.Name = "layoutControlGroup6";
            this.layoutControlGroup6.Size = new System.Drawing.Size(409, 66);
            this.layoutControlGroup6.Text = "GST Cycle";
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.DateFromDateEdit;
            this.layoutControlItem2.CustomizationFormText = "Date From";
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.MaxSize = new System.Drawing.Size(165, 24);
            this.layoutControlItem2.MinSize = new System.Drawing.Size(165, 24);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(165, 24);
            this.layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem2.Text = "From";
            this.layoutControlItem2.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            this.layoutControlItem2.TextSize = new System.Drawing.Size(24, 13);
            this.layoutControlItem2.TextToControlDistance = 5;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.MonthsSpinEdit;
            this.layoutControlItem1.CustomizationFormText = "Months";
            this.layoutControlItem1.Location = new System.Drawing.Point(165, 0);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(96, 24);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(96, 24);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(96, 24);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.Text = "Months";
            this.layoutControlItem1.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(35, 13);
            this.layoutControlItem1.TextToControlDistance = 5;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
            this.emptySpaceItem1.Location = new System.Drawing.Point(261, 0);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(27, 24);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem8
            // 
            this.layoutControlItem8.Control = this.chkGenerareOne;
            this.layoutControlItem8.CustomizationFormText = "layoutControlItem8";
            this.layoutControlItem8.Location = new System.Drawing.Point(288, 0);
            this.layoutControlItem8.MaxSize = new System.Drawing.Size(97, 23);
            this.layoutControlItem8.MinSize = new System.Drawing.Size(97, 23);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.Size = new System.Drawing.Size(97, 24);
            this.layoutControlItem8.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem8.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.rdgMonths;
            this.layoutControlItem6.CustomizationFormText = "layoutControlItem6";
            this.layoutControlItem6.Location = new System.Drawing.Point(421, 0);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(394, 66);
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // simpleSeparator1
            // 
            this.simpleSeparator1.AllowHotTrack = false;
            this.simpleSeparator1.CustomizationFormText = "simpleSeparator1";
            this.simpleSeparator1.Location = new System.Drawing.Point(409, 0);
            this.simpleSeparator1.Name = "simpleSeparator1";
            this.simpleSeparator1.Size = new System.Drawing.Size(2, 66);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.CustomizationFormText = "emptySpaceItem2";
            this.emptySpaceItem2.Location = new System.Drawing.Point(411, 0);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(10, 66);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // navBar
            // 
            this.navBar.ContainerId = null;
            this.navBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.navBar.DockParent = this.navBar;
            this.navBar.Location = new System.Drawing.Point(835, 0);
            this.navBar.Name = "navBar";
            this.navBar.Size = new System.Drawing.Size(150, 524);
            this.navBar.TabIndex = 12;
            // 
            // colCustomerGST
            // 
            this.colCustomerGST.FieldName = "CustomerGSTNo";
            this.colCustomerGST.Name = "colCustomerGST";
            this.colCustomerGST.ToolTip = "Customer GST No";
            this.colCustomerGST.Visible = true;
            this.colCustomerGST.VisibleIndex = 2;
            // 
            // colSupplierGST
            // 
            this.colSupplierGST.FieldName = "SupplierGSTNo";
            this.colSupplierGST.Name = "colSupplierGST";
            this.colSupplierGST.ToolTip = "Supplier GST No";
            this.colSupplierGST.Visible = true;
            this.colSupplierGST.VisibleIndex = 2;
            // 
            // GAFForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(985, 524);
            this.Controls.Add(this.layoutControl1);
            this.Controls.Add(this.navBar);
            this.Name = "GAFForm";
            this.Text = "GAF Generate Form";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.GAFForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkGenerareOne.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdgMonths.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MonthsSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DateFromDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DateFromDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gldata_gc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.generalLedgerLedgerEntryBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gldata_gv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.supply_gc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.supplyListingSupplyBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.supply_gv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.purchase_gc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.purchaseListingPurchaseBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.purchase_gv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CompanyNameTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CompanyRNTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GSTNoTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodStartDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodStartDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodEndDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodEndDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GAFCreationDateDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GAFCreationDateDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ProductVersionTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GAFVersionTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SupplyTotalMYRSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SupplyGSTTotalMYRSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SupplyTransactionCountTotalSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PurchaseTotalMYRSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PurchaseGSTTotalMYRSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PurchaseTransactionCountTotalSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TotalDebitSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TotalCreditSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GLTransactionCountTotalSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GLTCurrencySpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForSupplyTotalMYR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForSupplyGSTTotalMYR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForSupplyTransactionCountTotal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForPurchaseTotalMYR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForPurchaseGSTTotalMYR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForPruchaseTransactionCountTotal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForTotalDebit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForTotalCredit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForGLTCurrency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForGLTransactionCountTotal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForCompanyName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForGAFCreationDate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForCompanyRN)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForProductVersion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForGAFVersion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForGSTNo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForPeriodStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForPeriodEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleSeparator1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraDataLayout.DataLayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private PelriNo.Base.Win.Controls.SysaVelGridControl purchase_gc;
        private PelriNo.Base.Win.Controls.SysaVelGridView purchase_gv;
        private PelriNo.Base.Win.Controls.SysaVelGridControl gldata_gc;
        private PelriNo.Base.Win.Controls.SysaVelGridView gldata_gv;
        private PelriNo.Base.Win.Controls.SysaVelGridControl supply_gc;
        private PelriNo.Base.Win.Controls.SysaVelGridView supply_gv;
        private SYSAVEL.ERP.Win.UserControls.GenericNavBar navBar;
        private DevExpress.XtraEditors.TextEdit CompanyNameTextEdit;
        private DevExpress.XtraEditors.TextEdit CompanyRNTextEdit;
        private DevExpress.XtraEditors.TextEdit GSTNoTextEdit;
        private DevExpress.XtraEditors.DateEdit PeriodStartDateEdit;
        private DevExpress.XtraEditors.DateEdit PeriodEndDateEdit;
        private DevExpress.XtraEditors.DateEdit GAFCreationDateDateEdit;
        private DevExpress.XtraEditors.TextEdit ProductVersionTextEdit;
        private DevExpress.XtraEditors.TextEdit GAFVersionTextEdit;
        private DevExpress.XtraLayout.TabbedControlGroup tabbedControlGroup1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraEditors.SpinEdit SupplyTotalMYRSpinEdit;
        private DevExpress.XtraEditors.SpinEdit SupplyGSTTotalMYRSpinEdit;
        private DevExpress.XtraEditors.SpinEdit SupplyTransactionCountTotalSpinEdit;
        private DevExpress.XtraEditors.SpinEdit PurchaseTotalMYRSpinEdit;
        private DevExpress.XtraLayout.LayoutControlItem ItemForPurchaseTotalMYR;
        private DevExpress.XtraEditors.SpinEdit PurchaseGSTTotalMYRSpinEdit;
        private DevExpress.XtraEditors.SpinEdit PurchaseTransactionCountTotalSpinEdit;
        private DevExpress.XtraLayout.LayoutControlItem ItemForPurchaseGSTTotalMYR;
        private DevExpress.XtraLayout.LayoutControlItem ItemForPruchaseTransactionCountTotal;
        private DevExpress.XtraEditors.SpinEdit TotalDebitSpinEdit;
        private DevExpress.XtraEditors.SpinEdit TotalCreditSpinEdit;
        private DevExpress.XtraEditors.SpinEdit GLTransactionCountTotalSpinEdit;
        private DevExpress.XtraLayout.LayoutControlItem ItemForTotalDebit;
        private DevExpress.XtraLayout.LayoutControlItem ItemForTotalCredit;
        private DevExpress.XtraLayout.LayoutControlItem ItemForGLTransactionCountTotal;
        private DevExpress.XtraLayout.LayoutControlItem ItemForGLTCurrency;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem ItemForCompanyName;
        private DevExpress.XtraLayout.LayoutControlItem ItemForGAFCreationDate;
        private DevExpress.XtraLayout.LayoutControlItem ItemForGSTNo;
        private DevExpress.XtraLayout.LayoutControlItem ItemForCompanyRN;
        private DevExpress.XtraLayout.LayoutControlItem ItemForProductVersion;
        private DevExpress.XtraLayout.LayoutControlItem ItemForGAFVersion;
        private DevExpress.XtraLayout.LayoutControlItem ItemForPeriodStart;
        private DevExpress.XtraLayout.LayoutControlItem ItemForPeriodEnd;
        private DevExpress.XtraGrid.Columns.GridColumn colTransactionDate;
        private DevExpress.XtraGrid.Columns.GridColumn colAccountID;
        private DevExpress.XtraGrid.Columns.GridColumn colAccountName;
        private DevExpress.XtraGrid.Columns.GridColumn colTransactionDescription;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn colTransactionID;
        private DevExpress.XtraGrid.Columns.GridColumn colSourceDocumentID;
        private DevExpress.XtraGrid.Columns.GridColumn colSourceType;
        private DevExpress.XtraGrid.Columns.GridColumn colDebit;
        private DevExpress.XtraGrid.Columns.GridColumn colCredit;
        private DevExpress.XtraGrid.Columns.GridColumn colBalance;
        private DevExpress.XtraEditors.DateEdit DateFromDateEdit;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlItem ItemForSupplyTotalMYR;
        private DevExpress.XtraLayout.LayoutControlItem ItemForSupplyGSTTotalMYR;
        private DevExpress.XtraLayout.LayoutControlItem ItemForSupplyTransactionCountTotal;
        private DevExpress.XtraEditors.SpinEdit MonthsSpinEdit;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup6;
        private DevExpress.XtraEditors.RadioGroup rdgMonths;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraEditors.SpinEdit GLTCurrencySpinEdit;
        private System.Windows.Forms.BindingSource supplyListingSupplyBindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerName;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerBRN;
        private DevExpress.XtraGrid.Columns.GridColumn colInvoiceDate1;
        private DevExpress.XtraGrid.Columns.GridColumn colInvoiceNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colLineNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colProductDescription1;
        private DevExpress.XtraGrid.Columns.GridColumn colSupplyValueMYR;
        private DevExpress.XtraGrid.Columns.GridColumn colGSTValueMYR1;
        private DevExpress.XtraGrid.Columns.GridColumn colTaxCode1;
        private DevExpress.XtraGrid.Columns.GridColumn colCountry;
        private DevExpress.XtraGrid.Columns.GridColumn colFCYCode1;
        private DevExpress.XtraGrid.Columns.GridColumn colSupplyFCY;
        private DevExpress.XtraGrid.Columns.GridColumn colGSTFCY1;
        private System.Windows.Forms.BindingSource purchaseListingPurchaseBindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn colSupplierName;
        private DevExpress.XtraGrid.Columns.GridColumn colSupplierBRN;
        private DevExpress.XtraGrid.Columns.GridColumn colInvoiceDate;
        private DevExpress.XtraGrid.Columns.GridColumn colInvoiceNumber1;
        private DevExpress.XtraGrid.Columns.GridColumn colImportDeclarationNo;
        private DevExpress.XtraGrid.Columns.GridColumn colLineNumber1;
        private DevExpress.XtraGrid.Columns.GridColumn colProductDescription;
        private DevExpress.XtraGrid.Columns.GridColumn colPurchaseValueMYR;
        private DevExpress.XtraGrid.Columns.GridColumn colGSTValueMYR;
        private DevExpress.XtraGrid.Columns.GridColumn colTaxCode;
        private DevExpress.XtraGrid.Columns.GridColumn colFCYCode;
        private DevExpress.XtraGrid.Columns.GridColumn colPurchaseFCY;
        private DevExpress.XtraGrid.Columns.GridColumn colGSTFCY;
        private DevExpress.XtraEditors.CheckEdit chkGenerareOne;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraLayout.SimpleSeparator simpleSeparator1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraGrid.Columns.GridColumn colDocCode;
        private DevExpress.XtraGrid.Columns.GridColumn colDocCode1;
        private System.Windows.Forms.BindingSource generalLedgerLedgerEntryBindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerGST;
        private DevExpress.XtraGrid.Columns.GridColumn colSupplierGST;
    }
}
