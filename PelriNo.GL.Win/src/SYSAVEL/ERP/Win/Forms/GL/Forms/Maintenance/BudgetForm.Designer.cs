using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList;
using System.Windows.Forms;

namespace SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance
{
    partial class BudgetForm
    {
        private System.ComponentModel.IContainer components = null;
        private SpinEdit year_se;
        private ImageList imageList1;
        private LayoutControl layoutControl2;
        private LayoutControlGroup layoutControlGroup3;
        private LayoutControlItem layoutControlItem2;
        private Panel panel1;
        private SYSAVEL.ERP.Win.UserControls.GenericNavBar navBar;
        private Panel panel2;
        private SYSAVEL.ERP.Win.UserControls.FormBanner formBanner1;
        private LayoutControl layoutControl1;
        private GLAccountTreeList glAccountTreeList1;
        private LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.SimpleSeparator simpleSeparator1;
        private LayoutControlItem layoutControlItem1;
        private LayoutControlGroup features_lcg;
        private EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarSubItem IO_bsi;
        private DevExpress.XtraBars.BarSubItem export_bsi;
        private DevExpress.XtraBars.BarButtonItem exportXml_bbi;
        private DevExpress.XtraBars.BarButtonItem exportExcel_bbi;
        private DevExpress.XtraBars.BarSubItem import_bsi;
        private DevExpress.XtraBars.BarButtonItem importXml_bbi;
        private DevExpress.XtraBars.BarButtonItem importExcel_bbi;
        private DevExpress.XtraBars.BarButtonItem expandNode_bbi;
        private DevExpress.XtraBars.BarButtonItem expandTree_bbi;
        private DevExpress.XtraBars.BarButtonItem collapseNode_bbi;
        private DevExpress.XtraBars.BarButtonItem collapseTree_bbi;
        private DevExpress.XtraBars.PopupMenu popupMenu1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BudgetForm));
            this.year_se = new DevExpress.XtraEditors.SpinEdit();
            this.layoutControl2 = new DevExpress.XtraLayout.LayoutControl();
            this.layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.navBar = new SYSAVEL.ERP.Win.UserControls.GenericNavBar();
            this.panel2 = new System.Windows.Forms.Panel();
            this.formBanner1 = new SYSAVEL.ERP.Win.UserControls.FormBanner();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.glAccountTreeList1 = new GLAccountTreeList();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.simpleSeparator1 = new DevExpress.XtraLayout.SimpleSeparator();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.features_lcg = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.IO_bsi = new DevExpress.XtraBars.BarSubItem();
            this.export_bsi = new DevExpress.XtraBars.BarSubItem();
            this.exportXml_bbi = new DevExpress.XtraBars.BarButtonItem();
            this.exportExcel_bbi = new DevExpress.XtraBars.BarButtonItem();
            this.import_bsi = new DevExpress.XtraBars.BarSubItem();
            this.importXml_bbi = new DevExpress.XtraBars.BarButtonItem();
            this.importExcel_bbi = new DevExpress.XtraBars.BarButtonItem();
            this.expandNode_bbi = new DevExpress.XtraBars.BarButtonItem();
            this.expandTree_bbi = new DevExpress.XtraBars.BarButtonItem();
            this.collapseNode_bbi = new DevExpress.XtraBars.BarButtonItem();
            this.collapseTree_bbi = new DevExpress.XtraBars.BarButtonItem();
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.year_se.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).BeginInit();
            this.layoutControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleSeparator1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.features_lcg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            this.SuspendLayout();
            // 
            // year_se
            // 
            this.year_se.EditValue = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.year_se.Location = new System.Drawing.Point(61, 12);
            this.year_se.Name = "year_se";
            this.year_se.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.year_se.Properties.Mask.EditMask = "0000";
            this.year_se.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.year_se.Properties.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.year_se.Properties.MinValue = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.year_se.Size = new System.Drawing.Size(65, 20);
            this.year_se.StyleController = this.layoutControl2;
            this.year_se.TabIndex = 6;
            // 
            // layoutControl2
            // 
            this.layoutControl2.Controls.Add(this.year_se);
            this.layoutControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.layoutControl2.Location = new System.Drawing.Point(0, 0);
            this.layoutControl2.Name = "layoutControl2";
            this.layoutControl2.Root = this.layoutControlGroup3;
            this.layoutControl2.Size = new System.Drawing.Size(138, 45);
            this.layoutControl2.TabIndex = 0;
            this.layoutControl2.Text = "layoutControl2";
            // 
            // layoutControlGroup3
            // 
            this.layoutControlGroup3.CustomizationFormText = "layoutControlGroup3";
            this.layoutControlGroup3.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup3.GroupBordersVisible = false;
            this.layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2});
            this.layoutControlGroup3.Name = "layoutControlGroup3";
            this.layoutControlGroup3.Size = new System.Drawing.Size(138, 45);
            this.layoutControlGroup3.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.year_se;
            this.layoutControlItem2.CustomizationFormText = "Year";
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(118, 25);
            this.layoutControlItem2.Text = "Year        ";
            this.layoutControlItem2.TextSize = new System.Drawing.Size(46, 13);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "secret-book-icon.png");
            this.imageList1.Images.SetKeyName(1, "pages-brown-icon (1).png");
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.navBar);
            this.panel1.Controls.Add(this.layoutControl2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(968, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(138, 562);
            this.panel1.TabIndex = 1;
            // 
            // navBar
            // 
            this.navBar.ContainerId = null;
            this.navBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.navBar.DockParent = this.navBar;
            this.navBar.Location = new System.Drawing.Point(0, 45);
            this.navBar.Name = "navBar";
            this.navBar.Size = new System.Drawing.Size(138, 517);
            this.navBar.TabIndex = 17;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.formBanner1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(968, 60);
            this.panel2.TabIndex = 9;
            // 
            // formBanner1
            // 
            this.formBanner1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.formBanner1.Location = new System.Drawing.Point(0, 0);
            this.formBanner1.MaximumSize = new System.Drawing.Size(1000, 70);
            this.formBanner1.MinimumSize = new System.Drawing.Size(300, 70);
            this.formBanner1.Name = "formBanner1";
            this.formBanner1.Size = new System.Drawing.Size(968, 70);
            this.formBanner1.TabIndex = 0;
            // 
            // layoutControl1
            // 
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.glAccountTreeList1);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 60);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(801, 242, 250, 350);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(968, 502);
            this.layoutControl1.TabIndex = 10;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // glAccountTreeList1
            // 
            this.glAccountTreeList1.Location = new System.Drawing.Point(12, 98);
            this.glAccountTreeList1.Name = "glAccountTreeList1";
            this.glAccountTreeList1.Size = new System.Drawing.Size(943, 392);
            this.glAccountTreeList1.TabIndex = 17;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.simpleSeparator1,
            this.layoutControlItem1,
            this.features_lcg});
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(968, 502);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // simpleSeparator1
            // 
            this.simpleSeparator1.AllowHotTrack = false;
            this.simpleSeparator1.CustomizationFormText = "simpleSeparator1";
            this.simpleSeparator1.Location = new System.Drawing.Point(947, 0);
            this.simpleSeparator1.Name = "simpleSeparator1";
            this.simpleSeparator1.Size = new System.Drawing.Size(1, 482);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.glAccountTreeList1;
            this.layoutControlItem1.CustomizationFormText = "layoutControlItem1";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 86);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(947, 396);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // features_lcg
            // 
            this.features_lcg.CustomizationFormText = "layoutControlGroup4";
            this.features_lcg.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem1});
            this.features_lcg.Location = new System.Drawing.Point(0, 0);
            this.features_lcg.Name = "features_lcg";
            this.features_lcg.Size = new System.Drawing.Size(947, 86);
            this.features_lcg.Text = "Filters";
            this.features_lcg.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 0);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(923, 41);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.IO_bsi,
            this.expandNode_bbi,
            this.expandTree_bbi,
            this.collapseNode_bbi,
            this.collapseTree_bbi});
            this.barManager1.MaxItemId = 7;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 60);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(968, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 562);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(968, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 60);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 502);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(968, 60);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 502);
            // 
            // IO_bsi
            // 
            this.IO_bsi.Caption = "IO";
            this.IO_bsi.Id = 0;
            this.IO_bsi.Name = "IO_bsi";
            this.IO_bsi.AddItems(new DevExpress.XtraBars.BarItem[] {
            this.export_bsi,
            this.import_bsi});
            // 
            // export_bsi
            // 
            this.export_bsi.Caption = "Export";
            this.export_bsi.Id = 0;
            this.export_bsi.Name = "export_bbi";
            this.export_bsi.AddItems(new DevExpress.XtraBars.BarItem[] {
            this.exportXml_bbi,
            this.exportExcel_bbi});
            // 
            // exportXml_bbi
            // 
            this.exportXml_bbi.Caption = "to Xml";
            this.exportXml_bbi.Id = 0;
            this.exportXml_bbi.Name = "exportXml_bbi";
            // 
            // exportExcel_bbi
            // 
            this.exportExcel_bbi.Caption = "to Excel";
            this.exportExcel_bbi.Id = 1;
            this.exportExcel_bbi.Name = "exportExcel_bbi";
            // 
            // import_bsi
            // 
            this.import_bsi.Caption = "Import";
            this.import_bsi.Id = 1;
            this.import_bsi.Name = "import_bbi";
            this.import_bsi.AddItems(new DevExpress.XtraBars.BarItem[] {
            this.importXml_bbi,
            this.importExcel_bbi});
            // 
            // importXml_bbi
            // 
            this.importXml_bbi.Caption = "from Xml";
            this.importXml_bbi.Id = 0;
            this.importXml_bbi.Name = "importXml_bbi";
            // 
            // importExcel_bbi
            // 
            this.importExcel_bbi.Caption = "from Excel";
            this.importExcel_bbi.Id = 1;
            this.importExcel_bbi.Name = "importExcel_bbi";
            // 
            // expandNode_bbi
            // 
            this.expandNode_bbi.Caption = "Expand Node";
            this.expandNode_bbi.GroupIndex = 1;
            this.expandNode_bbi.Id = 3;
            this.expandNode_bbi.Name = "expandNode_bbi";
            // 
            // expandTree_bbi
            // 
            this.expandTree_bbi.Caption = "Expand All";
            this.expandTree_bbi.GroupIndex = 1;
            this.expandTree_bbi.Id = 4;
            this.expandTree_bbi.Name = "expandTree_bbi";
            // 
            // collapseNode_bbi
            // 
            this.collapseNode_bbi.Caption = "Collapse Node";
            this.collapseNode_bbi.GroupIndex = 2;
            this.collapseNode_bbi.Id = 5;
            this.collapseNode_bbi.Name = "collapseNode_bbi";
            // 
            // collapseTree_bbi
            // 
            this.collapseTree_bbi.Caption = "Collapse All";
            this.collapseTree_bbi.GroupIndex = 2;
            this.collapseTree_bbi.Id = 6;
            this.collapseTree_bbi.Name = "collapseTree_bbi";
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.IO_bsi),
            new DevExpress.XtraBars.LinkPersistInfo(this.expandNode_bbi, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.collapseNode_bbi),
            new DevExpress.XtraBars.LinkPersistInfo(this.expandTree_bbi, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.collapseTree_bbi)});
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            // 
            // BudgetForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1106, 562);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Controls.Add(this.layoutControl1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "BudgetForm";
            this.Text = "Budget Maintenance";
            ((System.ComponentModel.ISupportInitialize)(this.year_se.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).EndInit();
            this.layoutControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleSeparator1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.features_lcg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
