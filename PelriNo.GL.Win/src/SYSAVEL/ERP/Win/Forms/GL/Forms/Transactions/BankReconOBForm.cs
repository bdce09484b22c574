/*
 * Lets a user choose a bank account, load that account's opening reconciliation items into a grid,
 * edit them and save them. Choosing an account raises EditValueChanged, which mirrors the choice
 * into the description box and calls RefreshData. RefreshData passes BankAccountId to the
 * dataSource object, reloads it and rebinds the grid. Edit unlocks the grid through
 * EnableControls, whose Editable flag AddNew also checks. While the grid is unlocked, the cell
 * handler keeps each row one-sided and marks the data as edited. Save posts the open cell, drops
 * blank rows, checks each remaining row, then calls SaveRecord and locks the grid again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraLayout;
using PelriNo.Sys.Security;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using PelriNo.GL.BusinessObjects;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using SYSAVEL.ERP.Sys.Utils;
using SYSAVEL.ERP.Sys.Utils.AccessRight;
using SYSAVEL.ERP.Sys.Utils.Interfaces;
using DevExpress.XtraEditors;
using SYSAVEL.ERP.Win.UserControls;
using PelriNo.Common;
using PelriNo.Helpers;
using SYSAVEL.ERP.Win.UserControls.Editors;
using PelriNo.Sys;
using PelriNo.BO.GL;
using PelriNo.Base;
namespace SYSAVEL.ERP.Win.Forms.GL.Forms.Transactions
{
    /// <summary>
    /// Screen for entering the uncleared items that make up a bank account's opening reconciliation
    /// balance.
    /// </summary>
    [SecurityType(typeof(BankReconciliation))]
    public class BankReconOBForm : GLBaseForm
    {
        #region Member Var

        /// <summary>
        /// Static, so one value is shared by every instance of this form.
        /// </summary>
        public static string FormDescription
        {
            get;
            set;
        }
        /// <summary>
        /// Read afresh from the account code editor on every access, so Edit, Save and RefreshData
        /// always see the current selection.
        /// </summary>
        public Guid BankAccountId
        {
            get
            {
                // A null or non-Guid edit value yields Guid.Empty, which Edit and Save treat as no
                // account selected.
                Guid guid = Guid.Empty;
                if (bankAccountCode_le.EditValue != null)
                    Guid.TryParse(bankAccountCode_le.EditValue.ToString(), out guid);
                return guid;
            }
        }
        /// <summary>
        /// Holds the rows for the selected account; the grid binds to its Source. Its
        /// CurrentRowState decides whether CancelChanges asks for confirmation. It is created on
        /// Load and recreated by RefreshData if it is null.
        /// </summary>
        private BankReconciliationOpeningBalanceObjects dataSource;
        #endregion

        #region Constructor & Init
        /// <summary>
        /// Only the designer controls are built here. Lookups, the date limit, nav actions, grid
        /// handlers and the data object are set up on Load.
        /// </summary>
        public BankReconOBForm()
        {
            InitializeComponent();
            this.Load += new EventHandler(BankReconciliationOpeningBalance_Load);
        }
        private void BankReconciliationOpeningBalance_Load(object sender, EventArgs e)
        {
            // Fills the account lookup and its filter before any account can be picked on the
            // loaded form.
            InitLookup();
            SysaVelLayoutHelper.ApplyDateFormat(repositoryItemDateEdit1);
            // The date editor stops at the day before the cutoff date. Save applies the same
            // limit, so dates pasted or loaded past it are still caught there.
            repositoryItemDateEdit1.MaxValue = GlobalData.AccountDate.GetCutoffDate().AddDays(-1);
            InitActions();
            // Hooked here rather than in the designer, so footer colouring and debit/credit
            // balancing start only once the form has loaded.
            bankRecon_gv.CustomDrawFooterCell += new FooterCellCustomDrawEventHandler(bankRecon_gv_CustomDrawFooterCell);
            bankRecon_gv.CellValueChanged += new CellValueChangedEventHandler(bankRecon_gv_CellValueChanged);
            colEntryDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            dataSource = new BankReconciliationOpeningBalanceObjects();
            // The form opens read-only. Editing becomes possible only through Edit once a bank
            // account is chosen.
            EnableControls(false);
        }
        #endregion

        #region Events
        /// <summary>
        /// Debit and Credit are kept exclusive on each row, so the two footer sums compare total
        /// debits against total credits.
        /// </summary>
        void bankRecon_gv_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Any cell change marks the data as edited, so CancelChanges asks before discarding
            // it.
            dataSource.CurrentRowState = DataSourceState.Edit;

            GridView view = bankRecon_gv;
            if (e.Column.FieldName == "Debit")
            {
                decimal amount= 0;
                // The display text is parsed, so an empty or unparsable cell counts as 0. For
                // example, typing -50 here clears Debit and puts 50 in Credit, so a row holds an
                // amount on one side only.
                decimal.TryParse(view.GetRowCellDisplayText(e.RowHandle, e.Column), out amount);

                // Unhook this handler while the row is rewritten, or each SetRowCellValue below
                // would raise CellValueChanged again and re-enter this method.
                view.CellValueChanged -= new CellValueChangedEventHandler(bankRecon_gv_CellValueChanged);
                if (amount>0)
                    view.SetRowCellValue(e.RowHandle, "Credit", DBNull.Value);
                else if (amount < 0)
                {
                    view.SetRowCellValue(e.RowHandle, "Debit", DBNull.Value);
                    view.SetRowCellValue(e.RowHandle, "Credit", -(amount));
                }
                else if (amount == 0)
                    view.SetRowCellValue(e.RowHandle, "Debit", DBNull.Value);
                view.CellValueChanged += new CellValueChangedEventHandler(bankRecon_gv_CellValueChanged);
            }
            else if (e.Column.FieldName == "Credit")
            {
                decimal amount = 0;
                decimal.TryParse(view.GetRowCellDisplayText(e.RowHandle, e.Column), out amount);

                // Unhooked for the same reason as the Debit branch: setting cells here must not
                // re-enter this handler.
                view.CellValueChanged -= new CellValueChangedEventHandler(bankRecon_gv_CellValueChanged);

                // Mirrors the Debit branch. A negative credit of -50 becomes a debit of 50, and a
                // zero credit is cleared.
                if (amount > 0)
                    view.SetRowCellValue(e.RowHandle, "Debit", DBNull.Value);
                else if (amount < 0)
                {
                    view.SetRowCellValue(e.RowHandle, "Credit", DBNull.Value);
                    view.SetRowCellValue(e.RowHandle, "Debit", -(amount));
                }
                else if (amount == 0)
                    view.SetRowCellValue(e.RowHandle, "Credit", DBNull.Value);

                view.CellValueChanged += new CellValueChangedEventHandler(bankRecon_gv_CellValueChanged);
            }
        }
        /// <summary>
        /// Runs for each footer cell. Every cell except Cheque No. gets the same colour, chosen
        /// from the Debit and Credit sum texts.
        /// </summary>
        void bankRecon_gv_CustomDrawFooterCell(object sender, FooterCellCustomDrawEventArgs e)
        {
            // The Cheque No. footer shows the fixed "TOTAL" label. It keeps the window background
            // and is not coloured by the balance check.
            if (e.Column == colReferenceNo)
            {
                e.Appearance.BackColor = SystemColors.Window;
                return;
            }

            decimal debit = 0;
            decimal credit = 0;
            // The sums are formatted with n2, for example "1,234.50". decimal.TryParse accepts
            // thousands separators under the current culture, so this reads back as 1234.50.
            decimal.TryParse(colDebit.SummaryText, out debit);
            decimal.TryParse(colCredit.SummaryText, out credit);

            // Footers turn blue when the Debit and Credit sums match and red when they differ. A
            // summary text that fails to parse counts as 0.
            if (debit == credit)
                e.Appearance.ForeColor = Color.Blue;
            else
                e.Appearance.ForeColor = Color.Red;
        }
        #endregion

        #region Embedded Navigator
        /// <summary>
        /// Handles Delete and row creation from the keyboard. Delete acts only when no cell editor
        /// is open, so inside an editor the key still edits text.
        /// </summary>
        private void bankRecon_gv_KeyDown(object sender, KeyEventArgs e)
        {
            ///Delete
            if (e.KeyCode == Keys.Delete && bankRecon_gv.FocusedRowHandle >= 0 && !bankRecon_gv.IsEditorFocused)
            {
                Delete();
                return;
            }
            // When the grid is empty, any key press starts a first row.
            if (bankRecon_gv.RowCount == 0)
                AddNew();
            // Applies only while the Credit editor of the last visible row is open and the key
            // code is Keys.Help.
            if (bankRecon_gv.IsEditing && bankRecon_gv.IsEditorFocused && bankRecon_gv.IsLastVisibleRow && bankRecon_gv.FocusedColumn == colCredit && e.KeyCode == Keys.Help)
            {
                // Post the current value before adding a row, so it is not lost when focus moves
                // to the new row.
                bankRecon_gv.PostEditor();
                AddNew();
                bankRecon_gv.ShowEditor();
            }
        } 
        #endregion

        #region Navbar Actions
        /// <summary>
        /// Binds each nav bar button to the matching form method through a BaseAction. New and
        /// Delete are marked ShowOnEditOnly; the other buttons are not.
        /// </summary>
        private void InitActions()
        {
            // Passes this form's nav bar to the base form's GenericNavBar property.
            GenericNavBar = navBar;

            this.navBar.NavItemNew.Action = new BaseAction("Create", ModuleName, FormName, delegate { AddNew(); });
            this.navBar.NavItemNew.ShowOnEditOnly = true;

            this.navBar.NavItemDelete.Action = new BaseAction("Delete", ModuleName, FormName, delegate { Delete(); });
            this.navBar.NavItemDelete.ShowOnEditOnly = true;

            this.navBar.NavItemSave.Action = new BaseAction(null, ModuleName, FormName, delegate(object o, ActionExecuteEventArgs e) { Save(); });
            this.navBar.NavItemRefresh.Action = new BaseAction("Read", ModuleName, FormName, delegate(object o, ActionExecuteEventArgs e) { RefreshData(); });
            this.navBar.NavItemEdit.Action = new BaseAction("Write", ModuleName, FormName, delegate(object o, ActionExecuteEventArgs e) { Edit(); });
            this.navBar.NavItemClose.Action = new BaseAction(null, ModuleName, FormName, delegate(object o, ActionExecuteEventArgs e) { CloseWindow(); });
            this.navBar.NavItemCancel.Action = new BaseAction(null, ModuleName, FormName, delegate(object o, ActionExecuteEventArgs e) { CancelChanges(); });

            foreach (SysavelNavBarItem item in this.navBar.NavButtons)
            {
                // Every nav action with an Action is tied to the BankReconciliation type, the same
                // type named in the class's SecurityType attribute.
                if (item.Action != null) item.Action.PersistentType = typeof(BankReconciliation);
            }
        }
        #endregion

        #region Bar Implementation
        /// <summary>
        /// Setting a different value raises EditValueChanged, which loads that account's rows
        /// through RefreshData.
        /// </summary>
        public override void LocateTo(object bankAccId)
        {
            bankAccountCode_le.EditValue = bankAccId;
        }

        #region Cancel Changes
        /// <summary>
        /// Returns false only when the user answers No. Otherwise the grid is locked first and the
        /// data object then cancels its record.
        /// </summary>
        public override bool CancelChanges()
        {
            // The confirmation is shown only when something was edited. Otherwise the changes are
            // cancelled straight away.
            if (dataSource.CurrentRowState == DataSourceState.Edit)
            {
                if (SysaVelMessageBox.Show("Data has been changed. Are you sure you want to proceed?", "Cancel Changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                    return false;
            }
            EnableControls(false);
            dataSource.CancelRecord();
            return true;
        }
        #endregion

        #region Edit Balance Opening
        /// <summary>
        /// With no account selected the call is ignored and the form stays read-only.
        /// </summary>
        public override void Edit()
        {
            if (BankAccountId == Guid.Empty)
                return;
            EnableControls(true);
        }
        /// <summary>
        /// The one switch for edit mode. It sets the nav bar's editing state, the grid's Editable
        /// flag that AddNew checks, and the grid's custom navigator buttons. It is called with
        /// false on load, on cancel and after a successful save, and with true only from Edit.
        /// </summary>
        private void EnableControls(bool editable)
        {
            this.navBar.SetEditing(editable);
            this.bankRecon_gv.OptionsBehavior.Editable = editable;
            DevExpress.XtraEditors.NavigatorCustomButtons buttons = bankRecon_gc.EmbeddedNavigator.Buttons.CustomButtons;
            foreach (NavigatorCustomButton item in buttons)
            {
                item.Enabled = editable;
            }
        }
        #endregion

        #region Add New
        /// <summary>
        /// Joins the trimmed display text of every column except Cleared. If nothing remains, the
        /// row is deleted and true is returned, so the caller must not advance its index. An
        /// invalid handle returns false. For example, a row whose Debit was typed as 0 was set to
        /// DBNull by the cell handler; if no other cell holds text, that row counts as blank and is
        /// removed.
        /// </summary>
        public bool TrimRecord(int rowHandle)
        {
            if (!bankRecon_gv.IsValidRowHandle(rowHandle))
                return false;

            // Cleared is skipped because it is computed from ClearDate and has a value on every
            // row, so an otherwise blank row would never count as empty.
            string rowText = string.Empty;
            foreach (GridColumn c in bankRecon_gv.Columns)
            {
                if (c == colCleared)
                    continue;
                rowText += bankRecon_gv.GetRowCellDisplayText(rowHandle, c).Trim();
            }
            if (rowText.Trim() == string.Empty)
            {
                bankRecon_gv.DeleteRow(rowHandle);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The new record comes from the data object. UpdateCurrentRow then makes the grid take up
        /// the change.
        /// </summary>
        public override void AddNew()
        {
            // Rows are added only while the grid is editable, which EnableControls switches.
            if (dataSource != null && bankRecon_gv.OptionsBehavior.Editable)
            {
                dataSource.NewRecord();
                bankRecon_gv.UpdateCurrentRow();
            }
        }
        #endregion

        #region Delete Balance Opening
        /// <summary>
        /// Deletes the focused row without asking, unless its Cleared cell is true.
        /// </summary>
        public override void Delete()
        {
            // True only when the cell holds a boxed true. Null or DBNull counts as not cleared.
            bool cleared = bool.Equals(true, bankRecon_gv.GetFocusedRowCellValue(colCleared));
            if (cleared)
            {
                SysaVelMessageBox.Show("This transaction is already cleared in the Bank Reconciliation.\r\nPlease unmatch this entry in Bank Reconciliation in order to proceed.");
            }
            else
                bankRecon_gv.DeleteRow(bankRecon_gv.FocusedRowHandle);
        }
        #endregion

        #region save
        /// <summary>
        /// The copy works because InitLookup gives both editors the same source and value field.
        /// </summary>
        private void bankAccountCode_le_EditValueChanged(object sender, EventArgs e)
        {
            // The description lookup uses the same value member as the account code, so copying
            // the value shows the matching description.
            bankAccountDescription_le.EditValue = bankAccountCode_le.EditValue;
            RefreshData();
        }
        /// <summary>
        /// Rows are checked in order. A blank row is removed; a missing date, a date after the
        /// opening-balance date or a blank document code stops the save at the first failing row.
        /// Nothing reaches SaveRecord unless every remaining row passes.
        /// </summary>
        public override void Save()
        {
            // Commit the cell being edited so its value is included in the checks below.
            bankRecon_gv.PostEditor();

            // Without a selected bank account there is nothing to save.
            if (BankAccountId == Guid.Empty)
                return;

            // RowCount is read again on each pass, so rows removed by TrimRecord shrink the bound.
            for (int row = 0; row < bankRecon_gv.RowCount; row++)
            {
                if (TrimRecord(row))
                {
                    // TrimRecord deleted this row, so the next row now sits at the same index and
                    // must be checked on the next pass.
                    row--;
                    continue;
                }
                
                object drValue = bankRecon_gv.GetRowCellValue(row, colEntryDate);
                // A null or unparsable date stays at MinValue and is reported as blank.
                DateTime entryDate = DateTime.MinValue;
                if (drValue != null)
                    DateTime.TryParse(drValue.ToString(), out entryDate);
                // The limit is the day before the cutoff, matching the date editor's MaxValue set
                // on Load. A cutoff on the first of a month allows entries up to the last day of
                // the previous month.
                var cutoffDate = GlobalData.AccountDate.GetCutoffDate();
                var endOfYear = cutoffDate.AddDays(-1);
                if (entryDate <= DateTime.MinValue)
                {
                    // The row number in the message is zero-based, so the first row shows as Row
                    // 0.
                    string msg = string.Format("Row {0}: Entry Date cannot be blank.", row);
                    SysaVelMessageBox.Show(msg, "Save Bank Reconciliation Opening Balance", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    bankRecon_gv.FocusedColumn = colEntryDate;
                    bankRecon_gv.FocusedRowHandle = row;
                    bankRecon_gv.ShowEditor();
                    return;
                }
                else if (entryDate > endOfYear)
                {
                    string msg = string.Format("Row {0}: Transaction date cannot be later than opening balance date ({1})!", row, endOfYear.ToShortDateString());
                    SysaVelMessageBox.Show(msg, "Unable to save", MessageBoxIcon.Asterisk);
                    return;
                }

                // Display text is used, so any value that displays as blank counts as missing.
                string documentCode = bankRecon_gv.GetRowCellDisplayText(row, colDocumentCode);
                if (documentCode.Trim() == string.Empty)
                {
                    string msg = string.Format("Row {0}: Document Code cannot be blank.", row);
                    SysaVelMessageBox.Show(msg, "Save Bank Reconciliation Opening Balance", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    bankRecon_gv.FocusedColumn = colDocumentCode;
                    bankRecon_gv.FocusedRowHandle = row;
                    bankRecon_gv.ShowEditor();
                    return;
                }
            }
            // Reached only when every remaining row has a date within range and a document code.
            try
            {
                // If saving throws, the error is shown and the grid stays editable so the entries
                // can be corrected.
                dataSource.SaveRecord();
                EnableControls(false);
            }
            catch (Exception ex)
            {
                SysaVelMessageBox.Show("Failed to save Bank Recon Opening Balance!\r\n" + ex.Message, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Fill Data
        /// <summary>
        /// Also run by the nav bar Refresh action. With no account selected, Guid.Empty is passed
        /// to the data object.
        /// </summary>
        public override void RefreshData()
        {
            if (dataSource == null) // if dataSource is null then initialize object
                dataSource = new BankReconciliationOpeningBalanceObjects();

            dataSource.BankAccountId = BankAccountId;
            dataSource.RefreshData();

            // Rebind after reloading so the grid shows rows for the newly selected account.
            bankRecon_gc.DataSource = dataSource.Source;
        }

        #endregion

        /// <summary>
        /// Builds the account lookup from the GL account master. A special-account filter is
        /// applied using the Asset type and the BankAccount and Cheque types. The description
        /// editor shares that source and value field and displays the Description member.
        /// </summary>
        private void InitLookup()
        {
            LookUpField lookupField = LookUpFieldHelper.GetLookUpFieldInfo(TableType.tblGLAccountMaster);
            lookupField.PopupFilterString = LookUpFieldHelper.GetSpecialAccountFilter(GLAccountType.Asset, true, SAType.BankAccount, SAType.Cheque);

            SysaVelEditorHelper.GetSysaVelPopupContainerEdit(lookupField, bankAccountCode_le);

            bankAccountDescription_le.Properties.DataSource = lookupField.LookUpSource;
            bankAccountDescription_le.Properties.ValueMember = lookupField.ValueField;
            bankAccountDescription_le.Properties.DisplayMember = "Description";
        }

        /// <summary>
        /// Handles the grid's custom navigator buttons. Insert works with no focused row; Move Up,
        /// Move Down and Delete need a focused data row.
        /// </summary>
        private void EmbeddedNavigator_ButtonClick(object sender, NavigatorButtonClickEventArgs e)
        {
            // Commit the open cell first, so a move, insert or delete acts on the value the user
            // just typed.
            bankRecon_gv.PostEditor();
            DevExpress.XtraEditors.NavigatorCustomButtons buttons = bankRecon_gc.EmbeddedNavigator.Buttons.CustomButtons;
            // These indexes follow the order of CustomButtons in InitializeComponent: 0 Move Up, 1
            // Move Down, 2 insert, 3 delete.
            if (e.Button == buttons[2]) // Insert
            {
                AddNew();
            }
            else if (bankRecon_gv.FocusedRowHandle >= 0)
            {
                // Moving swaps the OpeningPos numbers of two neighbouring rows instead of moving
                // rows in the source. The new numbers come from list positions, not from the rows'
                // old OpeningPos values.
                if (e.Button == buttons[0])//MoveUp
                {
                    // Position is zero-based and currPos is one-based. With the focus at index 2,
                    // currPos is 3, so the focused row gets OpeningPos 2 and the row above gets 3.
                    // On the first row nothing moves.
                    int currPos = dataSource.Source.Position + 1;
                    if (currPos > 1)
                    {
                        DataRow drOne;
                        DataRow drTwo;
                        drOne = ((DataRowView)dataSource.Source[currPos - 1]).Row;
                        drTwo = ((DataRowView)dataSource.Source[currPos - 2]).Row;

                        drOne["OpeningPos"] = currPos - 1;
                        drTwo["OpeningPos"] = currPos;
                    }
                }
                else if (e.Button == buttons[1])//MoveDown
                {
                    // With the focus at index 0, currPos is 1, so the focused row gets OpeningPos
                    // 2 and the row below gets 1. When currPos equals Count the row is already
                    // last and is left in place.
                    int currPos = dataSource.Position + 1;
                    // An empty list has Position -1, which gives currPos 0 and fails this test.
                    if (currPos >= 1 && currPos != dataSource.Count)
                    {
                        DataRow drOne = ((DataRowView)dataSource.Source[currPos - 1]).Row;
                        DataRow drTwo = ((DataRowView)dataSource.Source[currPos]).Row;

                        drOne["OpeningPos"] = currPos + 1;
                        drTwo["OpeningPos"] = currPos;
                    }
                }
                else if (e.Button == buttons[3]) //Delete
                    Delete();
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Holds components created with it, such as smallImages, so Dispose can release them
        /// together.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit bankAccountCode_le;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private SYSAVEL.ERP.Win.UserControls.GenericNavBar navBar;
        private DevExpress.XtraEditors.LookUpEdit bankAccountDescription_le;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.Utils.ImageCollection smallImages;
        private DevExpress.XtraGrid.GridControl bankRecon_gc;
        private DevExpress.XtraGrid.Views.Grid.GridView bankRecon_gv;
        private DevExpress.XtraEditors.Repository.RepositoryItemSearchLookUpEdit repositoryItemSearchLookUpEdit1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraGrid.Columns.GridColumn colDocumentCode;
        private DevExpress.XtraGrid.Columns.GridColumn colDescription;
        /// <summary>
        /// Its footer shows a custom summary with the fixed text TOTAL, which the footer draw
        /// handler leaves uncoloured.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn colReferenceNo;
        /// <summary>
        /// Both amount columns carry Sum summaries in n2 format, which the footer draw handler
        /// parses to compare them.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn colDebit;
        private DevExpress.XtraGrid.Columns.GridColumn colCredit;
        /// <summary>
        /// Unbound Boolean that is true when ClearDate is not empty. It cannot be edited or
        /// focused, and Delete and TrimRecord read it.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn colCleared;
        private DevExpress.XtraGrid.Columns.GridColumn colEntryDate;
        /// <summary>
        /// Shared by Debit and Credit, with an n2 mask also used as the display format.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemCalcEdit amount_calc;
        /// <summary>
        /// The date editor for Entry Date; its MaxValue is set on Load from the cutoff date.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;

        /// <summary>
        /// Disposes the components container before the base form disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the account code and description editors side by side above the grid, with the
        /// nav bar docked to the right. The order of the grid's custom navigator buttons sets the
        /// indexes 0 to 3 that EmbeddedNavigator_ButtonClick compares against. The grid's KeyDown,
        /// the navigator's ButtonClick and the account editor's EditValueChanged handlers are wired
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BankReconOBForm));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            this.bankAccountCode_le = new SYSAVEL.ERP.Win.UserControls.SysaVelPopupContainerEdit();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.bankRecon_gc = new DevExpress.XtraGrid.GridControl();
            this.smallImages = new DevExpress.Utils.ImageCollection(this.components);
            this.bankRecon_gv = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colEntryDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.colDocumentCode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colReferenceNo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDebit = new DevExpress.XtraGrid.Columns.GridColumn();
            this.amount_calc = new DevExpress.XtraEditors.Repository.RepositoryItemCalcEdit();
            this.colCredit = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCleared = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSearchLookUpEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSearchLookUpEdit();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.bankAccountDescription_le = new DevExpress.XtraEditors.LookUpEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.navBar = new SYSAVEL.ERP.Win.UserControls.GenericNavBar();
            ((System.ComponentModel.ISupportInitialize)(this.bankAccountCode_le.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bankRecon_gc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smallImages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bankRecon_gv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.amount_calc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSearchLookUpEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bankAccountDescription_le.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // bankAccountCode_le
            // 
            this.bankAccountCode_le.AutoSearchColumn = null;
            this.bankAccountCode_le.AutoSearchText = null;
            this.bankAccountCode_le.EnterMoveNextControl = true;
            this.bankAccountCode_le.IsImmediatePopup = false;
            this.bankAccountCode_le.Location = new System.Drawing.Point(80, 12);
            this.bankAccountCode_le.Name = "bankAccountCode_le";
            this.bankAccountCode_le.Properties.AllowFreeText = false;
            this.bankAccountCode_le.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.bankAccountCode_le.Properties.CaseSensitiveSearch = false;
            this.bankAccountCode_le.Properties.DataSource = null;
            this.bankAccountCode_le.Properties.DefaultValue = null;
            this.bankAccountCode_le.Properties.DisplayMember = null;
            this.bankAccountCode_le.Properties.LayoutName = null;
            this.bankAccountCode_le.Properties.MaintenanceHandler = null;
            this.bankAccountCode_le.Properties.NullText = "--NONE--";
            this.bankAccountCode_le.Properties.NullValue = null;
            this.bankAccountCode_le.Properties.PopupFilterString = null;
            this.bankAccountCode_le.Properties.PrimarySearchField = null;
            this.bankAccountCode_le.Properties.RefreshDataHandler = null;
            this.bankAccountCode_le.Properties.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.DoubleClick;
            this.bankAccountCode_le.Properties.UseDefaultValue = false;
            this.bankAccountCode_le.Properties.ValueMember = null;
            this.bankAccountCode_le.Size = new System.Drawing.Size(82, 20);
            this.bankAccountCode_le.StyleController = this.layoutControl1;
            this.bankAccountCode_le.TabIndex = 0;
            this.bankAccountCode_le.EditValueChanged += new System.EventHandler(this.bankAccountCode_le_EditValueChanged);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.bankRecon_gc);
            this.layoutControl1.Controls.Add(this.bankAccountDescription_le);
            this.layoutControl1.Controls.Add(this.bankAccountCode_le);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(661, 150, 250, 350);
            this.layoutControl1.OptionsFocus.AllowFocusReadonlyEditors = false;
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(515, 377);
            this.layoutControl1.TabIndex = 1;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // bankRecon_gc
            // 
            this.bankRecon_gc.EmbeddedNavigator.Appearance.BackColor = System.Drawing.Color.White;
            this.bankRecon_gc.EmbeddedNavigator.Appearance.Options.UseBackColor = true;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.Append.ImageIndex = 100;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.Append.Visible = false;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.CancelEdit.Visible = false;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.Edit.Visible = false;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.EndEdit.Visible = false;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.First.Visible = false;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.ImageList = this.smallImages;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.Last.Visible = false;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.Next.Visible = false;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.NextPage.Visible = false;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.Prev.Visible = false;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.PrevPage.Visible = false;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.Remove.ImageIndex = 101;
            this.bankRecon_gc.EmbeddedNavigator.Buttons.Remove.Visible = false;
            this.bankRecon_gc.EmbeddedNavigator.CustomButtons.AddRange(new DevExpress.XtraEditors.NavigatorCustomButton[] {
            new DevExpress.XtraEditors.NavigatorCustomButton(0, 27, true, true, "Move Up", "MoveUp"),
            new DevExpress.XtraEditors.NavigatorCustomButton(1, 26, true, true, "Move Down", "MoveDown"),
            new DevExpress.XtraEditors.NavigatorCustomButton(2, 21),
            new DevExpress.XtraEditors.NavigatorCustomButton(3, 22)});
            this.bankRecon_gc.EmbeddedNavigator.TextLocation = DevExpress.XtraEditors.NavigatorButtonsTextLocation.Begin;
            this.bankRecon_gc.EmbeddedNavigator.ButtonClick += new DevExpress.XtraEditors.NavigatorButtonClickEventHandler(this.EmbeddedNavigator_ButtonClick);
            this.bankRecon_gc.Location = new System.Drawing.Point(12, 36);
            this.bankRecon_gc.MainView = this.bankRecon_gv;
            this.bankRecon_gc.Name = "bankRecon_gc";
            this.bankRecon_gc.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemSearchLookUpEdit1,
            this.amount_calc,
            this.repositoryItemDateEdit1});
            this.bankRecon_gc.Size = new System.Drawing.Size(491, 329);
            this.bankRecon_gc.TabIndex = 2;
            this.bankRecon_gc.UseEmbeddedNavigator = true;
            this.bankRecon_gc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.bankRecon_gv});
            // 
            // smallImages
            // 
            this.smallImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("smallImages.ImageStream")));
            this.smallImages.Images.SetKeyName(0, "Action_Copy.png");
            this.smallImages.Images.SetKeyName(1, "Action_Cut_12x12.png");
            this.smallImages.Images.SetKeyName(2, "Action_Edit.png");
            this.smallImages.Images.SetKeyName(3, "Action_Edit_12x12.png");
            this.smallImages.Images.SetKeyName(4, "Action_EditModel.png");
            this.smallImages.Images.SetKeyName(5, "Action_Exit.png");
            this.smallImages.Images.SetKeyName(6, "Action_Export.png");
            this.smallImages.Images.SetKeyName(7, "Action_Export_Chart.png");
            this.smallImages.Images.SetKeyName(8, "Action_Export_Pivot.png");
            this.smallImages.Images.SetKeyName(9, "Action_Export_ToExcel.png");
            this.smallImages.Images.SetKeyName(10, "Action_Export_ToHTML.png");
            this.smallImages.Images.SetKeyName(11, "Action_Export_ToImage.png");
            this.smallImages.Images.SetKeyName(12, "Action_Export_ToMHT.png");
            this.smallImages.Images.SetKeyName(13, "Action_Export_ToPDF.png");
            this.smallImages.Images.SetKeyName(14, "Action_Export_ToRTF.png");
            this.smallImages.Images.SetKeyName(15, "Action_Export_ToText.png");
            this.smallImages.Images.SetKeyName(16, "Action_Export_ToXML.png");
            this.smallImages.Images.SetKeyName(17, "Action_FileAttachment_Attach.png");
            this.smallImages.Images.SetKeyName(18, "Action_Filter.png");
            this.smallImages.Images.SetKeyName(19, "Action_Inline_Edit.png");
            this.smallImages.Images.SetKeyName(20, "Action_Inline_New.png");
            this.smallImages.Images.SetKeyName(21, "Action_LinkUnlink_Link.png");
            this.smallImages.Images.SetKeyName(22, "Action_LinkUnlink_Unlink.png");
            this.smallImages.Images.SetKeyName(23, "Action_Logoff.png");
            this.smallImages.Images.SetKeyName(24, "Action_Navigation_History_Back.png");
            this.smallImages.Images.SetKeyName(25, "Action_Navigation_History_Forward.png");
            this.smallImages.Images.SetKeyName(26, "Action_Navigation_Next_Object.png");
            this.smallImages.Images.SetKeyName(27, "Action_Navigation_Previous_Object.png");
            this.smallImages.Images.SetKeyName(28, "Action_NavigationBar.png");
            this.smallImages.Images.SetKeyName(29, "Action_New.png");
            this.smallImages.Images.SetKeyName(30, "Action_New_12x12.png");
            this.smallImages.Images.SetKeyName(31, "Action_Open.png");
            this.smallImages.Images.SetKeyName(32, "Action_Open_Object.png");
            this.smallImages.Images.SetKeyName(33, "Action_ParametrizedAction.png");
            this.smallImages.Images.SetKeyName(34, "Action_Paste.png");
            this.smallImages.Images.SetKeyName(35, "Action_Pivot_Printing_Preview.png");
            this.smallImages.Images.SetKeyName(36, "Action_PivotChart_Data_Bind.png");
            this.smallImages.Images.SetKeyName(37, "Action_PivotChart_Data_Unbind.png");
            this.smallImages.Images.SetKeyName(38, "Action_PopupWindowShowAction.png");
            this.smallImages.Images.SetKeyName(39, "Action_Printing_PageSetup.png");
            this.smallImages.Images.SetKeyName(40, "Action_Printing_Preview.png");
            this.smallImages.Images.SetKeyName(41, "Action_Printing_Print.png");
            this.smallImages.Images.SetKeyName(42, "Action_Refresh.png");
            this.smallImages.Images.SetKeyName(43, "Action_Report_Object_Inplace_Preview.png");
            this.smallImages.Images.SetKeyName(44, "Action_Report_ShowDesigner.png");
            this.smallImages.Images.SetKeyName(45, "Action_Save.png");
            this.smallImages.Images.SetKeyName(46, "Action_Save_12x12.png");
            this.smallImages.Images.SetKeyName(47, "Action_Save_Close.png");
            this.smallImages.Images.SetKeyName(48, "Action_Save_New.png");
            this.smallImages.Images.SetKeyName(49, "Action_Save_To.png");
            this.smallImages.Images.SetKeyName(50, "Action_Search_Object_FindObjectByID.png");
            this.smallImages.Images.SetKeyName(51, "Action_Security_ChangePassword.png");
            this.smallImages.Images.SetKeyName(52, "Action_SimpleAction.png");
            this.smallImages.Images.SetKeyName(53, "Action_SingleChoiceAction.png");
            this.smallImages.Images.SetKeyName(54, "Action_Sorting_Ascending.png");
            this.smallImages.Images.SetKeyName(55, "Action_Sorting_Descending.png");
            this.smallImages.Images.SetKeyName(56, "BO_Address.png");
            this.smallImages.Images.SetKeyName(57, "BO_Appointment.png");
            this.smallImages.Images.SetKeyName(58, "BO_Attention.png");
            this.smallImages.Images.SetKeyName(59, "BO_Category.png");
            this.smallImages.Images.SetKeyName(60, "BO_Contact.png");
            this.smallImages.Images.SetKeyName(61, "BO_Contract.png");
            this.smallImages.Images.SetKeyName(62, "BO_Country.png");
            this.smallImages.Images.SetKeyName(63, "BO_Country_v92.png");
            this.smallImages.Images.SetKeyName(64, "BO_Customer.png");
            this.smallImages.Images.SetKeyName(65, "BO_Department.png");
            this.smallImages.Images.SetKeyName(66, "BO_Employee.png");
            this.smallImages.Images.SetKeyName(67, "BO_FileAttachment.png");
            this.smallImages.Images.SetKeyName(68, "BO_Folder.png");
            this.smallImages.Images.SetKeyName(69, "BO_Localization.png");
            this.smallImages.Images.SetKeyName(70, "BO_MyDetails.png");
            this.smallImages.Images.SetKeyName(71, "BO_Note.png");
            this.smallImages.Images.SetKeyName(72, "BO_Order.png");
            this.smallImages.Images.SetKeyName(73, "BO_Order_Item.png");
            this.smallImages.Images.SetKeyName(74, "BO_Organization.png");
            this.smallImages.Images.SetKeyName(75, "BO_Person.png");
            this.smallImages.Images.SetKeyName(76, "BO_Phone.png");
            this.smallImages.Images.SetKeyName(77, "BO_PivotChart.png");
            this.smallImages.Images.SetKeyName(78, "BO_Position.png");
            this.smallImages.Images.SetKeyName(79, "BO_Position_v92.png");
            this.smallImages.Images.SetKeyName(80, "BO_Product.png");
            this.smallImages.Images.SetKeyName(81, "BO_Report.png");
            this.smallImages.Images.SetKeyName(82, "BO_Resume.png");
            this.smallImages.Images.SetKeyName(83, "BO_Role.png");
            this.smallImages.Images.SetKeyName(84, "BO_Rules.png");
            this.smallImages.Images.SetKeyName(85, "BO_Sale.png");
            this.smallImages.Images.SetKeyName(86, "BO_Sale_Item.png");
            this.smallImages.Images.SetKeyName(87, "BO_Sale_Item_v92.png");
            this.smallImages.Images.SetKeyName(88, "BO_Sale_v92.png");
            this.smallImages.Images.SetKeyName(89, "BO_Scheduler.png");
            this.smallImages.Images.SetKeyName(90, "BO_Task.png");
            this.smallImages.Images.SetKeyName(91, "BO_Unknown.png");
            this.smallImages.Images.SetKeyName(92, "BO_User.png");
            this.smallImages.Images.SetKeyName(93, "BO_Vendor.png");
            this.smallImages.Images.SetKeyName(94, "State_Priority_High.png");
            this.smallImages.Images.SetKeyName(95, "State_Priority_Low.png");
            this.smallImages.Images.SetKeyName(96, "State_Priority_Normal.png");
            this.smallImages.Images.SetKeyName(97, "Action_Printing_Print.png");
            this.smallImages.Images.SetKeyName(98, "Action_Close.png");
            this.smallImages.Images.SetKeyName(99, "Action_Chart_ShowDesigner.png");
            this.smallImages.Images.SetKeyName(100, "Document-Add-icon16.png");
            this.smallImages.Images.SetKeyName(101, "Document-Delete-icon16.png");
            this.smallImages.Images.SetKeyName(102, "Preview-icon16.png");
            this.smallImages.Images.SetKeyName(103, "Print-icon16.png");
            this.smallImages.Images.SetKeyName(104, "Stock-Index-Up-icon16.png");
            this.smallImages.Images.SetKeyName(105, "Stock-Index-Down-icon16.png");
            this.smallImages.Images.SetKeyName(106, "Folder-Delete-icon16.png");
            this.smallImages.Images.SetKeyName(107, "cancel-icon16.png");
            this.smallImages.Images.SetKeyName(108, "Configuration-Settings-icon16.png");
            this.smallImages.Images.SetKeyName(109, "Hardware-Floppy-icon16.png");
            this.smallImages.Images.SetKeyName(110, "Document-icon16.png");
            this.smallImages.Images.SetKeyName(111, "Help-icon16.png");
            this.smallImages.Images.SetKeyName(112, "Search-icon16.png");
            this.smallImages.Images.SetKeyName(113, "sign-up-icon16.png");
            this.smallImages.Images.SetKeyName(114, "Sidebar-Search-icon16.png");
            this.smallImages.Images.SetKeyName(115, "page-excel-icon16.png");
            this.smallImages.Images.SetKeyName(116, "edit-icon16.png");
            // 
            // bankRecon_gv
            // 
            this.bankRecon_gv.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colEntryDate,
            this.colDocumentCode,
            this.colDescription,
            this.colReferenceNo,
            this.colDebit,
            this.colCredit,
            this.colCleared});
            this.bankRecon_gv.GridControl = this.bankRecon_gc;
            this.bankRecon_gv.Name = "bankRecon_gv";
            this.bankRecon_gv.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseUp;
            this.bankRecon_gv.OptionsMenu.EnableFooterMenu = false;
            this.bankRecon_gv.OptionsNavigation.EnterMoveNextColumn = true;
            this.bankRecon_gv.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.bankRecon_gv.OptionsView.ShowFooter = true;
            this.bankRecon_gv.OptionsView.ShowGroupPanel = false;
            this.bankRecon_gv.KeyDown += new System.Windows.Forms.KeyEventHandler(this.bankRecon_gv_KeyDown);
            // 
            // colEntryDate
            // 
            this.colEntryDate.Caption = "Entry Date";
            this.colEntryDate.ColumnEdit = this.repositoryItemDateEdit1;
            this.colEntryDate.DisplayFormat.FormatString = "d";
            this.colEntryDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colEntryDate.FieldName = "EntryDate";
            this.colEntryDate.Name = "colEntryDate";
            this.colEntryDate.Visible = true;
            this.colEntryDate.VisibleIndex = 0;
            // 
            // repositoryItemDateEdit1
            // 
            this.repositoryItemDateEdit1.AutoHeight = false;
            this.repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
            this.repositoryItemDateEdit1.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            // 
            // colDocumentCode
            // 
            this.colDocumentCode.Caption = "Doc No.";
            this.colDocumentCode.FieldName = "DocumentCode";
            this.colDocumentCode.Name = "colDocumentCode";
            this.colDocumentCode.Visible = true;
            this.colDocumentCode.VisibleIndex = 1;
            // 
            // colDescription
            // 
            this.colDescription.Caption = "Description";
            this.colDescription.FieldName = "Description";
            this.colDescription.Name = "colDescription";
            this.colDescription.Visible = true;
            this.colDescription.VisibleIndex = 2;
            // 
            // colReferenceNo
            // 
            this.colReferenceNo.Caption = "Cheque No.";
            this.colReferenceNo.FieldName = "ReferenceNo";
            this.colReferenceNo.Name = "colReferenceNo";
            this.colReferenceNo.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "ReferenceNo", "TOTAL")});
            this.colReferenceNo.Visible = true;
            this.colReferenceNo.VisibleIndex = 3;
            // 
            // colDebit
            // 
            this.colDebit.Caption = "Debit";
            this.colDebit.ColumnEdit = this.amount_calc;
            this.colDebit.FieldName = "Debit";
            this.colDebit.Name = "colDebit";
            this.colDebit.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "Debit", "{0:n2}")});
            this.colDebit.Visible = true;
            this.colDebit.VisibleIndex = 4;
            // 
            // amount_calc
            // 
            this.amount_calc.AutoHeight = false;
            this.amount_calc.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.amount_calc.DisplayFormat.FormatString = "n2";
            this.amount_calc.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.amount_calc.EditFormat.FormatString = "n2";
            this.amount_calc.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.amount_calc.Mask.EditMask = "n2";
            this.amount_calc.Mask.UseMaskAsDisplayFormat = true;
            this.amount_calc.Name = "amount_calc";
            // 
            // colCredit
            // 
            this.colCredit.Caption = "Credit";
            this.colCredit.ColumnEdit = this.amount_calc;
            this.colCredit.FieldName = "Credit";
            this.colCredit.Name = "colCredit";
            this.colCredit.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "Credit", "{0:n2}")});
            this.colCredit.Visible = true;
            this.colCredit.VisibleIndex = 5;
            // 
            // colCleared
            // 
            this.colCleared.Caption = "Cleared";
            this.colCleared.FieldName = "colCleared";
            this.colCleared.Name = "colCleared";
            this.colCleared.OptionsColumn.AllowEdit = false;
            this.colCleared.OptionsColumn.AllowFocus = false;
            this.colCleared.UnboundExpression = "!IsNullOrEmpty([ClearDate])";
            this.colCleared.UnboundType = DevExpress.Data.UnboundColumnType.Boolean;
            this.colCleared.Visible = true;
            this.colCleared.VisibleIndex = 6;
            // 
            // repositoryItemSearchLookUpEdit1
            // 
            this.repositoryItemSearchLookUpEdit1.AutoHeight = false;
            this.repositoryItemSearchLookUpEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSearchLookUpEdit1.Name = "repositoryItemSearchLookUpEdit1";
            this.repositoryItemSearchLookUpEdit1.View = this.gridView1;
            // 
            // gridView1
            // 
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            // 
            // bankAccountDescription_le
            // 
            this.bankAccountDescription_le.Location = new System.Drawing.Point(166, 12);
            this.bankAccountDescription_le.Name = "bankAccountDescription_le";
            this.bankAccountDescription_le.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.bankAccountDescription_le.Properties.Appearance.Options.UseBackColor = true;
            this.bankAccountDescription_le.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, true)});
            this.bankAccountDescription_le.Properties.NullText = "";
            this.bankAccountDescription_le.Properties.ReadOnly = true;
            this.bankAccountDescription_le.Size = new System.Drawing.Size(337, 20);
            this.bankAccountDescription_le.StyleController = this.layoutControl1;
            this.bankAccountDescription_le.TabIndex = 6;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "Root";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem4,
            this.layoutControlItem2});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(515, 377);
            this.layoutControlGroup1.Text = "Root";
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.bankAccountCode_le;
            this.layoutControlItem1.CustomizationFormText = "Bank Account";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(154, 24);
            this.layoutControlItem1.Text = "Bank Account";
            this.layoutControlItem1.TextSize = new System.Drawing.Size(65, 13);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.bankAccountDescription_le;
            this.layoutControlItem4.CustomizationFormText = "layoutControlItem4";
            this.layoutControlItem4.Location = new System.Drawing.Point(154, 0);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(341, 24);
            this.layoutControlItem4.Text = "layoutControlItem4";
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextToControlDistance = 0;
            this.layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.bankRecon_gc;
            this.layoutControlItem2.CustomizationFormText = "layoutControlItem2";
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(495, 333);
            this.layoutControlItem2.Text = "layoutControlItem2";
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextToControlDistance = 0;
            this.layoutControlItem2.TextVisible = false;
            // 
            // navBar
            // 
            this.navBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.navBar.Location = new System.Drawing.Point(515, 0);
            this.navBar.Name = "navBar";
            this.navBar.Size = new System.Drawing.Size(150, 377);
            this.navBar.TabIndex = 5;
            // 
            // BankReconOBForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(665, 377);
            this.Controls.Add(this.layoutControl1);
            this.Controls.Add(this.navBar);
            this.Name = "BankReconOBForm";
            this.Text = "Bank Reconciliation Opening Balance";
            ((System.ComponentModel.ISupportInitialize)(this.bankAccountCode_le.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bankRecon_gc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smallImages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bankRecon_gv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.amount_calc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSearchLookUpEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bankAccountDescription_le.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
