#region Using Directives
using System;
using System.ComponentModel;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using System.Linq.Expressions;
using DevExpress.XtraEditors.Repository;

#endregion

namespace SYSAVEL.ERP.Win.Forms.GL {
    partial class OpeningBalance {

        private IContainer components = null;
        
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpeningBalance));
            this.largeImages = new DevExpress.Utils.ImageCollection(this.components);
            this.smallImages = new DevExpress.Utils.ImageCollection(this.components);
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.glAccountTreeList1 = new SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance.GLAccountTreeList();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.features_lcg = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.financialPeriodCheck_lci = new DevExpress.XtraLayout.LayoutControlItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.formBanner1 = new SYSAVEL.ERP.Win.UserControls.FormBanner();
            this.layoutControl2 = new DevExpress.XtraLayout.LayoutControl();
            this.opening_de = new DevExpress.XtraEditors.DateEdit();
            this.navBar = new SYSAVEL.ERP.Win.UserControls.GenericNavBar();
            this.layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.largeImages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smallImages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.features_lcg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.financialPeriodCheck_lci)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).BeginInit();
            this.layoutControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.opening_de.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.opening_de.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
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
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.labelControl1);
            this.layoutControl1.Controls.Add(this.glAccountTreeList1);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 60);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(682, 414, 596, 422);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(821, 502);
            this.layoutControl1.TabIndex = 10;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.ForeColor = System.Drawing.Color.Blue;
            this.labelControl1.Location = new System.Drawing.Point(2, 54);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(490, 13);
            this.labelControl1.StyleController = this.layoutControl1;
            this.labelControl1.TabIndex = 5;
            this.labelControl1.Text = "** P&&L Account in Opening Balance is READ ONLY. If the Cut Off Date is same as Fi" +
    "nancial Start Date.";
            // 
            // glAccountTreeList1
            // 
            this.glAccountTreeList1.Location = new System.Drawing.Point(2, 71);
            this.glAccountTreeList1.Name = "glAccountTreeList1";

            this.glAccountTreeList1.Size = new System.Drawing.Size(817, 429);
            this.glAccountTreeList1.TabIndex = 4;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.features_lcg,
            this.financialPeriodCheck_lci});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(821, 502);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.glAccountTreeList1;
            this.layoutControlItem2.CustomizationFormText = "layoutControlItem2";
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 69);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(821, 433);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // features_lcg
            // 
            this.features_lcg.CustomizationFormText = "Filters";
            this.features_lcg.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem1});
            this.features_lcg.Location = new System.Drawing.Point(0, 0);
            this.features_lcg.Name = "features_lcg";
            this.features_lcg.Size = new System.Drawing.Size(821, 52);
            this.features_lcg.Text = "Filters";
            this.features_lcg.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 0);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(797, 10);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // financialPeriodCheck_lci
            // 
            this.financialPeriodCheck_lci.Control = this.labelControl1;
            this.financialPeriodCheck_lci.Location = new System.Drawing.Point(0, 52);
            this.financialPeriodCheck_lci.Name = "financialPeriodCheck_lci";
            this.financialPeriodCheck_lci.Size = new System.Drawing.Size(821, 17);
            this.financialPeriodCheck_lci.TextSize = new System.Drawing.Size(0, 0);
            this.financialPeriodCheck_lci.TextVisible = false;
            this.financialPeriodCheck_lci.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.formBanner1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(821, 60);
            this.panel1.TabIndex = 8;
            // 
            // formBanner1
            // 
            this.formBanner1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.formBanner1.Location = new System.Drawing.Point(0, 0);
            this.formBanner1.MaximumSize = new System.Drawing.Size(1000, 70);
            this.formBanner1.MinimumSize = new System.Drawing.Size(300, 70);
            this.formBanner1.Name = "formBanner1";
            this.formBanner1.Size = new System.Drawing.Size(821, 70);
            this.formBanner1.TabIndex = 0;
            // 
            // layoutControl2
            // 
            this.layoutControl2.Controls.Add(this.opening_de);
            this.layoutControl2.Controls.Add(this.navBar);
            this.layoutControl2.Dock = System.Windows.Forms.DockStyle.Right;
            this.layoutControl2.Location = new System.Drawing.Point(821, 0);
            this.layoutControl2.Name = "layoutControl2";
            this.layoutControl2.Root = this.layoutControlGroup3;
            this.layoutControl2.Size = new System.Drawing.Size(187, 562);
            this.layoutControl2.TabIndex = 2;
            this.layoutControl2.Text = "layoutControl2";
            // 
            // opening_de
            // 
            this.opening_de.EditValue = null;
            this.opening_de.Enabled = false;
            this.opening_de.Location = new System.Drawing.Point(12, 28);
            this.opening_de.Name = "opening_de";
            this.opening_de.Properties.AllowFocused = false;
            this.opening_de.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.opening_de.Properties.ReadOnly = true;
            this.opening_de.Size = new System.Drawing.Size(163, 20);
            this.opening_de.StyleController = this.layoutControl2;
            this.opening_de.TabIndex = 8;
            this.opening_de.KeyDown += new System.Windows.Forms.KeyEventHandler(this.opening_de_KeyDown);
            // 
            // navBar
            // 
            this.navBar.ContainerId = null;
            this.navBar.DockParent = this.navBar;
            this.navBar.Location = new System.Drawing.Point(12, 52);
            this.navBar.Name = "navBar";
            this.navBar.Size = new System.Drawing.Size(163, 498);
            this.navBar.TabIndex = 9;
            // 
            // layoutControlGroup3
            // 
            this.layoutControlGroup3.CustomizationFormText = "layoutControlGroup3";
            this.layoutControlGroup3.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.layoutControlGroup3.GroupBordersVisible = false;
            this.layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem5,
            this.layoutControlItem1});
            this.layoutControlGroup3.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup3.Name = "layoutControlGroup3";
            this.layoutControlGroup3.Size = new System.Drawing.Size(187, 562);
            this.layoutControlGroup3.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.navBar;
            this.layoutControlItem5.CustomizationFormText = "layoutControlItem5";
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 40);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(167, 502);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.opening_de;
            this.layoutControlItem1.CustomizationFormText = "Opening Balance Date";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(167, 40);
            this.layoutControlItem1.Text = "Closing Balance Date";
            this.layoutControlItem1.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(100, 13);
            // 
            // OpeningBalance
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 562);
            this.Controls.Add(this.layoutControl1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.layoutControl2);
            this.Name = "OpeningBalance";
            this.Text = "Opening Balance";
            this.Load += new System.EventHandler(this.OpeningBalance_Load);
            ((System.ComponentModel.ISupportInitialize)(this.largeImages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smallImages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.features_lcg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.financialPeriodCheck_lci)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).EndInit();
            this.layoutControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.opening_de.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.opening_de.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.Utils.ImageCollection largeImages;
        private DevExpress.Utils.ImageCollection smallImages;
        private SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance.GLAccountTreeList glAccountTreeList1;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colCurrencyRate;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colCreditForeign;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colDebitForeign;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colCredit;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colDebit;
        private DateEdit opening_de;
        private DevExpress.XtraLayout.LayoutControl layoutControl2;
        private SYSAVEL.ERP.Win.UserControls.GenericNavBar navBar;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private System.Windows.Forms.Panel panel1;
        private SYSAVEL.ERP.Win.UserControls.FormBanner formBanner1;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlGroup features_lcg;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private LabelControl labelControl1;
        private DevExpress.XtraLayout.LayoutControlItem financialPeriodCheck_lci;

        #endregion
    }
}
