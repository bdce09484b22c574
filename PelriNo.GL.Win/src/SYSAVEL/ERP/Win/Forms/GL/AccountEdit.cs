/*
 * Edits one AccountType record in a dialog that shows its code and description. The constructor
 * stores the record key and wires the Save and Close buttons on the navigation bar. The record
 * itself is loaded only in OnLoad, inside a private UnitOfWork, so changes stay isolated until
 * Save commits them. Save copies the editor texts back onto the loaded object and then commits.
 * The UnitOfWork lives as long as the form and is released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Xpo;
using SYSAVEL.ERP.Win.UserControls;
using SYSAVEL.ERP.Win;
using PelriNo.BO.GL;
using SYSAVEL.ERP.BusinessObjects;
using SYSAVEL.ERP.Win.Forms;
using SYSAVEL.ERP.Sys.Utils.Interfaces;
using SYSAVEL.ERP.Sys.Utils;

namespace SYSAVEL.ERP.Win.Forms.GL
{
	/// <summary>
	/// A modal edit form whose result is DialogResult.OK only after a successful commit; any
	/// failure leaves it open with an error message.
	/// </summary>
	public class AccountEdit : SysaVelBaseForm
	{

        #region Fields

        /// <summary>
        /// The type's object identifier.
        /// </summary>
        private Guid _Key;

        /// <summary>
        /// The current type.
        /// </summary>
        private AccountType _AccountType;

        /// <summary>
        /// This object represents and isolated window (session in XPO) that 
        /// allows to isolate the changes made by the end-user and then submit 
        /// them. This will allow to rollback changes faster because we basically
        /// just submit and write values to the object in this window 
        /// </summary>
        private UnitOfWork _UOW = null;

        

        #region Form Controls
        /// <summary>
        /// My generic navigation bar 
        /// </summary>
        private GenericNavBar navBar;



        #endregion

        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public AccountEdit(Guid key)
        {
            // init form controls
            InitializeComponent();
            // The key is only stored here; nothing is read until OnLoad, so a key with no matching
            // record fails at load time, not at construction.
            _Key = key;
            InitActions();
        }


        #region Properties


        /// <summary>
        /// Current type instance
        /// </summary>
        public AccountType AccountType
        {
            get
            {
                // Null until OnLoad has run ReadValues; afterwards it belongs to _UOW and is valid
                // only while the form is not disposed.
                return _AccountType;
            }
        }

        /// <summary>
        /// Set by the caller before saving; when true, WriteValues leaves AccountCode untouched and
        /// only the description is written.
        /// </summary>
        public bool IsEditing { get; set; }
        #endregion



        #region Methods


        public override void Save()
        {
            try
            {
                // Validates the layout's editors before their Text values are copied by
                // WriteValues.
                generic_dlc.Validate();
                WriteValues();
                // Runs only if validation and WriteValues did not throw; if the commit fails,
                // DialogResult stays unset and the form remains open.
                _UOW.CommitChanges();
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Every failure in the steps above, including a missing record, ends here instead
                // of propagating to the caller.
                SysaVelMessageBox.Show("Failed to save account!\r\n" + ex.Message, MessageBoxIcon.Error);
            }
        }


        #region Form


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

           
            // Only a non-null value that is not exactly "True" forces upper case; for example
            // "true" or "False" both upper-case the description, while a missing setting leaves
            // casing unchanged.
            object value = SystemDataHelper.GetSystemValue(SystemDataForGeneral.RecordCaseSensitive.ToString());
            if (value != null)
                if(value.ToString()!=bool.TrueString)
                    DescriptionTextEdit.Properties.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            // Reading happens after the casing setting is applied, so the loaded description is
            // shown with that casing.
            ReadValues();
            // Description gets focus because the account code editor is read-only.
            DescriptionTextEdit.Focus();
        }

       
        #endregion

        #region Workflow & Actions
        /// <summary>
        /// Initialize the  Actions
        /// </summary>
        private void InitActions()
        {
            // init the current action for the navbar (a workaround to the vs designer 
            //        unable to resolve interface implemented member reference when using 
            //        nested interface like IActionSource)
            this.GenericNavBar = this.navBar;

            // Save to db and close the form
            this.navBar.NavItemSave.Action = new BaseAction(
                    "Write",
                    this.ModuleName,
                    base.FormName,
                    (o, e) =>
                    {
                        Save();
                    }
                    );
            // This type is set on the Save action after it is built.
            this.navBar.NavItemSave.Action.PersistentType = typeof(GLAccount);
            // close the window without saving
            this.navBar.NavItemClose.Action = new BaseAction(
                    null,
                    this.ModuleName,
                    base.FormName,
                    (o, e) => this.CloseWindow()
                );
        }

        #endregion
        
        /// <summary>
        /// Read current values from the selected account type, and write them in the 
        /// fields. It handles its own isolated window (Using UnitOfWork from the XPO framework)
        /// </summary>
        private void ReadValues()
        {
            // create an isolated UnitOfWork
            _UOW = new UnitOfWork();

            // Load the current record 
            _AccountType = _UOW.GetObjectByKey<AccountType>(_Key);

            // The key must name an existing AccountType; GetObjectByKey otherwise yields null and
            // this line throws.
            AccountCodeTextEdit.Text = _AccountType.AccountCode;
            DescriptionTextEdit.Text = _AccountType.Description;
        }

        /// <summary>
        /// Write back values entered by the user in the fields to the business object
        /// </summary>
        private void WriteValues()
        {
            // Writes the code only for a new record; while editing, the stored code is preserved.
            if (!IsEditing)
                _AccountType.AccountCode = AccountCodeTextEdit.Text;
            _AccountType.Description = DescriptionTextEdit.Text;
          
        }


        #endregion






        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The container Save validates; both text editors are hosted inside it.
        /// </summary>
        private DevExpress.XtraDataLayout.DataLayoutControl generic_dlc;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraEditors.TextEdit DescriptionTextEdit;
        private DevExpress.XtraEditors.TextEdit AccountCodeTextEdit;
        private DevExpress.XtraLayout.LayoutControlItem ItemForAccountCode;
        private DevExpress.XtraLayout.LayoutControlItem ItemForDescription;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Disposing the UnitOfWork discards any uncommitted changes; nulling it makes a second
            // Dispose call skip this block.
            if (disposing && _UOW != null)
            {
                _UOW.Dispose();
                _UOW = null;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.navBar = new SYSAVEL.ERP.Win.UserControls.GenericNavBar();
            this.generic_dlc = new DevExpress.XtraDataLayout.DataLayoutControl();
            this.DescriptionTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.AccountCodeTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.ItemForDescription = new DevExpress.XtraLayout.LayoutControlItem();
            this.ItemForAccountCode = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.generic_dlc)).BeginInit();
            this.generic_dlc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DescriptionTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AccountCodeTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForDescription)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForAccountCode)).BeginInit();
            this.SuspendLayout();
            // 
            // navBar
            // 
            this.navBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.navBar.Location = new System.Drawing.Point(340, 0);
            this.navBar.MinimumSize = new System.Drawing.Size(150, 0);
            this.navBar.Name = "navBar";
            this.navBar.Size = new System.Drawing.Size(153, 174);
            this.navBar.TabIndex = 7;
            // 
            // generic_dlc
            // 
            this.generic_dlc.Controls.Add(this.DescriptionTextEdit);
            this.generic_dlc.Controls.Add(this.AccountCodeTextEdit);
            this.generic_dlc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.generic_dlc.Location = new System.Drawing.Point(0, 0);
            this.generic_dlc.Name = "generic_dlc";
            this.generic_dlc.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(512, 140, 250, 350);
            this.generic_dlc.OptionsFocus.AllowFocusReadonlyEditors = false;
            this.generic_dlc.Root = this.Root;
            this.generic_dlc.Size = new System.Drawing.Size(340, 174);
            this.generic_dlc.TabIndex = 7;
            this.generic_dlc.Text = "dataLayoutControl1";
            // 
            // DescriptionTextEdit
            // 
            this.DescriptionTextEdit.Location = new System.Drawing.Point(95, 48);
            this.DescriptionTextEdit.Name = "DescriptionTextEdit";
            this.DescriptionTextEdit.Size = new System.Drawing.Size(221, 20);
            this.DescriptionTextEdit.StyleController = this.generic_dlc;
            this.DescriptionTextEdit.TabIndex = 6;
            // 
            // AccountCodeTextEdit
            // 
            this.AccountCodeTextEdit.Location = new System.Drawing.Point(95, 24);
            this.AccountCodeTextEdit.Name = "AccountCodeTextEdit";
            this.AccountCodeTextEdit.Properties.ReadOnly = true;
            this.AccountCodeTextEdit.Size = new System.Drawing.Size(221, 20);
            this.AccountCodeTextEdit.StyleController = this.generic_dlc;
            this.AccountCodeTextEdit.TabIndex = 5;
            // 
            // Root
            // 
            this.Root.CustomizationFormText = "Root";
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlGroup1});
            this.Root.Location = new System.Drawing.Point(0, 0);
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(340, 174);
            this.Root.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.Root.Text = "Root";
            this.Root.TextVisible = false;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.ItemForDescription,
            this.ItemForAccountCode});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(320, 154);
            this.layoutControlGroup1.Text = "layoutControlGroup1";
            this.layoutControlGroup1.TextVisible = false;
            // 
            // ItemForDescription
            // 
            this.ItemForDescription.Control = this.DescriptionTextEdit;
            this.ItemForDescription.CustomizationFormText = "Description";
            this.ItemForDescription.Location = new System.Drawing.Point(0, 24);
            this.ItemForDescription.Name = "ItemForDescription";
            this.ItemForDescription.Size = new System.Drawing.Size(296, 106);
            this.ItemForDescription.Text = "Description";
            this.ItemForDescription.TextSize = new System.Drawing.Size(67, 13);
            // 
            // ItemForAccountCode
            // 
            this.ItemForAccountCode.Control = this.AccountCodeTextEdit;
            this.ItemForAccountCode.CustomizationFormText = "Account Code";
            this.ItemForAccountCode.Location = new System.Drawing.Point(0, 0);
            this.ItemForAccountCode.Name = "ItemForAccountCode";
            this.ItemForAccountCode.Size = new System.Drawing.Size(296, 24);
            this.ItemForAccountCode.Text = "Account Code";
            this.ItemForAccountCode.TextSize = new System.Drawing.Size(67, 13);
            // 
            // AccountEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(493, 174);
            this.Controls.Add(this.generic_dlc);
            this.Controls.Add(this.navBar);
            this.Name = "AccountEdit";
            this.Text = "Account";
            ((System.ComponentModel.ISupportInitialize)(this.generic_dlc)).EndInit();
            this.generic_dlc.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DescriptionTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AccountCodeTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForDescription)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemForAccountCode)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
