/*
 * Shows the chart of accounts as a tree bound to a ChartOfAccountObjects source, with account
 * types at the root and GL accounts nested below them by parent id. Nav bar buttons and a
 * right-click menu lead to create, edit, delete, print, import and help; the menu items only click
 * the nav bar items, so both paths run the same action. Database writes go through XAF object
 * spaces made from the application given to Setup, so Setup must run before any such action. After
 * a write the form either reloads the whole source or patches the bound row. Dragging a node onto
 * another moves a GL account under a new parent after checks for use and matching type.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils;
using SYSAVEL.ERP.Sys.Utils;
using SYSAVEL.ERP.Sys.Utils.AccessRight;
using DevExpress.XtraBars;
using DevExpress.ExpressApp.Actions;
using DevExpress.Data.Filtering;
using System.Data;
using PelriNo.GL.BusinessObjects;
using PelriNo.Sys.Interfaces;
using DevExpress.XtraTreeList.Nodes;
using System.Collections.Generic;
using DevExpress.XtraNavBar;
using DevExpress.ExpressApp;
using PelriNo.GL.Filters;
using System.Diagnostics;
using PelriNo.GL.Win.Controllers;
using PelriNo.Report.Controllers;

namespace SYSAVEL.ERP.Win.Forms.GL {
	/// <summary>
	/// Ties the form to the GLAccount business type for security; InitActions gives each nav action
	/// the same type as its PersistentType.
	/// </summary>
	[PelriNo.Sys.Security.SecurityType(typeof(PelriNo.BO.GL.GLAccount))]
	public class ChartOfAccounts : Forms.GLBaseForm, IApplicationForm {
		/// <summary>
		/// Created on the first RefreshData, so it is null until OnLoad runs; its Source feeds the
		/// tree, and its current row is what AddNew, Edit and Delete act on.
		/// </summary>
		private PelriNo.GL.BusinessObjects.ChartOfAccountObjects chartOfAccounts;

		/// <summary>
		/// Set only by Setup; actions that create object spaces or controllers use it.
		/// </summary>
		private XafApplication application;
		private DevExpress.XtraTreeList.Blending.XtraTreeListBlending GLAccountBlending;
		private DevExpress.Utils.ImageCollection smallImages;
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.PopupMenu popupMenu1;
		private DevExpress.XtraBars.BarButtonItem new_bbi;
		private DevExpress.XtraBars.BarButtonItem edit_bbi;
		private DevExpress.XtraBars.BarButtonItem delete_bbi;
		private DevExpress.XtraBars.BarButtonItem expandNode_bbi;
		private DevExpress.XtraBars.BarButtonItem expandTree_bbi;
		private DevExpress.XtraBars.BarButtonItem collapseNode_bbi;
		private DevExpress.XtraBars.BarButtonItem collapseTree_bbi;
		private SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance.GLAccountTreeList glAccountTreeList1;
		private SYSAVEL.ERP.Win.UserControls.GenericNavBar navBar;
		private SYSAVEL.ERP.Win.UserControls.FormBanner formBanner1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Wires the context menu, events and nav actions, then sets the column order and widths
		/// that RefreshData's BestFitColumns later adjusts.
		/// </summary>
		public ChartOfAccounts() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// A right click on the tree opens popupMenu1, whose BeforePopup handler in InitEvents
			// decides which items show.
			barManager1.SetPopupContextMenu(glAccountTreeList1.GLAccounts_tree, popupMenu1);
			InitEvents();
			InitActions();
            
            // Visible order becomes AccountCode, MSICCode, SpecialAccountId, CurrencyId; the
            // InputTax and OutputTax columns are appended without an explicit position.
            glAccountTreeList1.GLAccounts_tree.Columns["AccountCode"].VisibleIndex = 1;
            glAccountTreeList1.AppendColumn("MSICCode", null).VisibleIndex = 2;
            glAccountTreeList1.GLAccounts_tree.Columns["SpecialAccountId"].VisibleIndex = 3;
            glAccountTreeList1.GLAccounts_tree.Columns["CurrencyId"].VisibleIndex = 4;
            glAccountTreeList1.AppendColumn("InputTax", null);
            glAccountTreeList1.AppendColumn("OutputTax", null);

            // These indexes are positions in the Columns collection, not the VisibleIndex values
            // set above.
            glAccountTreeList1.GLAccounts_tree.Columns[0].MinWidth = 260;
            glAccountTreeList1.GLAccounts_tree.Columns[1].MinWidth = 100;
            glAccountTreeList1.GLAccounts_tree.Columns[2].MinWidth = 120;
            glAccountTreeList1.GLAccounts_tree.Columns[3].MinWidth = 60;
            glAccountTreeList1.GLAccounts_tree.Columns[2].MinWidth = 60;
            glAccountTreeList1.GLAccounts_tree.Columns[4].MinWidth = 60;
            glAccountTreeList1.GLAccounts_tree.Columns[5].MinWidth = 60;

            // Allows only one node per drag, which matches the DragDrop handler reading a single
            // TreeListNode.
            glAccountTreeList1.GLAccounts_tree.OptionsDragAndDrop.DragNodesMode = DevExpress.XtraTreeList.DragNodesMode.Single;
        }

        /// <summary>
        /// A Guid is matched against the tree key; a string is tried as GLAccountCode first and
        /// then as AccountCode, so "1000" matching no GLAccountCode falls back to the AccountCode
        /// column. Other types, or no match, leave focus unchanged.
        /// </summary>
        public override void LocateTo(object idOrAccountCode) {
            if (idOrAccountCode == null) return;

            TreeListNode foundNode = null;
            if (idOrAccountCode is Guid) {
                foundNode = glAccountTreeList1.GLAccounts_tree.FindNodeByKeyID((Guid)idOrAccountCode);
            }
            else if (idOrAccountCode is string) {
                foundNode = glAccountTreeList1.GLAccounts_tree.FindNodeByFieldValue("GLAccountCode", (string)idOrAccountCode);
                if (foundNode == null) foundNode = glAccountTreeList1.GLAccounts_tree.FindNodeByFieldValue("AccountCode", (string)idOrAccountCode);
            }

            if (foundNode != null) glAccountTreeList1.GLAccounts_tree.FocusedNode = foundNode;
        }

		/// <summary>
		/// Each nav item gets a BaseAction carrying a permission name ("Create", "Write", "Delete",
		/// "Print", or null for Close and Online Help) plus the module and form names; Execute
		/// routes to this form's methods.
		/// </summary>
		private void InitActions() {
			GenericNavBar = navBar;

			#region Menu New
			navBar.NavItemNew.Action = new SYSAVEL.ERP.BaseAction("Create", ModuleName, FormName);
			navBar.NavItemNew.Action.Execute = (o, e) => {
				AddNew();
			};
			#endregion //Menu New

			#region Menu Edit
			navBar.NavItemEdit.Action = new SYSAVEL.ERP.BaseAction("Write", ModuleName, FormName);
			navBar.NavItemEdit.Action.Execute = (o, e) => {
				Edit();
			};
			#endregion //Menu Edit 

			#region Menu Close
			navBar.NavItemClose.Action = new SYSAVEL.ERP.BaseAction(null, ModuleName, FormName);
			navBar.NavItemClose.Action.Execute = (o, e) => CloseWindow();
			#endregion //Menu Close

			#region Menu Print
			navBar.NavItemPrint.Action = new SYSAVEL.ERP.BaseAction("Print", ModuleName, FormName);
			navBar.NavItemPrint.Action.Execute = (o, e) => {
                Print();
			};
			#endregion //Menu Print

            #region Import From
            // Import is an extra link button wrapped as a nav item that needs "Write", like Edit.
            NavBarItemLink impbbi = navBar.AddLinkButton("Import From", ImageLoader.Instance.GetImageInfo("LoadFrom").Image);
            SysavelNavBarItem importItem = new SysavelNavBarItem(impbbi.Item, "Write");
            importItem.Action = new SYSAVEL.ERP.BaseAction("Write", ModuleName, FormName);
            importItem.Action.Execute = (o, e) => {
                ImportFrom();
            };
            navBar.NavButtons.Add(importItem);
            #endregion //Import From

            #region Online Help
            // Online Help has no permission name, so it is built like Close.
            NavBarItemLink helpCmd = navBar.AddLinkButton("Online Help", ImageLoader.Instance.GetImageInfo("Video").Image);
            SysavelNavBarItem cmd = new SysavelNavBarItem(helpCmd.Item, null);
            cmd.Action = new SYSAVEL.ERP.BaseAction(null, ModuleName, FormName);
            cmd.Action.Execute = (o, e) => OpenVideo();
            navBar.NavButtons.Add(cmd);
            #endregion //Online Help

            #region Menu Delete
            navBar.NavItemDelete.Action = new SYSAVEL.ERP.BaseAction("Delete", ModuleName, FormName);
			navBar.NavItemDelete.Action.Execute = (o, e)=>{				
				Delete();
			};
			#endregion //Menu Delete

			// Runs after the import and help buttons are added, so every item in NavButtons that
			// has an action gets the GLAccount type.
			foreach (SysavelNavBarItem nav in navBar.NavButtons) { 
				if (nav.Action != null)	nav.Action.PersistentType = typeof(PelriNo.BO.GL.GLAccount);
			}
		}

		/// <summary>
		/// Opens the "GLAccount_ListView_COA" XAF list view over all GLAccount objects in a new
		/// object space.
		/// </summary>
		void ShowCOAList() {
			IObjectSpace os = application.CreateObjectSpace();

			ShowViewParameters svp = new ShowViewParameters();
			CollectionSource cs = new CollectionSource(os, typeof(PelriNo.BO.GL.GLAccount));
			svp.CreatedView = application.CreateListView("GLAccount_ListView_COA", cs, true);
			application.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));
		}
        #region ImportFrom

        /// <summary>
        /// Opens one of two help videos with Process.Start, chosen by comparing
        /// GlobalData.CountryCode with "MM".
        /// </summary>
        void OpenVideo() {
            if (PelriNo.Sys.GlobalData.CountryCode == "MM") Process.Start("https://youtu.be/vRSAIYhYZVw");
            else Process.Start("https://youtu.be/PmglJoKH0j8");
        }

        void ImportFrom() {
            ChartOfAccountImportWizardController importCOA = application.CreateController<ChartOfAccountImportWizardController>();
            // try open import wizard with a plain unmodified ObjectSpace just after CofA has been delete, otherwise crash
            importCOA.ShowWizard(application.CreateObjectSpace());
            // refresh later after new ObjectSpace just in case the user manage to click NavItemImportFrom when it is still modified
            RefreshData();
        }
        #endregion ImportFrom
        /// <summary>
        /// Hooks tree drag-drop and double-click and sets up the context menu; the New, Edit and
        /// Delete menu items forward to the nav bar items.
        /// </summary>
        void InitEvents() {
			glAccountTreeList1.GLAccounts_tree.DragDrop += new DragEventHandler(glAccounts_tree_DragDrop);
			glAccountTreeList1.GLAccounts_tree.DoubleClick += new EventHandler(GLAccounts_tree_DoubleClick);
			// A right click on empty space cancels the menu; a click on a node focuses it first,
			// so the menu acts on that node.
			popupMenu1.BeforePopup += (object sender, System.ComponentModel.CancelEventArgs e) => {
				DevExpress.XtraTreeList.TreeList tl = glAccountTreeList1.GLAccounts_tree;
				DevExpress.XtraTreeList.TreeListHitInfo info = tl.CalcHitInfo(tl.PointToClient(Control.MousePosition));
				if (info.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Empty) { e.Cancel = true;return; }
				if (info.Node != null)  tl.FocusedNode = info.Node;
				// Delete is enabled only for a clicked node with no children, which matches the
				// guard in Delete.
				delete_bbi.Enabled = info.Node != null && !info.Node.HasChildren;

				collapseNode_bbi.Visibility = BarItemVisibility.Never;
				expandNode_bbi.Visibility = BarItemVisibility.Never;


				// Exactly one of Expand Node and Collapse Node shows, based on the focused node's
				// state; with no focused node neither shows.
				if (tl.FocusedNode != null) {
					if (tl.FocusedNode.Expanded) collapseNode_bbi.Visibility = BarItemVisibility.Always;
					else expandNode_bbi.Visibility = BarItemVisibility.Always;
				}
			};

			new_bbi.ItemClick += new ItemClickEventHandler((object sender, ItemClickEventArgs e) => navBar.NavItemNew.PerformClick());
			edit_bbi.ItemClick += new ItemClickEventHandler((object sender, ItemClickEventArgs e) => navBar.NavItemEdit.PerformClick());
			delete_bbi.ItemClick += new ItemClickEventHandler((object sender, ItemClickEventArgs e) => navBar.NavItemDelete.PerformClick());
			// These handlers use FocusedNode directly; BeforePopup shows them only when a node is
			// focused.
			collapseNode_bbi.ItemClick += new ItemClickEventHandler((object sender, ItemClickEventArgs e) => glAccountTreeList1.GLAccounts_tree.FocusedNode.Expanded = false);
			collapseTree_bbi.ItemClick += new ItemClickEventHandler((object sender, ItemClickEventArgs e) => glAccountTreeList1.GLAccounts_tree.CollapseAll());
			expandNode_bbi.ItemClick += new ItemClickEventHandler((object sender, ItemClickEventArgs e) => glAccountTreeList1.GLAccounts_tree.FocusedNode.ExpandAll());
			expandTree_bbi.ItemClick += new ItemClickEventHandler((object sender, ItemClickEventArgs e) => glAccountTreeList1.GLAccounts_tree.ExpandAll());
		}

		/// <summary>
		/// Detaches the tree, reloads the source (creating it on first use), then rebinds with key
		/// "Id" and the parent field named by chartOfAccounts.ParentId so the tree rebuilds its
		/// hierarchy from the new rows.
		/// </summary>
		public override void RefreshData() {
			DevExpress.XtraTreeList.TreeList dv = glAccountTreeList1.GLAccounts_tree;
			dv.DataSource = null;

			if (chartOfAccounts == null) chartOfAccounts = new PelriNo.GL.BusinessObjects.ChartOfAccountObjects(PelriNo.Common.TableType.GLAccount);
			chartOfAccounts.RefreshData();
			glAccountTreeList1.GLAccounts_tree.DataSource = chartOfAccounts.Source;
			glAccountTreeList1.GLAccounts_tree.KeyFieldName = "Id";
			glAccountTreeList1.GLAccounts_tree.ParentFieldName = chartOfAccounts.ParentId;
			glAccountTreeList1.GLAccounts_tree.RefreshDataSource();
			glAccountTreeList1.GLAccounts_tree.BestFitColumns();
		}
		
		/// <summary>
		/// Only a focused, non-root node without children can be deleted, so account types and
		/// accounts with sub-accounts are refused without a message. An account reported as in use
		/// shows that message and stops.
		/// </summary>
		public override void Delete() {
			if (glAccountTreeList1.GLAccounts_tree.FocusedNode == null || glAccountTreeList1.GLAccounts_tree.FocusedNode.ParentNode == null || glAccountTreeList1.GLAccounts_tree.FocusedNode.HasChildren) return;

			Guid Id = Guid.Empty;

			Guid.TryParse(chartOfAccounts.GetCurrentValue("Id").ToString(), out Id);
			if (Id == Guid.Empty) return;

			string errorMsg = string.Empty;
			if (PelriNo.GL.BusinessObjects.ChartOfAccountObjects.IsGLAccountInUse(Id, ref errorMsg)) {
				SYSAVEL.ERP.Win.SysaVelMessageBox.Show(errorMsg, Text);
				return;
			}



			// Taken before the delete so focus can move to the row shown above the removed one.
			TreeListNode selNode = glAccountTreeList1.GLAccounts_tree.FocusedNode.PrevVisibleNode;
			if (SYSAVEL.ERP.Win.SysaVelMessageBox.Show("Are you sure you want to delete this record?", "Delete GL Account Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes) return;

			// Deletes the bank settings, tax code links and the account in one object space, so
			// the single CommitChanges saves all three or none.
			try {
				//Delete the record.
				using (IObjectSpace os = application.CreateObjectSpace()) {
					//Delete Bank Account Settings
					PelriNo.BO.GL.BankAccountSettings banks = os.FindObject<PelriNo.BO.GL.BankAccountSettings>(new BinaryOperator("GLAccount", Id));
					os.Delete(banks);

					//Delete GLAccountTaxCode Links
					IList<PelriNo.BO.GL.GLAccountTaxCodeLinks> glAcTcLinks = os.GetObjects<PelriNo.BO.GL.GLAccountTaxCodeLinks>(new BinaryOperator("GLAccount", Id));
                    os.Delete(glAcTcLinks);

                    //Delete GL Account
                    PelriNo.BO.GL.GLAccount glAccounts = os.GetObjectByKey<PelriNo.BO.GL.GLAccount>(Id);
					os.Delete(glAccounts);

					os.CommitChanges();
				}
				// The local row is removed only after the commit succeeds; if the commit throws,
				// the catch shows the error and the tree keeps the row.
				chartOfAccounts.DeleteRecord();

				if (selNode != null) glAccountTreeList1.GLAccounts_tree.FocusedNode = selNode;
				
				// refresh static tables for the ones that needed, this ones now are deleted needs to be refreshed
				PelriNo.Helpers.LookUpFieldHelper.RefreshLookUpSource(PelriNo.Common.TableType.TaxCode);
				// Lookup caches for these tables are rebuilt because the deleted account may have
				// appeared in them.
				PelriNo.Helpers.LookUpFieldHelper.RefreshLookUpSource(PelriNo.Common.TableType.Currency);
				PelriNo.Helpers.LookUpFieldHelper.RefreshLookUpSource(PelriNo.Common.TableType.Bank);
				PelriNo.Helpers.LookUpFieldHelper.RefreshLookUpSource(PelriNo.Common.TableType.BankAccount);
			} catch (Exception ex) {
				SYSAVEL.ERP.Win.SysaVelMessageBox.Show("Failed to delete gl account!\r\n" + ex.Message, Text);
			}
		}
		
		/// <summary>
		/// Adds a child under the focused row, whose Id becomes the new account's parent. A parent
		/// reported as in use is refused with its message. If the row's AccountId is empty or not a
		/// Guid, the parent's own Id is used instead, as for an account type row. The parent's DRCR
		/// and SpecialAccountId go to the edit form. After OK the tree reloads and the parent is
		/// refocused and expanded.
		/// </summary>
		public override void AddNew() {
            if (glAccountTreeList1.GLAccounts_tree.FocusedNode == null) return;
			
			DataRowView current = chartOfAccounts.Source.Current as DataRowView;

			Guid id = Guid.Empty;
			Guid.TryParse(current.Row["Id"].ToString(), out id);
			if (id == Guid.Empty) return;


			string errorMsg = string.Empty;
			if (PelriNo.GL.BusinessObjects.ChartOfAccountObjects.IsGLAccountInUse(id, ref errorMsg)) {
				SYSAVEL.ERP.Win.SysaVelMessageBox.Show(errorMsg, Text);
				return;
			}

			Guid acctId = Guid.Empty;
			Guid.TryParse(current.Row["AccountId"].ToString(), out acctId);
			if (acctId == Guid.Empty) acctId = id;
			int type = 0;
			int.TryParse(current.Row["SpecialAccountId"].ToString(), out type);
			// A MAC SpecialAccountId on the parent is not passed on; the child starts with 0.
			// Empty or non-numeric values also give 0, because TryParse leaves 0.
			if (type == (int)PelriNo.Common.SAType.MAC) type = 0;

			GLAccountEdit glForm = new GLAccountEdit(id, acctId, current.Row["DRCR"].ToString(), type);
			if (glForm.ShowDialog() == DialogResult.OK) { 
				RefreshData();
				DevExpress.XtraTreeList.Nodes.TreeListNode nd = glAccountTreeList1.GLAccounts_tree.FindNodeByKeyID(id);
				glAccountTreeList1.GLAccounts_tree.FocusedNode = nd;
				nd.ExpandAll();
			}
		}
		
		/// <summary>
		/// Root nodes are account types: AccountEdit updates the row's Description in place without
		/// a reload. Other nodes open GLAccountEdit, then the source is reloaded and the edited
		/// account made current again.
		/// </summary>
		public override void Edit() {
			if (glAccountTreeList1.GLAccounts_tree.FocusedNode == null) return;

			DataRowView current = chartOfAccounts.Source.Current as DataRowView;
            Guid id = Guid.Empty;
            Guid.TryParse(current.Row["Id"].ToString(), out id);

            #region AccountTypes
            if (glAccountTreeList1.GLAccounts_tree.FocusedNode.ParentNode == null) {
                using(AccountEdit accntEdit = new AccountEdit(id) { IsEditing = true }) {
                    if (accntEdit.ShowDialog() == DialogResult.OK) current.Row["Description"] = accntEdit.AccountType.Description;
                }            
            }
            #endregion
            else { 
                #region GLAccount
                using (GLAccountEdit glAccountForm = new GLAccountEdit(id)) {
                    if (glAccountForm.ShowDialog() == DialogResult.OK) {
						RefreshData();
						// Find gives the reloaded row's index for the same Id, and setting
						// Position makes it the current row.
						chartOfAccounts.Source.Position = chartOfAccounts.Source.Find("Id", id);
					}
				}
				#endregion
			}
		}

		public override void Search() { 
		}

		/// <summary>
		/// Opens the report filter form for ChartOfAccountFilter through an XAF controller.
		/// </summary>
		public override void Print() {
			Type type = typeof(ChartOfAccountFilter);
			ShowReportFilterFormWindowController showReportController = application.CreateController<ShowReportFilterFormWindowController>();
			showReportController.ShowReportFilterForm(type);
		}

		public override void DisplayBalance() { 
		}

		public override void Help() { 
		}

		/// <summary>
		/// The first data load happens here. The first root node is then focused and the whole tree
		/// collapsed.
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			formBanner1.Title.Text = Text;
			formBanner1.BannerPanel.Appearance.BackColor2 = BackColor;

			// Typing to search expands collapsed branches to reach matching nodes.
			glAccountTreeList1.GLAccounts_tree.OptionsBehavior.ExpandNodesOnIncrementalSearch = true;

			RefreshData();

			if (glAccountTreeList1.GLAccounts_tree.Nodes.Count > 0) glAccountTreeList1.GLAccounts_tree.FocusedNode = glAccountTreeList1.GLAccounts_tree.Nodes[0];
			glAccountTreeList1.GLAccounts_tree.CollapseAll();
		}

        /// <summary>
        /// Opens Edit only for double-clicks on a cell or the row indicator, so clicks on expand
        /// buttons or headers do nothing.
        /// </summary>
        private void GLAccounts_tree_DoubleClick(object sender, EventArgs e) {

			DevExpress.XtraTreeList.TreeList tl = glAccountTreeList1.GLAccounts_tree;
			DevExpress.XtraTreeList.TreeListHitInfo info = tl.CalcHitInfo(tl.PointToClient(Control.MousePosition));
			if (info.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell || info.HitInfoType == DevExpress.XtraTreeList.HitInfoType.RowIndicator) {
				Edit();
			}
		}

		/// <summary>
		/// The target is the node under the cursor at drop time and may be null, which
		/// MoveGLAccount ignores. Root nodes cannot be dragged.
		/// </summary>
		private void glAccounts_tree_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
			DevExpress.XtraTreeList.Nodes.TreeListNode dragNode = e.Data.GetData(typeof(DevExpress.XtraTreeList.Nodes.TreeListNode)) as DevExpress.XtraTreeList.Nodes.TreeListNode;
			DevExpress.XtraTreeList.Nodes.TreeListNode targetNode = glAccountTreeList1.GLAccounts_tree.CalcHitInfo(glAccountTreeList1.GLAccounts_tree.PointToClient(Cursor.Position)).Node;
			if (dragNode.ParentNode == null) {
				SYSAVEL.ERP.Win.SysaVelMessageBox.Show(string.Format("You cannot move {0} because it is a system default GLAccount", dragNode.GetValue(0)));
				return;
			}
			MoveGLAccount(dragNode, targetNode);
		}

		/// <summary>
		/// node.Id is used as the row index into Source. A target reported as in use blocks the
		/// move. The target loads as AccountType at level 0 and as GLAccount otherwise. The type
		/// match check applies only when some leaf under the dragged node is in use. After
		/// confirmation the parent link is changed, committed, and the bound row patched.
		/// </summary>
		private void MoveGLAccount(DevExpress.XtraTreeList.Nodes.TreeListNode node, DevExpress.XtraTreeList.Nodes.TreeListNode targetNode) {
			if (node.Level == 0 || targetNode == null) return;

			DataRowView dragBM = chartOfAccounts.Source[node.Id] as DataRowView;
			DataRowView targetBM = chartOfAccounts.Source[targetNode.Id] as DataRowView;
			System.Guid targetId = Guid.Empty;
			System.Guid glAccntId = Guid.Empty;
			System.Guid.TryParse(targetBM.Row["Id"].ToString(), out targetId);
			System.Guid.TryParse(dragBM.Row["Id"].ToString(), out glAccntId);

			string errorMsg = string.Empty;
			if (PelriNo.GL.BusinessObjects.ChartOfAccountObjects.IsGLAccountInUse(targetId, ref errorMsg)) {
				SYSAVEL.ERP.Win.SysaVelMessageBox.Show(errorMsg);
				return;
			}

			using (IObjectSpace os = application.CreateObjectSpace()) {
				PelriNo.BO.GL.GLAccount glAccount = os.GetObjectByKey<PelriNo.BO.GL.GLAccount>(glAccntId);
				PelriNo.BO.GL.IAccountSimple target = null;
				if (targetNode.Level == 0) {
					target = os.GetObjectByKey<PelriNo.BO.GL.AccountType>(targetNode["Id"]);
				}
				else target = os.GetObjectByKey<PelriNo.BO.GL.GLAccount>(targetId);

				PelriNo.BO.GL.GLAccountValidator glValidator = new PelriNo.BO.GL.GLAccountValidator(os);
				if (IsDescentGLInUse(node) && !glValidator.IsAccountTypeMatch(glAccount, target)) {
					SYSAVEL.ERP.Win.SysaVelMessageBox.Show("Can not hook a GL Account to another GL Account that has different special type or different Account type.", MessageBoxIcon.Asterisk);
					return;
				}

                if (SYSAVEL.ERP.Win.SysaVelMessageBox.Show(string.Format("Are you sure you want to move {0} to {1}", node.GetValue(0), targetNode.GetValue(0)), "Move GL Account", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No) return;

				try {
					// The old parent is marked modified so the commit saves it together with the
					// account and the new parent.
					if (glAccount.SubAccount != null) os.SetModified(glAccount.SubAccount);

					if (target is PelriNo.BO.GL.GLAccount) {
						glAccount.SubAccount = target as PelriNo.BO.GL.GLAccount;
						os.SetModified(target);
					}
					else {
						// A move onto an account type clears the sub-account link and sets the
						// account type instead.
						glAccount.SubAccount = null;
						glAccount.AccountType = target as PelriNo.BO.GL.AccountType;
					}
					
					os.CommitChanges();

					// Patches the bound row to the saved state so the tree shows the new parent
					// without a full reload; SAType.NONE is stored as DBNull.
					dragBM.Row["ParentId"] = targetId;
					PelriNo.Common.SAType type = glAccount.SACode;
					if (type == PelriNo.Common.SAType.NONE)
						dragBM.Row["SpecialAccountId"] = DBNull.Value;
					else
						dragBM.Row["SpecialAccountId"] = (int)type;
					dragBM.Row["AccountId"] = ((PelriNo.BO.GL.IAccountSimple)glAccount).AccountId;
				}
				catch (Exception ex) {
					SYSAVEL.ERP.Win.SysaVelMessageBox.Show(ex.Message);
				}
			}
		}

		/// <summary>
		/// Checks only leaf nodes; a branch returns true at its first child subtree with a leaf in
		/// use. For example, children A (unused) and B (in use) give true after visiting B. The
		/// error text is discarded.
		/// </summary>
		private bool IsDescentGLInUse(DevExpress.XtraTreeList.Nodes.TreeListNode node) {
			if (!node.HasChildren) {
				Guid glAccountId = (Guid)node["Id"];
				string errorMsg = string.Empty;
				return PelriNo.GL.BusinessObjects.ChartOfAccountObjects.IsGLAccountInUse(glAccountId, ref errorMsg);
			}
			else {
				foreach (DevExpress.XtraTreeList.Nodes.TreeListNode child in node.Nodes) {
					if (IsDescentGLInUse(child)) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Ctrl+Shift+Right expands all nodes and Ctrl+Shift+Left collapses all; the base handler
		/// still runs for every key.
		/// </summary>
		protected override void SysaVelBaseForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.Control && e.Shift) {
				switch (e.KeyCode) {
					case Keys.Right :
						glAccountTreeList1.GLAccounts_tree.ExpandAll();
						break;
					case Keys.Left :
						glAccountTreeList1.GLAccounts_tree.CollapseAll();
						break;
				}
			}

			base.SysaVelBaseForm_KeyDown(sender, e);
		}
		/// <summary>
		/// Keeps the banner's gradient end color matching the form's background.
		/// </summary>
		private void ChartOfAccounts_BackColorChanged(object sender, System.EventArgs e) {
			formBanner1.BannerPanel.Appearance.BackColor2 = BackColor;
		}

		/// <summary>
		/// Must be called before any action that needs the XAF application.
		/// </summary>
		public void Setup(XafApplication application) {
			this.application = application;
		}

		/// <summary>
		/// Disposing the container also disposes the components created with it: the image
		/// collection, bar manager and popup menu.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: seven bar items with ids 0 to 6 and MaxItemId 7, a popup with
		/// separators before the node and tree groups, the nav bar docked right, the banner on top,
		/// and the tree added first so it fills the space left over.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartOfAccounts));
			this.smallImages = new DevExpress.Utils.ImageCollection(this.components);
			this.GLAccountBlending = new DevExpress.XtraTreeList.Blending.XtraTreeListBlending();
			this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.new_bbi = new DevExpress.XtraBars.BarButtonItem();
			this.edit_bbi = new DevExpress.XtraBars.BarButtonItem();
			this.delete_bbi = new DevExpress.XtraBars.BarButtonItem();
			this.expandNode_bbi = new DevExpress.XtraBars.BarButtonItem();
			this.expandTree_bbi = new DevExpress.XtraBars.BarButtonItem();
			this.collapseNode_bbi = new DevExpress.XtraBars.BarButtonItem();
			this.collapseTree_bbi = new DevExpress.XtraBars.BarButtonItem();
			this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
			this.glAccountTreeList1 = new SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance.GLAccountTreeList();
			this.navBar = new SYSAVEL.ERP.Win.UserControls.GenericNavBar();
			this.formBanner1 = new SYSAVEL.ERP.Win.UserControls.FormBanner();
			((System.ComponentModel.ISupportInitialize)(this.smallImages)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
			this.SuspendLayout();
			smallImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("smallImages.ImageStream")));
			barManager1.DockControls.Add(this.barDockControlTop);
			barManager1.DockControls.Add(this.barDockControlBottom);
			barManager1.DockControls.Add(this.barDockControlLeft);
			barManager1.DockControls.Add(this.barDockControlRight);
			barManager1.Form = this;
			barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
																			 this.new_bbi,
																			 this.edit_bbi,
																			 this.delete_bbi,
																			 this.expandNode_bbi,
																			 this.expandTree_bbi,
																			 this.collapseNode_bbi,
																			 this.collapseTree_bbi});
			this.barManager1.MaxItemId = 7;
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Size = new System.Drawing.Size(784, 0);
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 562);
			this.barDockControlBottom.Size = new System.Drawing.Size(784, 0);
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 562);
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(784, 0);
			this.barDockControlRight.Size = new System.Drawing.Size(0, 562);
			this.new_bbi.Caption = "New";
			this.new_bbi.Id = 0;
			this.new_bbi.Name = "new_bbi";
			this.edit_bbi.Caption = "Edit";
			this.edit_bbi.Id = 1;
			this.edit_bbi.Name = "edit_bbi";
			this.delete_bbi.Caption = "Delete";
			this.delete_bbi.Id = 2;
			this.delete_bbi.Name = "delete_bbi";
			this.expandNode_bbi.Caption = "Expand Node";
			this.expandNode_bbi.GroupIndex = 1;
			this.expandNode_bbi.Id = 3;
			this.expandNode_bbi.Name = "expandNode_bbi";
			this.expandTree_bbi.Caption = "Expand All";
			this.expandTree_bbi.GroupIndex = 1;
			this.expandTree_bbi.Id = 4;
			this.expandTree_bbi.Name = "expandTree_bbi";
			this.collapseNode_bbi.Caption = "Collapse Node";
			this.collapseNode_bbi.GroupIndex = 2;
			this.collapseNode_bbi.Id = 5;
			this.collapseNode_bbi.Name = "collapseNode_bbi";
			this.collapseTree_bbi.Caption = "Collapse All";
			this.collapseTree_bbi.GroupIndex = 2;
			this.collapseTree_bbi.Id = 6;
			this.collapseTree_bbi.Name = "collapseTree_bbi";
			this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																									new DevExpress.XtraBars.LinkPersistInfo(this.new_bbi),
																									new DevExpress.XtraBars.LinkPersistInfo(this.edit_bbi),
																									new DevExpress.XtraBars.LinkPersistInfo(this.delete_bbi),
																									new DevExpress.XtraBars.LinkPersistInfo(this.expandNode_bbi, true),
																									new DevExpress.XtraBars.LinkPersistInfo(this.collapseNode_bbi),
																									new DevExpress.XtraBars.LinkPersistInfo(this.expandTree_bbi, true),
																									new DevExpress.XtraBars.LinkPersistInfo(this.collapseTree_bbi)});
			this.popupMenu1.Manager = this.barManager1;
			this.popupMenu1.Name = "popupMenu1";
			this.glAccountTreeList1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.glAccountTreeList1.Location = new System.Drawing.Point(0, 70);
			this.glAccountTreeList1.Name = "glAccountTreeList1";
			this.glAccountTreeList1.Size = new System.Drawing.Size(634, 492);
			this.glAccountTreeList1.TabIndex = 27;
			this.navBar.ContainerId = null;
			this.navBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.navBar.DockParent = this.navBar;
			this.navBar.Location = new System.Drawing.Point(634, 0);
			this.navBar.MinimumSize = new System.Drawing.Size(150, 0);
			this.navBar.Name = "navBar";
			this.navBar.Size = new System.Drawing.Size(150, 562);
			this.navBar.TabIndex = 33;
			this.formBanner1.Dock = System.Windows.Forms.DockStyle.Top;
			this.formBanner1.Location = new System.Drawing.Point(0, 0);
			this.formBanner1.MaximumSize = new System.Drawing.Size(0, 70);
			this.formBanner1.MinimumSize = new System.Drawing.Size(300, 50);
			this.formBanner1.Name = "formBanner1";
			this.formBanner1.Size = new System.Drawing.Size(634, 70);
			this.formBanner1.TabIndex = 39;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(784, 562);
			this.Controls.Add(this.glAccountTreeList1);
			this.Controls.Add(this.formBanner1);
			this.Controls.Add(this.navBar);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "ChartOfAccounts";
			this.Text = "Chart Of Accounts";
			this.BackColorChanged += new System.EventHandler(this.ChartOfAccounts_BackColorChanged);
			((System.ComponentModel.ISupportInitialize)(this.smallImages)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
			this.ResumeLayout(false);

		}

	}
}
