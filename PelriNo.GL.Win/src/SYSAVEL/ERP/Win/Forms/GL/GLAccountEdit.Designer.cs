namespace SYSAVEL.ERP.Win.Forms.GL
{
	partial class GLAccountEdit
	{
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GLAccountEdit));
			DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
			this.largeImages = new DevExpress.Utils.ImageCollection(this.components);
			this.smallImages = new DevExpress.Utils.ImageCollection(this.components);
			this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
			this.bankChargeTextEdit = new DevExpress.XtraEditors.TextEdit();
			this.sysaVelAllowEditChequeAutoNo = new DevExpress.XtraEditors.CheckEdit();
			this.sysaVelChequeAutoNo = new DevExpress.XtraEditors.CheckEdit();
			this.chargeacc_le = new SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit();
			this.txtoverdraft = new DevExpress.XtraEditors.TextEdit();
			this.formatPV_le = new SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit();
			this.sysaVelUseOwnPV = new DevExpress.XtraEditors.CheckEdit();
			this.formatOR_le = new SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit();
			this.sysaVelUseOwnOR = new DevExpress.XtraEditors.CheckEdit();
			this.formatCheque_le = new SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit();
			this.sysaVelNotes1 = new SYSAVEL.ERP.Win.UserControls.SysaVelNotes();
			this.sysaVelAttachments = new SYSAVEL.ERP.Win.UserControls.SysaVelAttachments();
			this.accounts_dlc = new DevExpress.XtraDataLayout.DataLayoutControl();
			this.IncludeInCashFlowForecastAdvisorCheckEdit = new DevExpress.XtraEditors.CheckEdit();
			this.ATCLookupEdit = new SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit();
			this.GSTMSICCodeTextEdit = new DevExpress.XtraEditors.TextEdit();
			this.BankAccountTextEdit = new DevExpress.XtraEditors.TextEdit();
			this.OutputTaxLookupEdit = new SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit();
			this.InputTaxLookupEdit = new SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit();
			this.SSTTariffCodeLookupEdit = new SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit();
			this.RevaluationRequiredCheckEdit = new DevExpress.XtraEditors.CheckEdit();
			this.CurrencyLookUpEditor = new SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit();
			this.GLAccountCodeTextEdit = new DevExpress.XtraEditors.TextEdit();
			this.AccountIdLookUpEdit = new DevExpress.XtraEditors.LookUpEdit();
			this.specialAccountId_le = new DevExpress.XtraEditors.LookUpEdit();
			this.DescriptionTextEdit = new DevExpress.XtraEditors.TextEdit();
			this.SubAccountTextEdit = new DevExpress.XtraEditors.TextEdit();
			this.LevelNoSpinEdit = new DevExpress.XtraEditors.SpinEdit();
			this.DRCRRadioGroup = new DevExpress.XtraEditors.RadioGroup();
			this.IsCreditCardCheckEdit = new DevExpress.XtraEditors.CheckEdit();
			this.CostCenterIdLookUpEdit = new DevExpress.XtraEditors.LookUpEdit();
			this.GSTGroupRadioGroup = new DevExpress.XtraEditors.RadioGroup();
			this.GSTIdLookUpEdit = new DevExpress.XtraEditors.LookUpEdit();
			this.CurrencyIdLookUpEdit = new DevExpress.XtraEditors.LookUpEdit();
			this.IsRevaluationCheckEdit = new DevExpress.XtraEditors.CheckEdit();
			this.IsActiveCheckEdit = new DevExpress.XtraEditors.CheckEdit();
			this.ItemForLevelNo = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForCostCenterId = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForIsRevaluation = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForid = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForGSTId = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForCurrencyId = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForGSTGroup = new DevExpress.XtraLayout.LayoutControlItem();
			this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
			this.gst_lcg = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem15 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem16 = new DevExpress.XtraLayout.LayoutControlItem();
			this.gstMsicCode_lci = new DevExpress.XtraLayout.LayoutControlItem();
			this.sstTariffCode_lci = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForDRCR = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForAccountId = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForParentId = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForDescription = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForSpecialAccountId = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForIsCreditCard = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForGLAccountCode = new DevExpress.XtraLayout.LayoutControlItem();
			this.LayoutItemForCurrencyLookUpEdit = new DevExpress.XtraLayout.LayoutControlItem();
			this.LayoutControlItemForRevaluationRequired = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForBankAccountNo = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForIsActive = new DevExpress.XtraLayout.LayoutControlItem();
			this.atc_lcg = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem14 = new DevExpress.XtraLayout.LayoutControlItem();
			this.ItemForIncludeInCashFlowForecast = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
			this.main_tab = new DevExpress.XtraLayout.TabbedControlGroup();
			this.info_lcg = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
			this.attachments_lcg = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
			this.notes_lcg = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
			this.setting_lcg = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem13 = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
			this.simpleSeparator1 = new DevExpress.XtraLayout.SimpleSeparator();
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			this.navBar = new SYSAVEL.ERP.Win.UserControls.GenericNavBar();
			this.Description2TextEdit = new DevExpress.XtraEditors.TextEdit();
			this.ItemForDescription2 = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
			((System.ComponentModel.ISupportInitialize)(this.largeImages)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.smallImages)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
			this.layoutControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bankChargeTextEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sysaVelAllowEditChequeAutoNo.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sysaVelChequeAutoNo.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chargeacc_le.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtoverdraft.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.formatPV_le.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sysaVelUseOwnPV.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.formatOR_le.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sysaVelUseOwnOR.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.formatCheque_le.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.accounts_dlc)).BeginInit();
			this.accounts_dlc.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.IncludeInCashFlowForecastAdvisorCheckEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ATCLookupEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GSTMSICCodeTextEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BankAccountTextEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.OutputTaxLookupEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.InputTaxLookupEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.SSTTariffCodeLookupEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.RevaluationRequiredCheckEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CurrencyLookUpEditor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GLAccountCodeTextEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.AccountIdLookUpEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.specialAccountId_le.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.DescriptionTextEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.SubAccountTextEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LevelNoSpinEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.DRCRRadioGroup.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.IsCreditCardCheckEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CostCenterIdLookUpEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GSTGroupRadioGroup.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GSTIdLookUpEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CurrencyIdLookUpEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.IsRevaluationCheckEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.IsActiveCheckEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForLevelNo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForCostCenterId)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForIsRevaluation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForGSTId)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForCurrencyId)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForGSTGroup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gst_lcg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem15)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gstMsicCode_lci)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sstTariffCode_lci)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForDRCR)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForAccountId)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForParentId)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForDescription)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForSpecialAccountId)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForIsCreditCard)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForGLAccountCode)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemForCurrencyLookUpEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutControlItemForRevaluationRequired)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForBankAccountNo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForIsActive)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.atc_lcg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem14)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForIncludeInCashFlowForecast)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.main_tab)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.info_lcg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.attachments_lcg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.notes_lcg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.setting_lcg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.simpleSeparator1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.Description2TextEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForDescription2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
			this.SuspendLayout();
			// 
			// largeImages
			// 
			this.largeImages.ImageSize = new System.Drawing.Size(32, 32);
			this.largeImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("largeImages.ImageStream")));
			// 
			// smallImages
			// 
			this.smallImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("smallImages.ImageStream")));
			// 
			// layoutControl1
			// 
			this.layoutControl1.Controls.Add(this.bankChargeTextEdit);
			this.layoutControl1.Controls.Add(this.sysaVelAllowEditChequeAutoNo);
			this.layoutControl1.Controls.Add(this.sysaVelChequeAutoNo);
			this.layoutControl1.Controls.Add(this.chargeacc_le);
			this.layoutControl1.Controls.Add(this.txtoverdraft);
			this.layoutControl1.Controls.Add(this.formatPV_le);
			this.layoutControl1.Controls.Add(this.sysaVelUseOwnPV);
			this.layoutControl1.Controls.Add(this.formatOR_le);
			this.layoutControl1.Controls.Add(this.sysaVelUseOwnOR);
			this.layoutControl1.Controls.Add(this.formatCheque_le);
			this.layoutControl1.Controls.Add(this.sysaVelNotes1);
			this.layoutControl1.Controls.Add(this.sysaVelAttachments);
			this.layoutControl1.Controls.Add(this.accounts_dlc);
			this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutControl1.Location = new System.Drawing.Point(2, 2);
			this.layoutControl1.Name = "layoutControl1";
			this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(853, 215, 250, 350);
			this.layoutControl1.Root = this.layoutControlGroup1;
			this.layoutControl1.Size = new System.Drawing.Size(532, 444);
			this.layoutControl1.TabIndex = 2;
			this.layoutControl1.Text = "layoutControl1";
			// 
			// bankChargeTextEdit
			// 
			this.bankChargeTextEdit.Location = new System.Drawing.Point(100, 78);
			this.bankChargeTextEdit.Name = "bankChargeTextEdit";
			this.bankChargeTextEdit.Properties.Mask.EditMask = "[%.0-9]+";
			this.bankChargeTextEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			this.bankChargeTextEdit.Size = new System.Drawing.Size(414, 20);
			this.bankChargeTextEdit.StyleController = this.layoutControl1;
			this.bankChargeTextEdit.TabIndex = 28;
			// 
			// sysaVelAllowEditChequeAutoNo
			// 
			this.sysaVelAllowEditChequeAutoNo.Location = new System.Drawing.Point(274, 102);
			this.sysaVelAllowEditChequeAutoNo.Name = "sysaVelAllowEditChequeAutoNo";
			this.sysaVelAllowEditChequeAutoNo.Properties.Caption = "Allow Edit";
			this.sysaVelAllowEditChequeAutoNo.Size = new System.Drawing.Size(240, 20);
			this.sysaVelAllowEditChequeAutoNo.StyleController = this.layoutControl1;
			this.sysaVelAllowEditChequeAutoNo.TabIndex = 27;
			// 
			// sysaVelChequeAutoNo
			// 
			this.sysaVelChequeAutoNo.Location = new System.Drawing.Point(7, 102);
			this.sysaVelChequeAutoNo.Name = "sysaVelChequeAutoNo";
			this.sysaVelChequeAutoNo.Properties.Caption = "Cheque Number Auto Running";
			this.sysaVelChequeAutoNo.Size = new System.Drawing.Size(263, 20);
			this.sysaVelChequeAutoNo.StyleController = this.layoutControl1;
			this.sysaVelChequeAutoNo.TabIndex = 19;
			// 
			// chargeacc_le
			// 
			this.chargeacc_le.AutoSearchColumn = null;
			this.chargeacc_le.AutoSearchText = null;
			this.chargeacc_le.EnterMoveNextControl = true;
			this.chargeacc_le.IsImmediatePopup = false;
			this.chargeacc_le.Location = new System.Drawing.Point(100, 54);
			this.chargeacc_le.Name = "chargeacc_le";
			this.chargeacc_le.Properties.AllowFreeText = false;
			this.chargeacc_le.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
			this.chargeacc_le.Properties.CaseSensitiveSearch = false;
			this.chargeacc_le.Properties.DataSource = null;
			this.chargeacc_le.Properties.DefaultValue = null;
			this.chargeacc_le.Properties.DisplayMember = null;
			this.chargeacc_le.Properties.LayoutName = null;
			this.chargeacc_le.Properties.MaintenanceHandler = null;
			this.chargeacc_le.Properties.NullValue = null;
			this.chargeacc_le.Properties.PopupFilterString = null;
			this.chargeacc_le.Properties.PrimarySearchField = null;
			this.chargeacc_le.Properties.RefreshDataHandler = null;
			this.chargeacc_le.Properties.UseDefaultValue = false;
			this.chargeacc_le.Properties.ValueMember = null;
			this.chargeacc_le.Size = new System.Drawing.Size(414, 20);
			this.chargeacc_le.StyleController = this.layoutControl1;
			this.chargeacc_le.TabIndex = 26;
			// 
			// txtoverdraft
			// 
			this.txtoverdraft.EditValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.txtoverdraft.Location = new System.Drawing.Point(100, 30);
			this.txtoverdraft.Name = "txtoverdraft";
			this.txtoverdraft.Properties.DisplayFormat.FormatString = "n2";
			this.txtoverdraft.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.txtoverdraft.Properties.EditFormat.FormatString = "n2";
			this.txtoverdraft.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.txtoverdraft.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
			this.txtoverdraft.Size = new System.Drawing.Size(414, 20);
			this.txtoverdraft.StyleController = this.layoutControl1;
			this.txtoverdraft.TabIndex = 25;
			// 
			// formatPV_le
			// 
			this.formatPV_le.AutoSearchColumn = null;
			this.formatPV_le.AutoSearchText = null;
			this.formatPV_le.EnterMoveNextControl = true;
			this.formatPV_le.IsImmediatePopup = false;
			this.formatPV_le.Location = new System.Drawing.Point(100, 222);
			this.formatPV_le.Name = "formatPV_le";
			this.formatPV_le.Properties.AllowFreeText = false;
			this.formatPV_le.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
			this.formatPV_le.Properties.CaseSensitiveSearch = false;
			this.formatPV_le.Properties.DataSource = null;
			this.formatPV_le.Properties.DefaultValue = null;
			this.formatPV_le.Properties.DisplayMember = null;
			this.formatPV_le.Properties.LayoutName = null;
			this.formatPV_le.Properties.MaintenanceHandler = null;
			this.formatPV_le.Properties.NullValue = null;
			this.formatPV_le.Properties.PopupFilterString = null;
			this.formatPV_le.Properties.PrimarySearchField = null;
			this.formatPV_le.Properties.RefreshDataHandler = null;
			this.formatPV_le.Properties.UseDefaultValue = false;
			this.formatPV_le.Properties.ValueMember = null;
			this.formatPV_le.Size = new System.Drawing.Size(414, 20);
			this.formatPV_le.StyleController = this.layoutControl1;
			this.formatPV_le.TabIndex = 24;
			// 
			// sysaVelUseOwnPV
			// 
			this.sysaVelUseOwnPV.Location = new System.Drawing.Point(7, 198);
			this.sysaVelUseOwnPV.Name = "sysaVelUseOwnPV";
			this.sysaVelUseOwnPV.Properties.Caption = "Use Own PV";
			this.sysaVelUseOwnPV.Size = new System.Drawing.Size(507, 20);
			this.sysaVelUseOwnPV.StyleController = this.layoutControl1;
			this.sysaVelUseOwnPV.TabIndex = 23;
			// 
			// formatOR_le
			// 
			this.formatOR_le.AutoSearchColumn = null;
			this.formatOR_le.AutoSearchText = null;
			this.formatOR_le.EnterMoveNextControl = true;
			this.formatOR_le.IsImmediatePopup = false;
			this.formatOR_le.Location = new System.Drawing.Point(100, 174);
			this.formatOR_le.Name = "formatOR_le";
			this.formatOR_le.Properties.AllowFreeText = false;
			this.formatOR_le.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
			this.formatOR_le.Properties.CaseSensitiveSearch = false;
			this.formatOR_le.Properties.DataSource = null;
			this.formatOR_le.Properties.DefaultValue = null;
			this.formatOR_le.Properties.DisplayMember = null;
			this.formatOR_le.Properties.LayoutName = null;
			this.formatOR_le.Properties.MaintenanceHandler = null;
			this.formatOR_le.Properties.NullValue = null;
			this.formatOR_le.Properties.PopupFilterString = null;
			this.formatOR_le.Properties.PrimarySearchField = null;
			this.formatOR_le.Properties.RefreshDataHandler = null;
			this.formatOR_le.Properties.UseDefaultValue = false;
			this.formatOR_le.Properties.ValueMember = null;
			this.formatOR_le.Size = new System.Drawing.Size(414, 20);
			this.formatOR_le.StyleController = this.layoutControl1;
			this.formatOR_le.TabIndex = 22;
			// 
			// sysaVelUseOwnOR
			// 
			this.sysaVelUseOwnOR.Location = new System.Drawing.Point(7, 150);
			this.sysaVelUseOwnOR.Name = "sysaVelUseOwnOR";
			this.sysaVelUseOwnOR.Properties.Caption = "Use Own OR";
			this.sysaVelUseOwnOR.Size = new System.Drawing.Size(507, 20);
			this.sysaVelUseOwnOR.StyleController = this.layoutControl1;
			this.sysaVelUseOwnOR.TabIndex = 21;
			// 
			// formatCheque_le
			// 
			this.formatCheque_le.AutoSearchColumn = null;
			this.formatCheque_le.AutoSearchText = null;
			this.formatCheque_le.EnterMoveNextControl = true;
			this.formatCheque_le.IsImmediatePopup = false;
			this.formatCheque_le.Location = new System.Drawing.Point(100, 126);
			this.formatCheque_le.Name = "formatCheque_le";
			this.formatCheque_le.Properties.AllowFreeText = false;
			this.formatCheque_le.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
			this.formatCheque_le.Properties.CaseSensitiveSearch = false;
			this.formatCheque_le.Properties.DataSource = null;
			this.formatCheque_le.Properties.DefaultValue = null;
			this.formatCheque_le.Properties.DisplayMember = null;
			this.formatCheque_le.Properties.LayoutName = null;
			this.formatCheque_le.Properties.MaintenanceHandler = null;
			this.formatCheque_le.Properties.NullValue = null;
			this.formatCheque_le.Properties.PopupFilterString = null;
			this.formatCheque_le.Properties.PrimarySearchField = null;
			this.formatCheque_le.Properties.RefreshDataHandler = null;
			this.formatCheque_le.Properties.UseDefaultValue = false;
			this.formatCheque_le.Properties.ValueMember = null;
			this.formatCheque_le.Size = new System.Drawing.Size(414, 20);
			this.formatCheque_le.StyleController = this.layoutControl1;
			this.formatCheque_le.TabIndex = 20;
			// 
			// sysaVelNotes1
			// 
			this.sysaVelNotes1.Editable = true;
			this.sysaVelNotes1.Location = new System.Drawing.Point(7, 30);
			this.sysaVelNotes1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.sysaVelNotes1.MasterField = null;
			this.sysaVelNotes1.MasterId = new System.Guid("00000000-0000-0000-0000-000000000000");
			this.sysaVelNotes1.Name = "sysaVelNotes1";
			this.sysaVelNotes1.NoteField = null;
			this.sysaVelNotes1.Size = new System.Drawing.Size(517, 407);
			this.sysaVelNotes1.TabIndex = 17;
			this.sysaVelNotes1.TableName = null;
			// 
			// sysaVelAttachments
			// 
			this.sysaVelAttachments.AllowDrop = true;
			this.sysaVelAttachments.DataField = null;
			this.sysaVelAttachments.DateField = null;
			this.sysaVelAttachments.Editable = true;
			this.sysaVelAttachments.Location = new System.Drawing.Point(7, 30);
			this.sysaVelAttachments.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.sysaVelAttachments.MasterField = null;
			this.sysaVelAttachments.MasterId = new System.Guid("00000000-0000-0000-0000-000000000000");
			this.sysaVelAttachments.Name = "sysaVelAttachments";
			this.sysaVelAttachments.NameField = null;
			this.sysaVelAttachments.Size = new System.Drawing.Size(517, 407);
			this.sysaVelAttachments.TabIndex = 16;
			this.sysaVelAttachments.TableName = null;
			// 
			// accounts_dlc
			// 
			this.accounts_dlc.Controls.Add(this.Description2TextEdit);
			this.accounts_dlc.Controls.Add(this.IncludeInCashFlowForecastAdvisorCheckEdit);
			this.accounts_dlc.Controls.Add(this.ATCLookupEdit);
			this.accounts_dlc.Controls.Add(this.GSTMSICCodeTextEdit);
			this.accounts_dlc.Controls.Add(this.BankAccountTextEdit);
			this.accounts_dlc.Controls.Add(this.OutputTaxLookupEdit);
			this.accounts_dlc.Controls.Add(this.InputTaxLookupEdit);
			this.accounts_dlc.Controls.Add(this.SSTTariffCodeLookupEdit);
			this.accounts_dlc.Controls.Add(this.RevaluationRequiredCheckEdit);
			this.accounts_dlc.Controls.Add(this.CurrencyLookUpEditor);
			this.accounts_dlc.Controls.Add(this.GLAccountCodeTextEdit);
			this.accounts_dlc.Controls.Add(this.AccountIdLookUpEdit);
			this.accounts_dlc.Controls.Add(this.specialAccountId_le);
			this.accounts_dlc.Controls.Add(this.DescriptionTextEdit);
			this.accounts_dlc.Controls.Add(this.SubAccountTextEdit);
			this.accounts_dlc.Controls.Add(this.LevelNoSpinEdit);
			this.accounts_dlc.Controls.Add(this.DRCRRadioGroup);
			this.accounts_dlc.Controls.Add(this.IsCreditCardCheckEdit);
			this.accounts_dlc.Controls.Add(this.CostCenterIdLookUpEdit);
			this.accounts_dlc.Controls.Add(this.GSTGroupRadioGroup);
			this.accounts_dlc.Controls.Add(this.GSTIdLookUpEdit);
			this.accounts_dlc.Controls.Add(this.CurrencyIdLookUpEdit);
			this.accounts_dlc.Controls.Add(this.IsRevaluationCheckEdit);
			this.accounts_dlc.Controls.Add(this.IsActiveCheckEdit);
			this.accounts_dlc.HiddenItems.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.ItemForLevelNo,
			this.ItemForCostCenterId,
			this.ItemForIsRevaluation,
			this.ItemForid,
			this.ItemForGSTId,
			this.ItemForCurrencyId,
			this.ItemForGSTGroup});
			this.accounts_dlc.Location = new System.Drawing.Point(7, 30);
			this.accounts_dlc.Name = "accounts_dlc";
			this.accounts_dlc.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(758, 425, 365, 350);
			this.accounts_dlc.Root = this.Root;
			this.accounts_dlc.Size = new System.Drawing.Size(517, 407);
			this.accounts_dlc.TabIndex = 14;
			this.accounts_dlc.Text = "dataLayoutControl1";
			// 
			// IncludeInCashFlowForecastAdvisorCheckEdit
			// 
			this.IncludeInCashFlowForecastAdvisorCheckEdit.Location = new System.Drawing.Point(252, 174);
			this.IncludeInCashFlowForecastAdvisorCheckEdit.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.IncludeInCashFlowForecastAdvisorCheckEdit.Name = "IncludeInCashFlowForecastAdvisorCheckEdit";
			this.IncludeInCashFlowForecastAdvisorCheckEdit.Properties.Caption = "Include in Cash Flow Forecast Advisor";
			this.IncludeInCashFlowForecastAdvisorCheckEdit.Size = new System.Drawing.Size(246, 20);
			this.IncludeInCashFlowForecastAdvisorCheckEdit.StyleController = this.accounts_dlc;
			this.IncludeInCashFlowForecastAdvisorCheckEdit.TabIndex = 26;
			this.IncludeInCashFlowForecastAdvisorCheckEdit.Visible = false;
			// 
			// ATCLookupEdit
			// 
			this.ATCLookupEdit.AutoSearchColumn = null;
			this.ATCLookupEdit.AutoSearchText = null;
			this.ATCLookupEdit.IsImmediatePopup = false;
			this.ATCLookupEdit.Location = new System.Drawing.Point(128, 396);
			this.ATCLookupEdit.Name = "ATCLookupEdit";
			this.ATCLookupEdit.Properties.AllowFreeText = false;
			this.ATCLookupEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.ATCLookupEdit.Properties.CaseSensitiveSearch = false;
			this.ATCLookupEdit.Properties.DataSource = null;
			this.ATCLookupEdit.Properties.DefaultValue = null;
			this.ATCLookupEdit.Properties.DisplayMember = null;
			this.ATCLookupEdit.Properties.LayoutName = null;
			this.ATCLookupEdit.Properties.MaintenanceHandler = null;
			this.ATCLookupEdit.Properties.NullValue = null;
			this.ATCLookupEdit.Properties.PopupFilterString = null;
			this.ATCLookupEdit.Properties.PrimarySearchField = null;
			this.ATCLookupEdit.Properties.RefreshDataHandler = null;
			this.ATCLookupEdit.Properties.UseDefaultValue = false;
			this.ATCLookupEdit.Properties.ValueMember = null;
			this.ATCLookupEdit.Size = new System.Drawing.Size(358, 20);
			this.ATCLookupEdit.StyleController = this.accounts_dlc;
			this.ATCLookupEdit.TabIndex = 25;
			// 
			// GSTMSICCodeTextEdit
			// 
			this.GSTMSICCodeTextEdit.Location = new System.Drawing.Point(128, 303);
			this.GSTMSICCodeTextEdit.Name = "GSTMSICCodeTextEdit";
			this.GSTMSICCodeTextEdit.Properties.Mask.EditMask = "\\d+";
			this.GSTMSICCodeTextEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			this.GSTMSICCodeTextEdit.Size = new System.Drawing.Size(358, 20);
			this.GSTMSICCodeTextEdit.StyleController = this.accounts_dlc;
			this.GSTMSICCodeTextEdit.TabIndex = 23;
			// 
			// BankAccountTextEdit
			// 
			this.BankAccountTextEdit.Location = new System.Drawing.Point(116, 198);
			this.BankAccountTextEdit.Name = "BankAccountTextEdit";
			this.BankAccountTextEdit.Size = new System.Drawing.Size(382, 20);
			this.BankAccountTextEdit.StyleController = this.accounts_dlc;
			this.BankAccountTextEdit.TabIndex = 22;
			// 
			// OutputTaxLookupEdit
			// 
			this.OutputTaxLookupEdit.AutoSearchColumn = null;
			this.OutputTaxLookupEdit.AutoSearchText = null;
			this.OutputTaxLookupEdit.IsImmediatePopup = false;
			this.OutputTaxLookupEdit.Location = new System.Drawing.Point(128, 279);
			this.OutputTaxLookupEdit.Name = "OutputTaxLookupEdit";
			this.OutputTaxLookupEdit.Properties.AllowFreeText = false;
			this.OutputTaxLookupEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.OutputTaxLookupEdit.Properties.CaseSensitiveSearch = false;
			this.OutputTaxLookupEdit.Properties.DataSource = null;
			this.OutputTaxLookupEdit.Properties.DefaultValue = null;
			this.OutputTaxLookupEdit.Properties.DisplayMember = null;
			this.OutputTaxLookupEdit.Properties.LayoutName = null;
			this.OutputTaxLookupEdit.Properties.MaintenanceHandler = null;
			this.OutputTaxLookupEdit.Properties.NullValue = null;
			this.OutputTaxLookupEdit.Properties.PopupFilterString = null;
			this.OutputTaxLookupEdit.Properties.PrimarySearchField = null;
			this.OutputTaxLookupEdit.Properties.RefreshDataHandler = null;
			this.OutputTaxLookupEdit.Properties.UseDefaultValue = false;
			this.OutputTaxLookupEdit.Properties.ValueMember = null;
			this.OutputTaxLookupEdit.Size = new System.Drawing.Size(358, 20);
			this.OutputTaxLookupEdit.StyleController = this.accounts_dlc;
			this.OutputTaxLookupEdit.TabIndex = 21;
			// 
			// InputTaxLookupEdit
			// 
			this.InputTaxLookupEdit.AutoSearchColumn = null;
			this.InputTaxLookupEdit.AutoSearchText = null;
			this.InputTaxLookupEdit.IsImmediatePopup = false;
			this.InputTaxLookupEdit.Location = new System.Drawing.Point(128, 255);
			this.InputTaxLookupEdit.Name = "InputTaxLookupEdit";
			this.InputTaxLookupEdit.Properties.AllowFreeText = false;
			this.InputTaxLookupEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.InputTaxLookupEdit.Properties.CaseSensitiveSearch = false;
			this.InputTaxLookupEdit.Properties.DataSource = null;
			this.InputTaxLookupEdit.Properties.DefaultValue = null;
			this.InputTaxLookupEdit.Properties.DisplayMember = null;
			this.InputTaxLookupEdit.Properties.LayoutName = null;
			this.InputTaxLookupEdit.Properties.MaintenanceHandler = null;
			this.InputTaxLookupEdit.Properties.NullValue = null;
			this.InputTaxLookupEdit.Properties.PopupFilterString = null;
			this.InputTaxLookupEdit.Properties.PrimarySearchField = null;
			this.InputTaxLookupEdit.Properties.RefreshDataHandler = null;
			this.InputTaxLookupEdit.Properties.UseDefaultValue = false;
			this.InputTaxLookupEdit.Properties.ValueMember = null;
			this.InputTaxLookupEdit.Size = new System.Drawing.Size(358, 20);
			this.InputTaxLookupEdit.StyleController = this.accounts_dlc;
			this.InputTaxLookupEdit.TabIndex = 20;
			// 
			// SSTTariffCodeLookupEdit
			// 
			this.SSTTariffCodeLookupEdit.AutoSearchColumn = null;
			this.SSTTariffCodeLookupEdit.AutoSearchText = null;
			this.SSTTariffCodeLookupEdit.IsImmediatePopup = false;
			this.SSTTariffCodeLookupEdit.Location = new System.Drawing.Point(128, 327);
			this.SSTTariffCodeLookupEdit.Name = "SSTTariffCodeLookupEdit";
			this.SSTTariffCodeLookupEdit.Properties.AllowFreeText = false;
			this.SSTTariffCodeLookupEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.SSTTariffCodeLookupEdit.Properties.CaseSensitiveSearch = false;
			this.SSTTariffCodeLookupEdit.Properties.DataSource = null;
			this.SSTTariffCodeLookupEdit.Properties.DefaultValue = null;
			this.SSTTariffCodeLookupEdit.Properties.DisplayMember = null;
			this.SSTTariffCodeLookupEdit.Properties.LayoutName = null;
			this.SSTTariffCodeLookupEdit.Properties.MaintenanceHandler = null;
			this.SSTTariffCodeLookupEdit.Properties.NullValue = null;
			this.SSTTariffCodeLookupEdit.Properties.PopupFilterString = null;
			this.SSTTariffCodeLookupEdit.Properties.PrimarySearchField = null;
			this.SSTTariffCodeLookupEdit.Properties.RefreshDataHandler = null;
			this.SSTTariffCodeLookupEdit.Properties.UseDefaultValue = false;
			this.SSTTariffCodeLookupEdit.Properties.ValueMember = null;
			this.SSTTariffCodeLookupEdit.Size = new System.Drawing.Size(358, 20);
			this.SSTTariffCodeLookupEdit.StyleController = this.accounts_dlc;
			this.SSTTariffCodeLookupEdit.TabIndex = 20;
			// 
			// RevaluationRequiredCheckEdit
			// 
			this.RevaluationRequiredCheckEdit.Location = new System.Drawing.Point(252, 97);
			this.RevaluationRequiredCheckEdit.Name = "RevaluationRequiredCheckEdit";
			this.RevaluationRequiredCheckEdit.Properties.Caption = "Revaluation Required";
			this.RevaluationRequiredCheckEdit.Size = new System.Drawing.Size(246, 20);
			this.RevaluationRequiredCheckEdit.StyleController = this.accounts_dlc;
			this.RevaluationRequiredCheckEdit.TabIndex = 20;
			// 
			// CurrencyLookUpEditor
			// 
			this.CurrencyLookUpEditor.AutoSearchColumn = null;
			this.CurrencyLookUpEditor.AutoSearchText = null;
			this.CurrencyLookUpEditor.IsImmediatePopup = false;
			this.CurrencyLookUpEditor.Location = new System.Drawing.Point(116, 97);
			this.CurrencyLookUpEditor.Name = "CurrencyLookUpEditor";
			this.CurrencyLookUpEditor.Properties.AllowFreeText = false;
			this.CurrencyLookUpEditor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.CurrencyLookUpEditor.Properties.CaseSensitiveSearch = false;
			this.CurrencyLookUpEditor.Properties.DataSource = null;
			this.CurrencyLookUpEditor.Properties.DefaultValue = null;
			this.CurrencyLookUpEditor.Properties.DisplayMember = null;
			this.CurrencyLookUpEditor.Properties.LayoutName = null;
			this.CurrencyLookUpEditor.Properties.MaintenanceHandler = null;
			this.CurrencyLookUpEditor.Properties.NullValue = null;
			this.CurrencyLookUpEditor.Properties.PopupFilterString = null;
			this.CurrencyLookUpEditor.Properties.PrimarySearchField = null;
			this.CurrencyLookUpEditor.Properties.RefreshDataHandler = null;
			this.CurrencyLookUpEditor.Properties.UseDefaultValue = false;
			this.CurrencyLookUpEditor.Properties.ValueMember = null;
			this.CurrencyLookUpEditor.Size = new System.Drawing.Size(132, 20);
			this.CurrencyLookUpEditor.StyleController = this.accounts_dlc;
			this.CurrencyLookUpEditor.TabIndex = 19;
			// 
			// GLAccountCodeTextEdit
			// 
			this.GLAccountCodeTextEdit.Location = new System.Drawing.Point(116, 25);
			this.GLAccountCodeTextEdit.Name = "GLAccountCodeTextEdit";
			this.GLAccountCodeTextEdit.Properties.Mask.BeepOnError = true;
			this.GLAccountCodeTextEdit.Size = new System.Drawing.Size(382, 20);
			this.GLAccountCodeTextEdit.StyleController = this.accounts_dlc;
			this.GLAccountCodeTextEdit.TabIndex = 5;
			// 
			// AccountIdLookUpEdit
			// 
			this.AccountIdLookUpEdit.Location = new System.Drawing.Point(116, -23);
			this.AccountIdLookUpEdit.Name = "AccountIdLookUpEdit";
			this.AccountIdLookUpEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
			this.AccountIdLookUpEdit.Properties.NullText = "--NONE--";
			this.AccountIdLookUpEdit.Properties.ReadOnly = true;
			this.AccountIdLookUpEdit.Size = new System.Drawing.Size(382, 20);
			this.AccountIdLookUpEdit.StyleController = this.accounts_dlc;
			this.AccountIdLookUpEdit.TabIndex = 6;
			this.AccountIdLookUpEdit.EditValueChanged += new System.EventHandler(this.AccountIdLookUpEdit_EditValueChanged);
			// 
			// specialAccountId_le
			// 
			this.specialAccountId_le.EditValue = 0;
			this.specialAccountId_le.Location = new System.Drawing.Point(116, 150);
			this.specialAccountId_le.Name = "specialAccountId_le";
			this.specialAccountId_le.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			this.specialAccountId_le.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
			this.specialAccountId_le.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
			new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Description", "Description")});
			this.specialAccountId_le.Properties.DisplayMember = "Description";
			this.specialAccountId_le.Properties.NullText = "None";
			this.specialAccountId_le.Properties.ShowHeader = false;
			this.specialAccountId_le.Properties.ValueMember = "Id";
			this.specialAccountId_le.Size = new System.Drawing.Size(252, 20);
			this.specialAccountId_le.StyleController = this.accounts_dlc;
			this.specialAccountId_le.TabIndex = 7;
			this.specialAccountId_le.EditValueChanged += new System.EventHandler(this.specialAccountId_le_EditValueChanged);
			// 
			// DescriptionTextEdit
			// 
			this.DescriptionTextEdit.Location = new System.Drawing.Point(116, 49);
			this.DescriptionTextEdit.Name = "DescriptionTextEdit";
			this.DescriptionTextEdit.Size = new System.Drawing.Size(382, 20);
			this.DescriptionTextEdit.StyleController = this.accounts_dlc;
			this.DescriptionTextEdit.TabIndex = 8;
			// 
			// SubAccountTextEdit
			// 
			this.SubAccountTextEdit.Location = new System.Drawing.Point(116, 1);
			this.SubAccountTextEdit.Name = "SubAccountTextEdit";
			this.SubAccountTextEdit.Properties.ReadOnly = true;
			this.SubAccountTextEdit.Size = new System.Drawing.Size(251, 20);
			this.SubAccountTextEdit.StyleController = this.accounts_dlc;
			this.SubAccountTextEdit.TabIndex = 9;
			// 
			// LevelNoSpinEdit
			// 
			this.LevelNoSpinEdit.EditValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.LevelNoSpinEdit.Location = new System.Drawing.Point(0, 0);
			this.LevelNoSpinEdit.Name = "LevelNoSpinEdit";
			this.LevelNoSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.LevelNoSpinEdit.Size = new System.Drawing.Size(0, 20);
			this.LevelNoSpinEdit.StyleController = this.accounts_dlc;
			this.LevelNoSpinEdit.TabIndex = 10;
			// 
			// DRCRRadioGroup
			// 
			this.DRCRRadioGroup.Location = new System.Drawing.Point(116, 121);
			this.DRCRRadioGroup.Name = "DRCRRadioGroup";
			this.DRCRRadioGroup.Properties.Columns = 2;
			this.DRCRRadioGroup.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
			new DevExpress.XtraEditors.Controls.RadioGroupItem("DR", "Debit"),
			new DevExpress.XtraEditors.Controls.RadioGroupItem("CR", "Credit")});
			this.DRCRRadioGroup.Size = new System.Drawing.Size(382, 25);
			this.DRCRRadioGroup.StyleController = this.accounts_dlc;
			this.DRCRRadioGroup.TabIndex = 11;
			// 
			// IsCreditCardCheckEdit
			// 
			this.IsCreditCardCheckEdit.Location = new System.Drawing.Point(372, 150);
			this.IsCreditCardCheckEdit.Name = "IsCreditCardCheckEdit";
			this.IsCreditCardCheckEdit.Properties.Caption = "Credit Card";
			this.IsCreditCardCheckEdit.Size = new System.Drawing.Size(126, 20);
			this.IsCreditCardCheckEdit.StyleController = this.accounts_dlc;
			this.IsCreditCardCheckEdit.TabIndex = 12;
			this.IsCreditCardCheckEdit.Visible = false;
			// 
			// CostCenterIdLookUpEdit
			// 
			this.CostCenterIdLookUpEdit.Location = new System.Drawing.Point(0, 0);
			this.CostCenterIdLookUpEdit.Name = "CostCenterIdLookUpEdit";
			this.CostCenterIdLookUpEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.CostCenterIdLookUpEdit.Size = new System.Drawing.Size(0, 20);
			this.CostCenterIdLookUpEdit.StyleController = this.accounts_dlc;
			this.CostCenterIdLookUpEdit.TabIndex = 13;
			// 
			// GSTGroupRadioGroup
			// 
			this.GSTGroupRadioGroup.Location = new System.Drawing.Point(118, 187);
			this.GSTGroupRadioGroup.Name = "GSTGroupRadioGroup";
			this.GSTGroupRadioGroup.Size = new System.Drawing.Size(286, 109);
			this.GSTGroupRadioGroup.StyleController = this.accounts_dlc;
			this.GSTGroupRadioGroup.TabIndex = 15;
			// 
			// GSTIdLookUpEdit
			// 
			this.GSTIdLookUpEdit.Location = new System.Drawing.Point(118, 252);
			this.GSTIdLookUpEdit.Name = "GSTIdLookUpEdit";
			this.GSTIdLookUpEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.GSTIdLookUpEdit.Size = new System.Drawing.Size(286, 20);
			this.GSTIdLookUpEdit.StyleController = this.accounts_dlc;
			this.GSTIdLookUpEdit.TabIndex = 16;
			// 
			// CurrencyIdLookUpEdit
			// 
			this.CurrencyIdLookUpEdit.Location = new System.Drawing.Point(118, 276);
			this.CurrencyIdLookUpEdit.Name = "CurrencyIdLookUpEdit";
			this.CurrencyIdLookUpEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.CurrencyIdLookUpEdit.Size = new System.Drawing.Size(286, 20);
			this.CurrencyIdLookUpEdit.StyleController = this.accounts_dlc;
			this.CurrencyIdLookUpEdit.TabIndex = 17;
			// 
			// IsRevaluationCheckEdit
			// 
			this.IsRevaluationCheckEdit.Location = new System.Drawing.Point(0, 0);
			this.IsRevaluationCheckEdit.Name = "IsRevaluationCheckEdit";
			this.IsRevaluationCheckEdit.Properties.Caption = "Is Revaluation";
			this.IsRevaluationCheckEdit.Size = new System.Drawing.Size(0, 20);
			this.IsRevaluationCheckEdit.StyleController = this.accounts_dlc;
			this.IsRevaluationCheckEdit.TabIndex = 18;
			// 
			// IsActiveCheckEdit
			// 
			this.IsActiveCheckEdit.Location = new System.Drawing.Point(371, 1);
			this.IsActiveCheckEdit.Name = "IsActiveCheckEdit";
			this.IsActiveCheckEdit.Properties.Caption = "Active";
			this.IsActiveCheckEdit.Size = new System.Drawing.Size(127, 20);
			this.IsActiveCheckEdit.StyleController = this.accounts_dlc;
			this.IsActiveCheckEdit.TabIndex = 14;
			// 
			// ItemForLevelNo
			// 
			this.ItemForLevelNo.Control = this.LevelNoSpinEdit;
			this.ItemForLevelNo.CustomizationFormText = "Level No";
			this.ItemForLevelNo.Location = new System.Drawing.Point(0, 0);
			this.ItemForLevelNo.Name = "ItemForLevelNo";
			this.ItemForLevelNo.Size = new System.Drawing.Size(0, 0);
			this.ItemForLevelNo.Text = "Level No";
			this.ItemForLevelNo.TextSize = new System.Drawing.Size(50, 20);
			// 
			// ItemForCostCenterId
			// 
			this.ItemForCostCenterId.Control = this.CostCenterIdLookUpEdit;
			this.ItemForCostCenterId.CustomizationFormText = "Cost Center Id";
			this.ItemForCostCenterId.Location = new System.Drawing.Point(0, 0);
			this.ItemForCostCenterId.Name = "ItemForCostCenterId";
			this.ItemForCostCenterId.Size = new System.Drawing.Size(0, 0);
			this.ItemForCostCenterId.Text = "Cost Center Id";
			this.ItemForCostCenterId.TextSize = new System.Drawing.Size(50, 20);
			// 
			// ItemForIsRevaluation
			// 
			this.ItemForIsRevaluation.Control = this.IsRevaluationCheckEdit;
			this.ItemForIsRevaluation.CustomizationFormText = "Is Revaluation";
			this.ItemForIsRevaluation.Location = new System.Drawing.Point(0, 0);
			this.ItemForIsRevaluation.Name = "ItemForIsRevaluation";
			this.ItemForIsRevaluation.Size = new System.Drawing.Size(0, 0);
			this.ItemForIsRevaluation.Text = "Is Revaluation";
			this.ItemForIsRevaluation.TextSize = new System.Drawing.Size(0, 0);
			this.ItemForIsRevaluation.TextVisible = false;
			// 
			// ItemForid
			// 
			this.ItemForid.CustomizationFormText = "id";
			this.ItemForid.Location = new System.Drawing.Point(0, 0);
			this.ItemForid.Name = "ItemForid";
			this.ItemForid.Size = new System.Drawing.Size(396, 24);
			this.ItemForid.Text = "id";
			this.ItemForid.TextSize = new System.Drawing.Size(88, 13);
			// 
			// ItemForGSTId
			// 
			this.ItemForGSTId.Control = this.GSTIdLookUpEdit;
			this.ItemForGSTId.CustomizationFormText = "GSTId";
			this.ItemForGSTId.Location = new System.Drawing.Point(0, 240);
			this.ItemForGSTId.Name = "ItemForGSTId";
			this.ItemForGSTId.Size = new System.Drawing.Size(396, 24);
			this.ItemForGSTId.Text = "GSTId";
			this.ItemForGSTId.TextSize = new System.Drawing.Size(88, 13);
			// 
			// ItemForCurrencyId
			// 
			this.ItemForCurrencyId.Control = this.CurrencyIdLookUpEdit;
			this.ItemForCurrencyId.CustomizationFormText = "Currency Id";
			this.ItemForCurrencyId.Location = new System.Drawing.Point(0, 264);
			this.ItemForCurrencyId.Name = "ItemForCurrencyId";
			this.ItemForCurrencyId.Size = new System.Drawing.Size(396, 24);
			this.ItemForCurrencyId.Text = "Currency Id";
			this.ItemForCurrencyId.TextSize = new System.Drawing.Size(88, 13);
			// 
			// ItemForGSTGroup
			// 
			this.ItemForGSTGroup.Control = this.GSTGroupRadioGroup;
			this.ItemForGSTGroup.CustomizationFormText = "GST Group";
			this.ItemForGSTGroup.Location = new System.Drawing.Point(0, 175);
			this.ItemForGSTGroup.Name = "ItemForGSTGroup";
			this.ItemForGSTGroup.Size = new System.Drawing.Size(396, 113);
			this.ItemForGSTGroup.Text = "GST Group";
			this.ItemForGSTGroup.TextSize = new System.Drawing.Size(88, 13);
			// 
			// Root
			// 
			this.Root.CustomizationFormText = "Root";
			this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.Root.GroupBordersVisible = false;
			this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.gst_lcg,
			this.ItemForDRCR,
			this.ItemForAccountId,
			this.ItemForParentId,
			this.ItemForDescription,
			this.ItemForSpecialAccountId,
			this.ItemForIsCreditCard,
			this.ItemForGLAccountCode,
			this.LayoutItemForCurrencyLookUpEdit,
			this.LayoutControlItemForRevaluationRequired,
			this.ItemForBankAccountNo,
			this.ItemForIsActive,
			this.atc_lcg,
			this.ItemForIncludeInCashFlowForecast,
			this.emptySpaceItem2,
			this.ItemForDescription2,
			this.emptySpaceItem3});
			this.Root.Name = "Root";
			this.Root.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.Root.Size = new System.Drawing.Size(500, 455);
			this.Root.TextVisible = false;
			// 
			// gst_lcg
			// 
			this.gst_lcg.CustomizationFormText = "GST";
			this.gst_lcg.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.layoutControlItem15,
			this.layoutControlItem16,
			this.gstMsicCode_lci,
			this.sstTariffCode_lci});
			this.gst_lcg.Location = new System.Drawing.Point(0, 245);
			this.gst_lcg.Name = "gst_lcg";
			this.gst_lcg.Size = new System.Drawing.Size(500, 141);
			this.gst_lcg.Text = "GST/SST";
			// 
			// layoutControlItem15
			// 
			this.layoutControlItem15.Control = this.InputTaxLookupEdit;
			this.layoutControlItem15.CustomizationFormText = "Input Tax Code";
			this.layoutControlItem15.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem15.Name = "layoutControlItem15";
			this.layoutControlItem15.Size = new System.Drawing.Size(476, 24);
			this.layoutControlItem15.Text = "Input Tax Code";
			this.layoutControlItem15.TextSize = new System.Drawing.Size(102, 13);
			// 
			// layoutControlItem16
			// 
			this.layoutControlItem16.Control = this.OutputTaxLookupEdit;
			this.layoutControlItem16.CustomizationFormText = "Output Tax Code";
			this.layoutControlItem16.Location = new System.Drawing.Point(0, 24);
			this.layoutControlItem16.Name = "layoutControlItem16";
			this.layoutControlItem16.Size = new System.Drawing.Size(476, 24);
			this.layoutControlItem16.Text = "Output Tax Code";
			this.layoutControlItem16.TextSize = new System.Drawing.Size(102, 13);
			// 
			// gstMsicCode_lci
			// 
			this.gstMsicCode_lci.Control = this.GSTMSICCodeTextEdit;
			this.gstMsicCode_lci.CustomizationFormText = "Major Industry Code";
			this.gstMsicCode_lci.Location = new System.Drawing.Point(0, 48);
			this.gstMsicCode_lci.Name = "gstMsicCode_lci";
			this.gstMsicCode_lci.Size = new System.Drawing.Size(476, 24);
			this.gstMsicCode_lci.Text = "Major Industry Code";
			this.gstMsicCode_lci.TextSize = new System.Drawing.Size(102, 13);
			// 
			// sstTariffCode_lci
			// 
			this.sstTariffCode_lci.Control = this.SSTTariffCodeLookupEdit;
			this.sstTariffCode_lci.CustomizationFormText = "SST Tariff Code";
			this.sstTariffCode_lci.Location = new System.Drawing.Point(0, 72);
			this.sstTariffCode_lci.Name = "sstTariffCode_lci";
			this.sstTariffCode_lci.Size = new System.Drawing.Size(476, 24);
			this.sstTariffCode_lci.Text = "SST Tariff Code";
			this.sstTariffCode_lci.TextSize = new System.Drawing.Size(102, 13);
			// 
			// ItemForDRCR
			// 
			this.ItemForDRCR.Control = this.DRCRRadioGroup;
			this.ItemForDRCR.CustomizationFormText = "DRCR";
			this.ItemForDRCR.Location = new System.Drawing.Point(0, 144);
			this.ItemForDRCR.MaxSize = new System.Drawing.Size(0, 29);
			this.ItemForDRCR.MinSize = new System.Drawing.Size(159, 29);
			this.ItemForDRCR.Name = "ItemForDRCR";
			this.ItemForDRCR.Size = new System.Drawing.Size(500, 29);
			this.ItemForDRCR.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.ItemForDRCR.Text = "DRCR";
			this.ItemForDRCR.TextSize = new System.Drawing.Size(102, 13);
			// 
			// ItemForAccountId
			// 
			this.ItemForAccountId.Control = this.AccountIdLookUpEdit;
			this.ItemForAccountId.CustomizationFormText = "Account Id";
			this.ItemForAccountId.Location = new System.Drawing.Point(0, 0);
			this.ItemForAccountId.Name = "ItemForAccountId";
			this.ItemForAccountId.Size = new System.Drawing.Size(500, 24);
			this.ItemForAccountId.Text = "Account Type";
			this.ItemForAccountId.TextSize = new System.Drawing.Size(102, 13);
			// 
			// ItemForParentId
			// 
			this.ItemForParentId.Control = this.SubAccountTextEdit;
			this.ItemForParentId.CustomizationFormText = "Parent Id";
			this.ItemForParentId.Location = new System.Drawing.Point(0, 24);
			this.ItemForParentId.Name = "ItemForParentId";
			this.ItemForParentId.Size = new System.Drawing.Size(369, 24);
			this.ItemForParentId.Text = "Sub GL Account of";
			this.ItemForParentId.TextSize = new System.Drawing.Size(102, 13);
			// 
			// ItemForDescription
			// 
			this.ItemForDescription.Control = this.DescriptionTextEdit;
			this.ItemForDescription.CustomizationFormText = "Description";
			this.ItemForDescription.Location = new System.Drawing.Point(0, 72);
			this.ItemForDescription.Name = "ItemForDescription";
			this.ItemForDescription.Size = new System.Drawing.Size(500, 24);
			this.ItemForDescription.Text = "Description";
			this.ItemForDescription.TextSize = new System.Drawing.Size(102, 13);
			// 
			// ItemForSpecialAccountId
			// 
			this.ItemForSpecialAccountId.Control = this.specialAccountId_le;
			this.ItemForSpecialAccountId.CustomizationFormText = "Special Account Id";
			this.ItemForSpecialAccountId.Location = new System.Drawing.Point(0, 173);
			this.ItemForSpecialAccountId.Name = "ItemForSpecialAccountId";
			this.ItemForSpecialAccountId.Size = new System.Drawing.Size(370, 24);
			this.ItemForSpecialAccountId.Text = "Special Account Type";
			this.ItemForSpecialAccountId.TextSize = new System.Drawing.Size(102, 13);
			// 
			// ItemForIsCreditCard
			// 
			this.ItemForIsCreditCard.Control = this.IsCreditCardCheckEdit;
			this.ItemForIsCreditCard.CustomizationFormText = "Is Credit Card";
			this.ItemForIsCreditCard.Location = new System.Drawing.Point(370, 173);
			this.ItemForIsCreditCard.MaxSize = new System.Drawing.Size(130, 23);
			this.ItemForIsCreditCard.MinSize = new System.Drawing.Size(130, 23);
			this.ItemForIsCreditCard.Name = "ItemForIsCreditCard";
			this.ItemForIsCreditCard.Size = new System.Drawing.Size(130, 24);
			this.ItemForIsCreditCard.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.ItemForIsCreditCard.Text = "Is Credit Card";
			this.ItemForIsCreditCard.TextSize = new System.Drawing.Size(0, 0);
			this.ItemForIsCreditCard.TextVisible = false;
			// 
			// ItemForGLAccountCode
			// 
			this.ItemForGLAccountCode.Control = this.GLAccountCodeTextEdit;
			this.ItemForGLAccountCode.CustomizationFormText = "GL Account Code";
			this.ItemForGLAccountCode.Location = new System.Drawing.Point(0, 48);
			this.ItemForGLAccountCode.Name = "ItemForGLAccountCode";
			this.ItemForGLAccountCode.Size = new System.Drawing.Size(500, 24);
			this.ItemForGLAccountCode.Text = "GL Account Code";
			this.ItemForGLAccountCode.TextSize = new System.Drawing.Size(102, 13);
			// 
			// LayoutItemForCurrencyLookUpEdit
			// 
			this.LayoutItemForCurrencyLookUpEdit.Control = this.CurrencyLookUpEditor;
			this.LayoutItemForCurrencyLookUpEdit.CustomizationFormText = "Currency";
			this.LayoutItemForCurrencyLookUpEdit.Location = new System.Drawing.Point(0, 120);
			this.LayoutItemForCurrencyLookUpEdit.Name = "LayoutItemForCurrencyLookUpEdit";
			this.LayoutItemForCurrencyLookUpEdit.Size = new System.Drawing.Size(250, 24);
			this.LayoutItemForCurrencyLookUpEdit.Text = "Currency";
			this.LayoutItemForCurrencyLookUpEdit.TextSize = new System.Drawing.Size(102, 13);
			// 
			// LayoutControlItemForRevaluationRequired
			// 
			this.LayoutControlItemForRevaluationRequired.Control = this.RevaluationRequiredCheckEdit;
			this.LayoutControlItemForRevaluationRequired.CustomizationFormText = "LayoutControlItemForRevaluationRequired";
			this.LayoutControlItemForRevaluationRequired.Location = new System.Drawing.Point(250, 120);
			this.LayoutControlItemForRevaluationRequired.Name = "LayoutControlItemForRevaluationRequired";
			this.LayoutControlItemForRevaluationRequired.Size = new System.Drawing.Size(250, 24);
			this.LayoutControlItemForRevaluationRequired.TextSize = new System.Drawing.Size(0, 0);
			this.LayoutControlItemForRevaluationRequired.TextVisible = false;
			// 
			// ItemForBankAccountNo
			// 
			this.ItemForBankAccountNo.Control = this.BankAccountTextEdit;
			this.ItemForBankAccountNo.CustomizationFormText = "Bank Account #";
			this.ItemForBankAccountNo.Location = new System.Drawing.Point(0, 221);
			this.ItemForBankAccountNo.Name = "ItemForBankAccountNo";
			this.ItemForBankAccountNo.Size = new System.Drawing.Size(500, 24);
			this.ItemForBankAccountNo.Text = "Bank Account #";
			this.ItemForBankAccountNo.TextSize = new System.Drawing.Size(102, 13);
			// 
			// ItemForIsActive
			// 
			this.ItemForIsActive.Control = this.IsActiveCheckEdit;
			this.ItemForIsActive.CustomizationFormText = "Is Active";
			this.ItemForIsActive.Location = new System.Drawing.Point(369, 24);
			this.ItemForIsActive.MaxSize = new System.Drawing.Size(131, 0);
			this.ItemForIsActive.MinSize = new System.Drawing.Size(131, 23);
			this.ItemForIsActive.Name = "ItemForIsActive";
			this.ItemForIsActive.Size = new System.Drawing.Size(131, 24);
			this.ItemForIsActive.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.ItemForIsActive.Text = "Is Active";
			this.ItemForIsActive.TextSize = new System.Drawing.Size(0, 0);
			this.ItemForIsActive.TextVisible = false;
			// 
			// atc_lcg
			// 
			this.atc_lcg.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.layoutControlItem14});
			this.atc_lcg.Location = new System.Drawing.Point(0, 386);
			this.atc_lcg.Name = "atc_lcg";
			this.atc_lcg.Size = new System.Drawing.Size(500, 69);
			this.atc_lcg.Text = "VAT ATC";
			// 
			// layoutControlItem14
			// 
			this.layoutControlItem14.Control = this.ATCLookupEdit;
			this.layoutControlItem14.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem14.Name = "layoutControlItem14";
			this.layoutControlItem14.Size = new System.Drawing.Size(476, 24);
			this.layoutControlItem14.Text = "ATC";
			this.layoutControlItem14.TextSize = new System.Drawing.Size(102, 13);
			// 
			// ItemForIncludeInCashFlowForecast
			// 
			this.ItemForIncludeInCashFlowForecast.Control = this.IncludeInCashFlowForecastAdvisorCheckEdit;
			this.ItemForIncludeInCashFlowForecast.Location = new System.Drawing.Point(250, 197);
			this.ItemForIncludeInCashFlowForecast.Name = "ItemForIncludeInCashFlowForecast";
			this.ItemForIncludeInCashFlowForecast.Size = new System.Drawing.Size(250, 24);
			this.ItemForIncludeInCashFlowForecast.TextSize = new System.Drawing.Size(0, 0);
			this.ItemForIncludeInCashFlowForecast.TextVisible = false;
			// 
			// emptySpaceItem2
			// 
			this.emptySpaceItem2.AllowHotTrack = false;
			this.emptySpaceItem2.Location = new System.Drawing.Point(0, 197);
			this.emptySpaceItem2.Name = "emptySpaceItem2";
			this.emptySpaceItem2.Size = new System.Drawing.Size(250, 24);
			this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
			// 
			// layoutControlGroup1
			// 
			this.layoutControlGroup1.CustomizationFormText = "Root";
			this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.layoutControlGroup1.GroupBordersVisible = false;
			this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.main_tab,
			this.simpleSeparator1});
			this.layoutControlGroup1.Name = "Root";
			this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.layoutControlGroup1.Size = new System.Drawing.Size(532, 444);
			this.layoutControlGroup1.TextVisible = false;
			// 
			// main_tab
			// 
			this.main_tab.CustomizationFormText = "tabbedControlGroup1";
			this.main_tab.Location = new System.Drawing.Point(0, 0);
			this.main_tab.Name = "main_tab";
			this.main_tab.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 2, 2);
			this.main_tab.SelectedTabPage = this.info_lcg;
			this.main_tab.ShowTabHeader = DevExpress.Utils.DefaultBoolean.True;
			this.main_tab.Size = new System.Drawing.Size(531, 444);
			this.main_tab.TabPages.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.info_lcg,
			this.attachments_lcg,
			this.notes_lcg,
			this.setting_lcg});
			// 
			// info_lcg
			// 
			this.info_lcg.CustomizationFormText = "Account Info";
			this.info_lcg.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.layoutControlItem1});
			this.info_lcg.Location = new System.Drawing.Point(0, 0);
			this.info_lcg.Name = "info_lcg";
			this.info_lcg.Size = new System.Drawing.Size(521, 411);
			this.info_lcg.Text = "Account Info";
			// 
			// layoutControlItem1
			// 
			this.layoutControlItem1.Control = this.accounts_dlc;
			this.layoutControlItem1.CustomizationFormText = "layoutControlItem1";
			this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem1.MinSize = new System.Drawing.Size(328, 335);
			this.layoutControlItem1.Name = "layoutControlItem1";
			this.layoutControlItem1.Size = new System.Drawing.Size(521, 411);
			this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem1.TextVisible = false;
			// 
			// attachments_lcg
			// 
			this.attachments_lcg.CustomizationFormText = "Attachments";
			this.attachments_lcg.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.layoutControlItem3});
			this.attachments_lcg.Location = new System.Drawing.Point(0, 0);
			this.attachments_lcg.Name = "attachments_lcg";
			this.attachments_lcg.Size = new System.Drawing.Size(521, 411);
			this.attachments_lcg.Text = "Attachments";
			// 
			// layoutControlItem3
			// 
			this.layoutControlItem3.Control = this.sysaVelAttachments;
			this.layoutControlItem3.CustomizationFormText = "layoutControlItem3";
			this.layoutControlItem3.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem3.Name = "layoutControlItem3";
			this.layoutControlItem3.Size = new System.Drawing.Size(521, 411);
			this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem3.TextVisible = false;
			// 
			// notes_lcg
			// 
			this.notes_lcg.CustomizationFormText = "layoutControlGroup3";
			this.notes_lcg.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.layoutControlItem2});
			this.notes_lcg.Location = new System.Drawing.Point(0, 0);
			this.notes_lcg.Name = "notes_lcg";
			this.notes_lcg.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 2, 2);
			this.notes_lcg.Size = new System.Drawing.Size(521, 411);
			this.notes_lcg.Text = "Notes";
			// 
			// layoutControlItem2
			// 
			this.layoutControlItem2.Control = this.sysaVelNotes1;
			this.layoutControlItem2.CustomizationFormText = "layoutControlItem2";
			this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem2.Name = "layoutControlItem2";
			this.layoutControlItem2.Size = new System.Drawing.Size(521, 411);
			this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem2.TextVisible = false;
			// 
			// setting_lcg
			// 
			this.setting_lcg.CustomizationFormText = "Settings";
			this.setting_lcg.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.layoutControlItem7,
			this.layoutControlItem9,
			this.layoutControlItem11,
			this.layoutControlItem12,
			this.layoutControlItem6,
			this.layoutControlItem5,
			this.layoutControlItem8,
			this.layoutControlItem10,
			this.layoutControlItem13,
			this.emptySpaceItem1,
			this.layoutControlItem4});
			this.setting_lcg.Location = new System.Drawing.Point(0, 0);
			this.setting_lcg.Name = "setting_lcg";
			this.setting_lcg.Size = new System.Drawing.Size(521, 411);
			this.setting_lcg.Text = "Settings";
			// 
			// layoutControlItem7
			// 
			this.layoutControlItem7.Control = this.sysaVelUseOwnOR;
			this.layoutControlItem7.CustomizationFormText = "layoutControlItem7";
			this.layoutControlItem7.Location = new System.Drawing.Point(0, 120);
			this.layoutControlItem7.Name = "layoutControlItem7";
			this.layoutControlItem7.Size = new System.Drawing.Size(511, 24);
			this.layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem7.TextVisible = false;
			// 
			// layoutControlItem9
			// 
			this.layoutControlItem9.Control = this.sysaVelUseOwnPV;
			this.layoutControlItem9.CustomizationFormText = "Use Own PV";
			this.layoutControlItem9.Location = new System.Drawing.Point(0, 168);
			this.layoutControlItem9.Name = "layoutControlItem9";
			this.layoutControlItem9.Size = new System.Drawing.Size(511, 24);
			this.layoutControlItem9.Text = "Use Own PV";
			this.layoutControlItem9.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem9.TextVisible = false;
			// 
			// layoutControlItem11
			// 
			this.layoutControlItem11.Control = this.txtoverdraft;
			this.layoutControlItem11.CustomizationFormText = "Overdraft Limit";
			this.layoutControlItem11.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem11.Name = "layoutControlItem11";
			this.layoutControlItem11.Size = new System.Drawing.Size(511, 24);
			this.layoutControlItem11.Text = "Overdraft Limit";
			this.layoutControlItem11.TextSize = new System.Drawing.Size(81, 13);
			// 
			// layoutControlItem12
			// 
			this.layoutControlItem12.Control = this.chargeacc_le;
			this.layoutControlItem12.CustomizationFormText = "Bank Charge Acc";
			this.layoutControlItem12.Location = new System.Drawing.Point(0, 24);
			this.layoutControlItem12.Name = "layoutControlItem12";
			this.layoutControlItem12.Size = new System.Drawing.Size(511, 24);
			this.layoutControlItem12.Text = "Bank Charge Acc";
			this.layoutControlItem12.TextSize = new System.Drawing.Size(81, 13);
			// 
			// layoutControlItem6
			// 
			this.layoutControlItem6.Control = this.formatCheque_le;
			this.layoutControlItem6.CustomizationFormText = "Format";
			this.layoutControlItem6.Location = new System.Drawing.Point(0, 96);
			this.layoutControlItem6.Name = "layoutControlItem6";
			this.layoutControlItem6.Size = new System.Drawing.Size(511, 24);
			this.layoutControlItem6.Text = "Format";
			this.layoutControlItem6.TextSize = new System.Drawing.Size(81, 13);
			// 
			// layoutControlItem5
			// 
			this.layoutControlItem5.Control = this.sysaVelChequeAutoNo;
			this.layoutControlItem5.CustomizationFormText = "layoutControlItem5";
			this.layoutControlItem5.Location = new System.Drawing.Point(0, 72);
			this.layoutControlItem5.Name = "layoutControlItem5";
			this.layoutControlItem5.Size = new System.Drawing.Size(267, 24);
			this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem5.TextVisible = false;
			// 
			// layoutControlItem8
			// 
			this.layoutControlItem8.Control = this.formatOR_le;
			this.layoutControlItem8.CustomizationFormText = "Format";
			this.layoutControlItem8.Location = new System.Drawing.Point(0, 144);
			this.layoutControlItem8.Name = "layoutControlItem8";
			this.layoutControlItem8.Size = new System.Drawing.Size(511, 24);
			this.layoutControlItem8.Text = "Format";
			this.layoutControlItem8.TextSize = new System.Drawing.Size(81, 13);
			// 
			// layoutControlItem10
			// 
			this.layoutControlItem10.Control = this.formatPV_le;
			this.layoutControlItem10.CustomizationFormText = "Format";
			this.layoutControlItem10.Location = new System.Drawing.Point(0, 192);
			this.layoutControlItem10.Name = "layoutControlItem10";
			this.layoutControlItem10.Size = new System.Drawing.Size(511, 219);
			this.layoutControlItem10.Text = "Format";
			this.layoutControlItem10.TextSize = new System.Drawing.Size(81, 13);
			// 
			// layoutControlItem13
			// 
			this.layoutControlItem13.Control = this.sysaVelAllowEditChequeAutoNo;
			this.layoutControlItem13.CustomizationFormText = "layoutControlItem13";
			this.layoutControlItem13.Location = new System.Drawing.Point(267, 72);
			this.layoutControlItem13.Name = "layoutControlItem13";
			this.layoutControlItem13.Size = new System.Drawing.Size(244, 24);
			this.layoutControlItem13.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem13.TextVisible = false;
			// 
			// emptySpaceItem1
			// 
			this.emptySpaceItem1.AllowHotTrack = false;
			this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
			this.emptySpaceItem1.Location = new System.Drawing.Point(511, 0);
			this.emptySpaceItem1.Name = "emptySpaceItem1";
			this.emptySpaceItem1.Size = new System.Drawing.Size(10, 411);
			this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
			// 
			// layoutControlItem4
			// 
			this.layoutControlItem4.Control = this.bankChargeTextEdit;
			this.layoutControlItem4.Location = new System.Drawing.Point(0, 48);
			this.layoutControlItem4.Name = "layoutControlItem4";
			this.layoutControlItem4.Size = new System.Drawing.Size(511, 24);
			this.layoutControlItem4.Text = "Bank Charge";
			this.layoutControlItem4.TextSize = new System.Drawing.Size(81, 13);
			// 
			// simpleSeparator1
			// 
			this.simpleSeparator1.AllowHotTrack = false;
			this.simpleSeparator1.CustomizationFormText = "simpleSeparator1";
			this.simpleSeparator1.Location = new System.Drawing.Point(531, 0);
			this.simpleSeparator1.Name = "simpleSeparator1";
			this.simpleSeparator1.Size = new System.Drawing.Size(1, 444);
			// 
			// panelControl1
			// 
			this.panelControl1.Controls.Add(this.layoutControl1);
			this.panelControl1.Controls.Add(this.navBar);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(636, 448);
			this.panelControl1.TabIndex = 19;
			// 
			// navBar
			// 
			this.navBar.ContainerId = null;
			this.navBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.navBar.DockParent = this.navBar;
			this.navBar.Location = new System.Drawing.Point(534, 2);
			this.navBar.Margin = new System.Windows.Forms.Padding(4);
			this.navBar.MaximumSize = new System.Drawing.Size(150, 0);
			this.navBar.Name = "navBar";
			this.navBar.Size = new System.Drawing.Size(100, 444);
			this.navBar.TabIndex = 18;
			// 
			// Description2TextEdit
			// 
			this.Description2TextEdit.Location = new System.Drawing.Point(111, 73);
			this.Description2TextEdit.Name = "Description2TextEdit";
			this.Description2TextEdit.Size = new System.Drawing.Size(387, 20);
			this.Description2TextEdit.StyleController = this.accounts_dlc;
			this.Description2TextEdit.TabIndex = 27;
			// 
			// ItemForDescription2
			// 
			this.ItemForDescription2.Control = this.Description2TextEdit;
			this.ItemForDescription2.Location = new System.Drawing.Point(109, 96);
			this.ItemForDescription2.Name = "ItemForDescription2";
			this.ItemForDescription2.Size = new System.Drawing.Size(391, 24);
			this.ItemForDescription2.Text = "Description 2";
			this.ItemForDescription2.TextSize = new System.Drawing.Size(0, 0);
			this.ItemForDescription2.TextVisible = false;
			// 
			// emptySpaceItem3
			// 
			this.emptySpaceItem3.AllowHotTrack = false;
			this.emptySpaceItem3.Location = new System.Drawing.Point(0, 96);
			this.emptySpaceItem3.Name = "emptySpaceItem3";
			this.emptySpaceItem3.Size = new System.Drawing.Size(109, 24);
			this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
			// 
			// GLAccountEdit
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(636, 448);
			this.Controls.Add(this.panelControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.Name = "GLAccountEdit";
			this.Text = "Account Entry";
			this.Load += new System.EventHandler(this.AccountEntry_Load);
			((System.ComponentModel.ISupportInitialize)(this.largeImages)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.smallImages)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
			this.layoutControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.bankChargeTextEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sysaVelAllowEditChequeAutoNo.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sysaVelChequeAutoNo.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chargeacc_le.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtoverdraft.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.formatPV_le.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sysaVelUseOwnPV.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.formatOR_le.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sysaVelUseOwnOR.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.formatCheque_le.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.accounts_dlc)).EndInit();
			this.accounts_dlc.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.IncludeInCashFlowForecastAdvisorCheckEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ATCLookupEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GSTMSICCodeTextEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BankAccountTextEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.OutputTaxLookupEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.InputTaxLookupEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.SSTTariffCodeLookupEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.RevaluationRequiredCheckEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CurrencyLookUpEditor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GLAccountCodeTextEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.AccountIdLookUpEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.specialAccountId_le.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DescriptionTextEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.SubAccountTextEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LevelNoSpinEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DRCRRadioGroup.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.IsCreditCardCheckEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CostCenterIdLookUpEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GSTGroupRadioGroup.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GSTIdLookUpEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CurrencyIdLookUpEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.IsRevaluationCheckEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.IsActiveCheckEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForLevelNo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForCostCenterId)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForIsRevaluation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForGSTId)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForCurrencyId)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForGSTGroup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gst_lcg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem15)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gstMsicCode_lci)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sstTariffCode_lci)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForDRCR)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForAccountId)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForParentId)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForDescription)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForSpecialAccountId)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForIsCreditCard)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForGLAccountCode)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemForCurrencyLookUpEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutControlItemForRevaluationRequired)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForBankAccountNo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForIsActive)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.atc_lcg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem14)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForIncludeInCashFlowForecast)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.main_tab)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.info_lcg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.attachments_lcg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.notes_lcg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.setting_lcg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.simpleSeparator1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.Description2TextEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ItemForDescription2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private DevExpress.XtraLayout.LayoutControl layoutControl1;
		private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
		private DevExpress.XtraLayout.TabbedControlGroup main_tab;
		private DevExpress.XtraLayout.LayoutControlGroup attachments_lcg;
		private DevExpress.XtraLayout.LayoutControlGroup info_lcg;
		private DevExpress.XtraDataLayout.DataLayoutControl accounts_dlc;
		private DevExpress.XtraEditors.TextEdit GLAccountCodeTextEdit;
		private DevExpress.XtraEditors.LookUpEdit AccountIdLookUpEdit;
		private DevExpress.XtraEditors.LookUpEdit specialAccountId_le;
		private DevExpress.XtraEditors.TextEdit DescriptionTextEdit;
		private DevExpress.XtraEditors.TextEdit SubAccountTextEdit;
		private DevExpress.XtraEditors.SpinEdit LevelNoSpinEdit;
		private DevExpress.XtraEditors.RadioGroup DRCRRadioGroup;
		private DevExpress.XtraEditors.CheckEdit IsCreditCardCheckEdit;
		private DevExpress.XtraEditors.LookUpEdit CostCenterIdLookUpEdit;
		private DevExpress.XtraEditors.RadioGroup GSTGroupRadioGroup;
		private DevExpress.XtraEditors.LookUpEdit GSTIdLookUpEdit;
		private DevExpress.XtraEditors.LookUpEdit CurrencyIdLookUpEdit;
		private DevExpress.XtraEditors.CheckEdit IsRevaluationCheckEdit;
		private DevExpress.XtraEditors.CheckEdit IsActiveCheckEdit;
		private DevExpress.XtraLayout.LayoutControlItem ItemForLevelNo;
		private DevExpress.XtraLayout.LayoutControlItem ItemForCostCenterId;
		private DevExpress.XtraLayout.LayoutControlItem ItemForIsRevaluation;
		private DevExpress.XtraLayout.LayoutControlItem ItemForid;
		private DevExpress.XtraLayout.LayoutControlItem ItemForGSTId;
		private DevExpress.XtraLayout.LayoutControlItem ItemForCurrencyId;
		private DevExpress.XtraLayout.LayoutControlItem ItemForGSTGroup;
		private DevExpress.XtraLayout.LayoutControlGroup Root;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
		private DevExpress.XtraLayout.LayoutControlGroup notes_lcg;
		private SYSAVEL.ERP.Win.UserControls.SysaVelAttachments sysaVelAttachments;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
		private DevExpress.Utils.ImageCollection largeImages;
		private DevExpress.Utils.ImageCollection smallImages;
		private SYSAVEL.ERP.Win.UserControls.SysaVelNotes sysaVelNotes1;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
		private SYSAVEL.ERP.Win.UserControls.GenericNavBar navBar;
		private DevExpress.XtraLayout.LayoutControlGroup setting_lcg;
		private SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit formatPV_le;
		private DevExpress.XtraEditors.CheckEdit sysaVelUseOwnPV;
		private SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit formatOR_le;
		private DevExpress.XtraEditors.CheckEdit sysaVelUseOwnOR;
		private SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit formatCheque_le;
		private DevExpress.XtraEditors.CheckEdit sysaVelChequeAutoNo;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
		private DevExpress.XtraEditors.TextEdit txtoverdraft;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
		private SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit chargeacc_le;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
		private DevExpress.XtraEditors.CheckEdit sysaVelAllowEditChequeAutoNo;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem13;
		private SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit CurrencyLookUpEditor;
		private DevExpress.XtraEditors.CheckEdit RevaluationRequiredCheckEdit;
		private SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit OutputTaxLookupEdit;
		private SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit InputTaxLookupEdit;
		private SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit SSTTariffCodeLookupEdit;
		private DevExpress.XtraLayout.LayoutControlGroup gst_lcg;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem15;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem16;
		private DevExpress.XtraEditors.TextEdit BankAccountTextEdit;
		private DevExpress.XtraLayout.SimpleSeparator simpleSeparator1;
		private DevExpress.XtraLayout.LayoutControlItem ItemForDRCR;
		private DevExpress.XtraLayout.LayoutControlItem ItemForAccountId;
		private DevExpress.XtraLayout.LayoutControlItem ItemForParentId;
		private DevExpress.XtraLayout.LayoutControlItem ItemForDescription;
		private DevExpress.XtraLayout.LayoutControlItem ItemForSpecialAccountId;
		private DevExpress.XtraLayout.LayoutControlItem ItemForIsCreditCard;
		private DevExpress.XtraLayout.LayoutControlItem ItemForIsActive;
		private DevExpress.XtraLayout.LayoutControlItem ItemForGLAccountCode;
		private DevExpress.XtraLayout.LayoutControlItem LayoutItemForCurrencyLookUpEdit;
		private DevExpress.XtraLayout.LayoutControlItem LayoutControlItemForRevaluationRequired;
		private DevExpress.XtraLayout.LayoutControlItem ItemForBankAccountNo;
		private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
		private DevExpress.XtraEditors.PanelControl panelControl1;
		private DevExpress.XtraEditors.TextEdit GSTMSICCodeTextEdit;
		private DevExpress.XtraLayout.LayoutControlItem gstMsicCode_lci;
		private DevExpress.XtraLayout.LayoutControlItem sstTariffCode_lci;
		private DevExpress.XtraEditors.TextEdit bankChargeTextEdit;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
		private SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit ATCLookupEdit;
		private DevExpress.XtraLayout.LayoutControlGroup atc_lcg;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem14;
		private DevExpress.XtraEditors.CheckEdit IncludeInCashFlowForecastAdvisorCheckEdit;
		private DevExpress.XtraLayout.LayoutControlItem ItemForIncludeInCashFlowForecast;
		private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
		private DevExpress.XtraEditors.TextEdit Description2TextEdit;
		private DevExpress.XtraLayout.LayoutControlItem ItemForDescription2;
		private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
	}
}
