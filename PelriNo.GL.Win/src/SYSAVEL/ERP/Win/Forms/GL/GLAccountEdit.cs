/*
 * Edits one general ledger account in a form. A constructor either loads an existing account by
 * Id, or builds a new one under a parent account or an account type, all inside one private unit
 * of work. On load, the form binds the lookups and copies the account, its bank settings and its
 * tax-code links into the editors. It then shows or hides sections by enabled modules, country
 * code and the selected special account type. Saving copies the editors back into the objects
 * while recording old and new values per field, then validates, commits, saves notes and, when the
 * audit module is on, writes audit rows by direct SQL from those recorded values.
 */
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraPivotGrid;
using SYSAVEL.ERP.BusinessObjects;
using SYSAVEL.ERP.BusinessObjects.GL;
using SYSAVEL.ERP.Sys.Plugin.Base;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using SYSAVEL.ERP.Win.UserControls;
using SYSAVEL.ERP.Win.UserControls.Editors;
using PelriNo.AuditTrail;
using PelriNo.BO;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.Sales;
using PelriNo.Common;
using PelriNo.GL.BusinessObjects;
using PelriNo.Helpers;
using PelriNo.Sys;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace SYSAVEL.ERP.Win.Forms.GL
{
	public partial class GLAccountEdit : SysaVelBaseForm
	{
		public event EventHandler SettingsChanged = null;
		/// <summary>
		/// Raised after a successful save with an AlertInfo passed as the sender, so handlers must
		/// cast the sender rather than read the event args.
		/// </summary>
		public event EventHandler AlertMessageDispatched;

		/// <summary>
		/// Every object the form reads or creates lives in this unit of work. Nothing reaches the
		/// database until Save calls CommitChanges, and Dispose releases it.
		/// </summary>
		private DevExpress.Xpo.UnitOfWork _uow = new DevExpress.Xpo.UnitOfWork();
		public PelriNo.BO.GL.GLAccount GLAccount { get; set; }
		public PelriNo.BO.GL.BankAccountSettings BankAccountSetting { get; set; }
		public GLAccountTaxCodeLinks GLAccountTaxCodeLinks { get; set; }
		/// <summary>
		/// Audit scratch map filled by WriteValues. Each audited field gets a "Name_Old" entry and,
		/// only when its value changed, a "Name_New" entry. Save pairs these up to write one audit
		/// row per changed field.
		/// </summary>
		Dictionary<string, string> EditedFields = new Dictionary<string, string>();

		/// <summary>
		/// Shared by both public constructors, so the designer controls, the Enter-moves-next
		/// behaviour and the save and close actions exist before either constructor loads data.
		/// </summary>
		private GLAccountEdit()
		{
			SettingsChanged = null;
			InitializeComponent();
			SysaVelLayoutHelper.EnterMoveNextControl(this.accounts_dlc, true);

			InitActions();
		}

		public GLAccountEdit(Guid id)
			: this()
		{
			// Loads the account through this form's unit of work, so later edits and the commit
			// all go through _uow.
			GLAccount = _uow.GetObjectByKey<PelriNo.BO.GL.GLAccount>(id);
			// Takes the first bank settings row that points at this account, or null when none
			// exists. WriteValues creates a row later if the settings tab is shown.
			BankAccountSetting = _uow.Query<PelriNo.BO.GL.BankAccountSettings>()
                                     .Where(o => o.GLAccount == GLAccount)
                                     .FirstOrDefault();

			if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue.GSTModule, ModuleType.Professional))
			{
				// With the GST module on, an account without a tax-code link row gets a new one in
				// the unit of work. ReadValues and WriteValues can then treat the link object as
				// present, and it is stored with the next commit.
				GLAccountTaxCodeLinks = _uow.Query<GLAccountTaxCodeLinks>()
											.Where(o => o.GLAccount.Id == id)
											.FirstOrDefault();
				if (GLAccountTaxCodeLinks == null)
				{
					GLAccountTaxCodeLinks = new GLAccountTaxCodeLinks(_uow) { GLAccount = GLAccount };
				}
			}
		}

		/// <summary>
		/// Builds an unsaved account. specialAccId is looked up as an int key, and drcr is parsed
		/// by enum name, e.g. "CR". An unparsable string leaves drcrEnd at default(DRCR).
		/// </summary>
		public GLAccountEdit(Guid parentId, Guid accountId, string drcr, int specialAccId)
			: this()
		{
			SpecialAccounts sa = _uow.GetObjectByKey<SpecialAccounts>(specialAccId);
			Currencies cur = _uow.GetObjectByKey<Currencies>(GlobalData.Instance.LocalCurrencyId);
			DRCR drcrEnd;
			Enum.TryParse(drcr, out drcrEnd);

			// Cash-flow inclusion starts true only for the BAC, BOAC and CAC special accounts,
			// matching what the special-account handler sets. sa is null when the key has no row,
			// which makes the flag false.
			GLAccount = new PelriNo.BO.GL.GLAccount(_uow)
			{
				DRCR = drcrEnd,
				SpecialAccount = sa,
                IncludeInCashFlowForecastAdvisor = sa?.Id == (int)SAType.BAC || sa?.Id == (int)SAType.BOAC || sa?.Id == (int)SAType.CAC,
                                   
                IsActive = true,
				IsCreditCard = false,
				Currency = cur
			};

			AccountType at = _uow.GetObjectByKey<AccountType>(accountId);
			PelriNo.BO.GL.GLAccount parentAcc = _uow.GetObjectByKey<PelriNo.BO.GL.GLAccount>(parentId);

			// A parent account takes precedence: when it exists, only SubAccount is set and the
			// type from accountId is not assigned.
			if (parentAcc != null)
				GLAccount.SubAccount = parentAcc;
			else
				GLAccount.AccountType = at;


			if (GLAccount.BankAccountSettings != null)
				BankAccountSetting = GLAccount.BankAccountSettings.FirstOrDefault();

			if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue.GSTModule, ModuleType.Professional))
			{
				// Always a fresh link here, since an account built in this constructor has no
				// stored link row to load.
				GLAccountTaxCodeLinks = new GLAccountTaxCodeLinks(_uow) { GLAccount = GLAccount };
			}
		}

		private void InitActions()
		{
			this.GenericNavBar = navBar;

			// Binds Save and CloseWindow to the navigation bar items.
			navBar.NavItemSave.Action = new BaseAction("Write", "", "", delegate (Object o, SYSAVEL.ERP.Sys.Utils.Interfaces.ActionExecuteEventArgs e)
			{
				Save();
			});
			navBar.NavItemSave.Action.PersistentType = typeof(PelriNo.BO.GL.GLAccount);

			navBar.NavItemClose.Action = new BaseAction(null, null, null, delegate (Object o, SYSAVEL.ERP.Sys.Utils.Interfaces.ActionExecuteEventArgs e)
			{
				CloseWindow();
			});
		}

		public override void CloseWindow()
		{
			base.CloseWindow();
		}

		public override void Save()
		{
			// Validate pushes any pending editor text into EditValue before WriteValues reads the
			// controls.
			layoutControl1.Validate();

			try
			{
				// Cleared first because WriteValues uses Dictionary.Add, which throws on a
				// duplicate key. Keys left from an earlier save attempt on the same form would
				// otherwise break the second attempt.
				EditedFields.Clear();

				// Values go into the business objects before validation because
				// ValidateUniqueAccountCode and ValidateAPLAC check the account object, not the
				// editors. When validation fails, the written values stay uncommitted in the unit
				// of work until the next save.
				WriteValues();
				if (!ValidateInput())
					return;

				bool newGlAccount = false;
				// An empty Id marks a new account. Assigning the Id here lets the bank settings
				// row and the audit rows refer to it, and newGlAccount selects the created branch
				// rather than the changed branch of the audit code.
				if (GLAccount.Id == Guid.Empty)
				{
					GLAccount.Id = Guid.NewGuid();
					if (this.ShouldSaveBankAccountSetting)
						BankAccountSetting.GLAccount = GLAccount;
					newGlAccount = true;
				}
				// Commits the account, its bank settings and its tax-code links together.
				_uow.CommitChanges();

				// LoadNotes gave a new account's notes control an empty Id, so the committed Id is
				// set before the notes are saved.
				this.sysaVelNotes1.MasterId = GLAccount.Id;
				this.sysaVelNotes1.SaveNotes();

				//Save audit trails
				if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue.AuditTrail, ModuleType.Professional))
				{
					// The client address, machine name and XPO object type ids are gathered once
					// for all audit rows below. A missing address provider yields empty strings.
					IClientAddressProvider cap = SysaVelAuditTrailModule.ClientAddressProvider;
					DevExpress.Xpo.Metadata.XPClassInfo xpcGLA = _uow.GetClassInfo(typeof(PelriNo.BO.GL.GLAccount));
					var xpotypeGLA = _uow.GetObjectType(xpcGLA);
					DevExpress.Xpo.Metadata.XPClassInfo xpcWeakRef = _uow.GetClassInfo(typeof(DevExpress.Persistent.BaseImpl.AuditedObjectWeakReference));
					var xpotypeWeakRef = _uow.GetObjectType(xpcWeakRef);
					DevExpress.Xpo.Metadata.XPClassInfo xpcADIP = _uow.GetClassInfo(typeof(AuditTrailData));
					var xpotypeADIP = _uow.GetObjectType(xpcADIP);
					string ipAddress = (cap != null ? cap.IpAddress : null) ?? string.Empty;
					string machineName = (cap != null ? cap.MachineName : null) ?? string.Empty;

					if (newGlAccount)
					{
						// One Guid keys both the XPWeakReference row and its
						// AuditedObjectWeakReference row. Later edits find the audited object
						// through the GuidId column of that second row.
						var weakRefId = Guid.NewGuid();

						//Add weak reference
						_uow.ExecuteNonQuery("INSERT INTO XPWeakReference(Oid, TargetType, TargetKey, OptimisticLockField, ObjectType) VALUES (@Oid, @TargetType, @TargetKey, 0, @ObjectType)",
							new string[] { "@Oid", "@TargetType", "@TargetKey", "@ObjectType" },
							new object[] {
								weakRefId.ToString(),
								xpotypeGLA.Oid,
								"[Guid]'" + GLAccount.Id.ToString() + "'",
								xpotypeWeakRef.Oid });

						//Add audit object weak ref
						_uow.ExecuteNonQuery("INSERT INTO AuditedObjectWeakReference(Oid, GuidId, DisplayName) VALUES  (@Oid, @GuidId, @DisplayName)",
							new string[] { "@Oid", "@GuidId", "@DisplayName" },
							new object[] {
								weakRefId.ToString(),
								GLAccount.Id.ToString(),
								GLAccount.GLAccountCode + ": " + GLAccount.Description });

						//Add audit data item persistent
						Guid guidAuditTrail = Guid.NewGuid();
						// The created row records "N/A" as both the old and the new value, with an
						// empty property name.
						_uow.ExecuteNonQuery("INSERT INTO AuditDataItemPersistent(Oid, UserName, ModifiedOn, OperationType, Description, AuditedObject, OldValue, NewValue, PropertyName, OptimisticLockField, ObjectType, IpAddress, MachineName) VALUES  (@Oid, @UserName, @ModifiedOn, 'ObjectCreated', @Description, @AuditedObject, @OldValue, @NewValue, '', 0, @ObjectType, @IpAddress, @MachineName)",
							new string[] { "@Oid", "@UserName", "@ModifiedOn", "@Description", "@AuditedObject", "@OldValue", "@NewValue", "@ObjectType", "@IpAddress", "@MachineName" },
							new object[] {
								guidAuditTrail.ToString(),
								DevExpress.ExpressApp.SecuritySystem.CurrentUserName ?? string.Empty,
								DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
								"ObjectCreated: " + GLAccount.GLAccountCode + ": " + GLAccount.Description + "; " + "N/A" + "; " + "N/A" + "; " + "N/A",
								weakRefId.ToString(),
								"N/A",
								"N/A",
								xpotypeADIP.Oid,
								ipAddress,
								machineName });
					}
					else
					{
						// Finds the audited-object reference written when the account was created.
						// The result is null or empty when there is none, which selects the insert
						// below that omits the AuditedObject column.
						var oid = _uow.ExecuteScalar("SELECT TOP 1 Oid FROM AuditedObjectWeakReference WHERE GuidId = @GuidId",
							new string[] { "@GuidId" },
							new object[] { GLAccount.Id.ToString() })?.ToString();

						// One timestamp is shared by every audit row written in this save.
						var modifiedOn = DateTime.Now;
						// Example: Description changed from "CASH" to "PETTY CASH" leaves
						// Description_Old and Description_New. The key "Description_Old" yields
						// property "Description", the lookup finds "Description_New", and one row
						// is written. Fields that did not change have no _New entry and produce no
						// row.
						var editedFieldKeys = EditedFields
											.Where(a => a.Key.IndexOf("_Old") > 0);
						foreach (var keyValuePair in editedFieldKeys)
						{
							Guid guidAuditTrail = Guid.NewGuid();

							var propertyName = keyValuePair.Key.Replace("_Old", "");
							// A null old value, such as a previously blank Description2, is
							// recorded as "N/A".
							var oldValue = keyValuePair.Value != null ? keyValuePair.Value : "N/A";
							string newValue;
							EditedFields.TryGetValue(propertyName + "_New", out newValue);

							if (newValue != null)
							{
								if (!String.IsNullOrEmpty(oid))
									_uow.ExecuteNonQuery("INSERT INTO AuditDataItemPersistent(Oid, UserName, ModifiedOn, OperationType, Description, AuditedObject, OldValue, NewValue, PropertyName, OptimisticLockField, ObjectType, IpAddress, MachineName) VALUES  (@Oid, @UserName, @ModifiedOn, 'ObjectChanged', @Description, @AuditedObject, @OldValue, @NewValue, @PropertyName, 0, @ObjectType, @IpAddress, @MachineName)",
										new string[] { "@Oid", "@UserName", "@ModifiedOn", "@Description", "@AuditedObject", "@OldValue", "@NewValue", "@PropertyName", "@ObjectType", "@IpAddress", "@MachineName" },
										new object[] {
											guidAuditTrail.ToString(),
											DevExpress.ExpressApp.SecuritySystem.CurrentUserName ?? string.Empty,
											modifiedOn.ToString("yyyy-MM-dd HH:mm:ss"),
											"ObjectChanged: " + GLAccount.GLAccountCode + ": " + GLAccount.Description + "; " + propertyName + "; " + oldValue + "; " + newValue,
											oid,
											oldValue,
											newValue,
											propertyName,
											xpotypeADIP.Oid,
											ipAddress,
											machineName });
								else
									_uow.ExecuteNonQuery("INSERT INTO AuditDataItemPersistent(Oid, UserName, ModifiedOn, OperationType, Description, OldValue, NewValue, PropertyName, OptimisticLockField, ObjectType, IpAddress, MachineName) VALUES  (@Oid, @UserName, @ModifiedOn, 'ObjectChanged', @Description, @OldValue, @NewValue, @PropertyName, 0, @ObjectType, @IpAddress, @MachineName)",
										new string[] { "@Oid", "@UserName", "@ModifiedOn", "@Description", "@OldValue", "@NewValue", "@PropertyName", "@ObjectType", "@IpAddress", "@MachineName" },
										new object[] {
											guidAuditTrail.ToString(),
											DevExpress.ExpressApp.SecuritySystem.CurrentUserName ?? string.Empty,
											modifiedOn.ToString("yyyy-MM-dd HH:mm:ss"),
											"ObjectChanged: " + GLAccount.GLAccountCode + ": " + GLAccount.Description + "; " + propertyName + "; " + oldValue + "; " + newValue,
											oldValue,
											newValue,
											propertyName,
											xpotypeADIP.Oid,
											ipAddress,
											machineName });
							}
						}
					}
				}

				//refresh lookup source
				LookUpFieldHelper.RefreshLookUpSource(TableType.GLBankAccount);
				// Refreshes the cached sub-ledger pick lists, together with the bank account list
				// refreshed above, so lists opened afterwards reflect the saved account.
				LookUpFieldHelper.RefreshLookUpSource(TableType.PaymentSubLedger);
				LookUpFieldHelper.RefreshLookUpSource(TableType.ReceiptSubLedger);
				LookUpFieldHelper.RefreshLookUpSource(TableType.ExpenseClaimSubLedger);

				AlertMessage("GL Accounts", "GL Account info was saved successfully");
				// DialogResult OK tells the caller that the save went through. Validation failures
				// return before this line and leave it unchanged.
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception e)
			{
				// An exception from any step above is shown to the user instead of propagating,
				// and DialogResult is left unchanged.
				SysaVelMessageBox.Show("Failed to save record. \r\n" + e.Message, "Save GL Account Error");
			}
		}

		/// <summary>
		/// Checks run in order and stop at the first failure, focusing the editor at fault: empty
		/// code, empty description, duplicate code, then the single-APLAC rule. Text is trimmed, so
		/// a code made only of spaces counts as empty.
		/// </summary>
		private bool ValidateInput()
		{
			if (GLAccountCodeTextEdit.Text.Trim() == string.Empty)
			{
				SysaVelMessageBox.Show("GL Account code can not be empty.", this.Text);
				GLAccountCodeTextEdit.Focus();
				return false;
			}
			else if (DescriptionTextEdit.Text.Trim() == string.Empty)
			{
				SysaVelMessageBox.Show("GL Account description can not be empty.", this.Text);
				DescriptionTextEdit.Focus();
				return false;
			}
			else if (!GLAccount.ValidateUniqueAccountCode())
			{
				SysaVelMessageBox.Show(String.Format("Account Code {0} exists!\r\nPlease use another code for this account.", GLAccountCodeTextEdit.Text));
				GLAccountCodeTextEdit.Focus();
				GLAccountCodeTextEdit.SelectAll();
				return false;
			}
			else
			{
				// The APLAC check runs only when the account itself is set to APLAC.
				if (GLAccount.SACode == SAType.APLAC)
				{
					if (!GLAccount.ValidateAPLAC())
					{
						SysaVelMessageBox.Show("You can only have one Accumulated Profit & Loss Account!", MessageBoxIcon.Information);
						return false;
					}
				}

				return true;
			}

		}

		/// <summary>
		/// True when at least one GLTransactions row refers to this account. InitControls uses it
		/// to lock the currency of a bank account.
		/// </summary>
		private bool AccountHasTransaction(PelriNo.BO.GL.GLAccount GLAccount)
		{
			Guid GLAccountId = GLAccount.Id;
			object obj = _uow.ExecuteScalar("SELECT top 1 Id FROM GLTransactions WHERE GLAccountId = @GLAccountId", 
				new string[] { "@GLAccountId" }, 
				new object[] { GLAccountId });
			if (obj != null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Tied to the settings tab, which InitControls hides for non-bank accounts. Bank settings
		/// are therefore written only while that tab is shown.
		/// </summary>
		private bool ShouldSaveBankAccountSetting
		{
			get
			{
				return setting_lcg.Visible;
			}
		}

		private void AccountEntry_Load(object sender, EventArgs e)
		{
			// Order matters here. Lookups are bound before ReadValues, so setting
			// AccountIdLookUpEdit fires its handler and fills the special account list, and that
			// list must exist before specialAccountId_le receives its value.
			main_tab.SelectedTabPageIndex = 0;
			accounts_dlc.DataSource = GLAccount;
			InitLookups();
			ReadValues();

			// The code editor gets a simple mask from a system setting, falling back to
			// "AAA-AAAA", with input forced to upper case and an invariant culture.
			GLAccountCodeTextEdit.Properties.ReadOnly = false;
			GLAccountCodeTextEdit.Enabled = true;
			GLAccountCodeTextEdit.Properties.Mask.MaskType = MaskType.Simple;
			GLAccountCodeTextEdit.Properties.CharacterCasing = CharacterCasing.Upper;
			GLAccountCodeTextEdit.Properties.Mask.Culture = CultureInfo.InvariantCulture;

			Object obj = SystemDataHelper.GetSystemValue(SystemDataForAccounting.GLAccountCode);
			if (obj != null)
				GLAccountCodeTextEdit.Properties.Mask.EditMask = obj.ToString();
			else
				GLAccountCodeTextEdit.Properties.Mask.EditMask = "AAA-AAAA";

			LoadNotes();
			LoadAttachments();
			this.ActiveControl = GLAccountCodeTextEdit;
			GLAccountCodeTextEdit.SelectAll();

			//If we have children, we cannot change the special account type.
			specialAccountId_le.Enabled = !IsSpecialAccountTypeReadOnly();

			// An account with children has its active flag hidden, so it cannot be changed here.
			int childrenCount = GetChildrenCount();
			if (childrenCount > 0)
				ItemForIsActive.Visibility = LayoutVisibility.Never;

			//sub ledger check
			string errmsg = "";
			// An account that is in use elsewhere keeps its special account type locked, even when
			// IsSpecialAccountTypeReadOnly would allow a change. errmsg receives the reason but is
			// not displayed.
			if (GLAccount.Id != Guid.Empty)
			{
				if (ChartOfAccountObjects.IsGLAccountInUse(GLAccount.Id, ref errmsg))
				{
					specialAccountId_le.Enabled = false;
				}
			}

			// Descriptions are upper-cased by default. Only when the DescriptionToUpper setting's
			// text equals "True" is casing set to Normal.
			DescriptionTextEdit.Properties.CharacterCasing = CharacterCasing.Upper;
			object upperDesc = SystemDataHelper.GetSystemValue(SystemDataForGeneral.DescriptionToUpper.ToString());
			if (upperDesc != null)
				if (upperDesc.ToString() == bool.TrueString)
					DescriptionTextEdit.Properties.CharacterCasing = CharacterCasing.Normal;

			InitControls();
			InitEvents();
			// Countries in this list relabel the tax group "VAT" and hide the industry code, "MM"
			// relabels it "TAX", and only "MY" keeps the SST tariff code visible.
			string[] vatCountries = new string[] { "PH", "VN", "TH", "LA", "KH", "ID", "US", "LK" };

			if (vatCountries.Contains(GlobalData.CountryCode))
			{
				gst_lcg.Text = "VAT";
				gst_lcg.CustomizationFormText = "VAT";
				gstMsicCode_lci.ContentVisible = false;
			}
			else if (GlobalData.CountryCode == "MM")
			{
				gst_lcg.Text = "TAX";
				gst_lcg.CustomizationFormText = "TAX";
				gstMsicCode_lci.ContentVisible = false;
			}

			if (GlobalData.CountryCode != "MY")
				sstTariffCode_lci.ContentVisible = false;

			// The ATC group stays visible only for PH accounts whose account type PH code is INC
			// or OTI. Every other case hides it.
			if ((GlobalData.CountryCode != "PH") ||
				(GlobalData.CountryCode == "PH" && (GLAccount.AccountType.AccountCodePH != "INC" && GLAccount.AccountType.AccountCodePH != "OTI")))
			{
				atc_lcg.Visibility = LayoutVisibility.Never;
			}
			

			// Runs last, so the module and special-account rules are applied after the
			// country-based changes above.
			RefreshControlsAppearance();
		}

		/// <summary>
		/// Runs on load and on every special account change. Bank-like means a top-level account
		/// whose special type is Bank, Receipt or Payment. Example: with multi-currency on, a
		/// top-level Receipt account shows Revaluation Required but neither Bank Account # nor
		/// Credit Card. A top-level Bank account shows all three.
		/// </summary>
		private void RefreshControlsAppearance()
		{
			bool mc = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.MultiCurrency, ModuleType.Professional);
			bool isgstmodule = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.GSTModule, ModuleType.Professional);
			bool isFAEnabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue3.FinancialAdvisor, ModuleType.Professional);

			bool isSub = GLAccount.IsSubAccount;
			string accTypeCode = GLAccount.AccountType.AccountCode;
			SAType specialAcc = SAType.NONE;
			// The special type comes from the selected list row rather than the saved account, so
			// visibility follows the user's current pick. No selection counts as NONE.
			if (specialAccountId_le.EditValue is int)
			{
				SpecialAccountObject selectedRow = specialAccountId_le.GetSelectedDataRow() as SpecialAccountObject;
				if (selectedRow != null)
					specialAcc = (SAType)selectedRow.Id;
			}

			if (!mc)
				LayoutItemForCurrencyLookUpEdit.Visibility = LayoutVisibility.Never;

			if (!isgstmodule)
			{
				gst_lcg.Visibility = LayoutVisibility.Never;
			}
			else
			{
				gstMsicCode_lci.Visibility = LayoutVisibility.Always;
				GSTMSICCodeTextEdit.Properties.MaxLength = 10;
				sstTariffCode_lci.Visibility = LayoutVisibility.Always;
			}
			bool Bank;
			if (!isSub && (specialAcc == SAType.Bank || specialAcc == SAType.Receipt || specialAcc == SAType.Payment))
				Bank = true;
			else
				Bank = false;

			LayoutControlItemForRevaluationRequired.Visibility = mc && Bank ? LayoutVisibility.Always : LayoutVisibility.Never;
			ItemForBankAccountNo.Visibility = !isSub && specialAcc == SAType.Bank ? LayoutVisibility.Always : LayoutVisibility.Never;
			ItemForIsCreditCard.Visibility = !isSub && (specialAcc == SAType.Bank || specialAcc == SAType.Payment) ? LayoutVisibility.Always : LayoutVisibility.Never;
			if (!isFAEnabled)
            {
				ItemForIncludeInCashFlowForecast.Visibility = LayoutVisibility.Never;
            }
            else
            {
				if (!isSub && (specialAcc == SAType.Bank || specialAcc == SAType.Receipt || specialAcc == SAType.Payment))
                {
					ItemForIncludeInCashFlowForecast.Visibility = LayoutVisibility.Always;
				}
                else
                {
					ItemForIncludeInCashFlowForecast.Visibility = LayoutVisibility.Never;
				}
            }
		}

		/// <summary>
		/// Non-bank accounts hide the whole settings tab and skip the rest. For bank accounts, each
		/// format picker is enabled only while its checkbox is ticked, and the currency editor is
		/// locked once the account has transactions.
		/// </summary>
		private void InitControls()
		{
			bool isBank = IsBankAccount();
			if (!isBank)
			{
				this.setting_lcg.Visibility = LayoutVisibility.Never;
				return;
			}
			else
			{
				formatCheque_le.Enabled = sysaVelChequeAutoNo.Checked;
				formatOR_le.Enabled = sysaVelUseOwnOR.Checked;
				formatPV_le.Enabled = sysaVelUseOwnPV.Checked;
				CurrencyLookUpEditor.Enabled = !AccountHasTransaction(GLAccount);
			}
		}

		private void InitEvents()
		{
			// Hooked after ReadValues and InitControls have run, so loading the stored checkbox
			// values does not fire these handlers.
			this.sysaVelChequeAutoNo.CheckedChanged += sysaVelChequeAutoNo_CheckedChanged;
			this.sysaVelUseOwnOR.CheckedChanged += sysaVelUseOwnOR_CheckedChanged;
			this.sysaVelUseOwnPV.CheckedChanged += sysaVelUseOwnPV_CheckedChanged;
		}

		/// <summary>
		/// Each of these three handlers keeps one format picker enabled only while its own checkbox
		/// is ticked.
		/// </summary>
		private void sysaVelChequeAutoNo_CheckedChanged(object sender, EventArgs e)
		{
			DevExpress.XtraEditors.CheckEdit ce = sender as DevExpress.XtraEditors.CheckEdit;
			formatCheque_le.Enabled = ce.Checked;
		}

		private void sysaVelUseOwnPV_CheckedChanged(object sender, EventArgs e)
		{
			DevExpress.XtraEditors.CheckEdit ce = sender as DevExpress.XtraEditors.CheckEdit;
			formatPV_le.Enabled = ce.Checked;
		}

		private void sysaVelUseOwnOR_CheckedChanged(object sender, EventArgs e)
		{
			DevExpress.XtraEditors.CheckEdit ce = sender as DevExpress.XtraEditors.CheckEdit;
			formatOR_le.Enabled = ce.Checked;
		}

		/// <summary>
		/// An account counts as a bank account when its own special type is Bank, Payment or
		/// Receipt. Otherwise, if it has a parent or any children, the parent's SpecialAccountId is
		/// read by SQL and checked against the same three types.
		/// </summary>
		private bool IsBankAccount()
		{
			if (GLAccount.SACode == SAType.Bank || GLAccount.SACode == SAType.Payment ||
				GLAccount.SACode == SAType.Receipt)
				return true;
			else
			{
				int childrenCount = GetChildrenCount();

				//Sub accounts should inherit the "Special Account" values. Children have their own children, so we only check sub account to check if they are bank account.
				if ((SubAccountTextEdit.EditValue != null) || (childrenCount > 0))
				{
					DevExpress.Xpo.Session s = GLAccount.Session;
					object o = s.ExecuteScalar("Select SpecialAccountId From GLAccounts Where Id = @Id",
						new string[] { "@Id" },
						new object[] { Convert.ToString(GLAccount.ParentId) });

					// object.Equals compares boxed values, so a match needs the column to come
					// back as an int equal to the enum value. A null result counts as not a bank
					// account.
					if (object.Equals(o, (int)SAType.Bank) || object.Equals(o, (int)SAType.Payment) ||
						object.Equals(o, (int)SAType.Receipt))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns false (editable) when the account has neither a parent nor children. Otherwise
		/// the type is locked, except for an account whose parent has no special type and whose
		/// grandparent is CNA. Example: a parent of type NONE under a CNA grandparent gives false,
		/// while a parent with any special type gives true.
		/// </summary>
		private bool IsSpecialAccountTypeReadOnly()
		{
			int childrenCount = GetChildrenCount();
			if (string.IsNullOrEmpty(SubAccountTextEdit.Text) && (childrenCount == 0))
				return false; //No parent, no children. We want to allow "Select Special Account" only. 

			//We want to "lock" from changing all account types, except for current and non current assets.
			var curAcc = GLAccount.SubAccount;

			if (curAcc != null)
			{
				if ((curAcc.SACode == SAType.NONE) && (curAcc.SubAccount != null) && (curAcc.SubAccount.SACode == SAType.CNA))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Copies the stored account into the editors. AccountIdLookUpEdit is set first so its
		/// handler fills the special account list. specialAccountId_le is set next, and its handler
		/// may change DRCR and the cash-flow flag. DRCR and the flag are assigned after that, so
		/// the stored values win.
		/// </summary>
		private void ReadValues()
		{
			//get account id
			AccountIdLookUpEdit.EditValue = GLAccount.AccountType.Id;

			//get parent account
			PelriNo.BO.GL.GLAccount parentAccount = GLAccount.SubAccount;
			if (parentAccount != null)
			{
				SubAccountTextEdit.Text = String.Format("{0}({1})", parentAccount.GLAccountCode, parentAccount.Description);
			}

			IsActiveCheckEdit.EditValue = GLAccount.IsActive;
			GLAccountCodeTextEdit.EditValue = GLAccount.GLAccountCode;
			DescriptionTextEdit.EditValue = GLAccount.Description;
			Description2TextEdit.EditValue = GLAccount.Description2;
			BankAccountTextEdit.EditValue = GLAccount.BankAccountNo;
			IsCreditCardCheckEdit.EditValue = GLAccount.IsCreditCard;
			// An account without a currency shows the local currency.
			CurrencyLookUpEditor.EditValue = GLAccount.Currency != null ? GLAccount.Currency.Id : PelriNo.BO.Maint.Currencies.GetLocalCurrency(_uow).Id;
			GSTMSICCodeTextEdit.EditValue = GLAccount.GSTMSICCode;
			if (GLAccount.TariffCode != null)
				SSTTariffCodeLookupEdit.EditValue = GLAccount.TariffCode.Id;

			if (GLAccountTaxCodeLinks != null)
			{
				if (GLAccountTaxCodeLinks.DefaultInputTaxCode != null)
					InputTaxLookupEdit.EditValue = GLAccountTaxCodeLinks.DefaultInputTaxCode.Id;
				if (GLAccountTaxCodeLinks.DefaultOutputTaxCode != null)
					OutputTaxLookupEdit.EditValue = GLAccountTaxCodeLinks.DefaultOutputTaxCode.Id;
			}

			specialAccountId_le.EditValue = (int)GLAccount.SACode;
			RevaluationRequiredCheckEdit.Checked = GLAccount.IsRevaluation;
			DRCRRadioGroup.EditValue = GLAccount.DRCR.ToString();
			if (GLAccount.ATCCode != null)
				ATCLookupEdit.EditValue = GLAccount.ATCCode.Id;
			IncludeInCashFlowForecastAdvisorCheckEdit.EditValue = GLAccount.IncludeInCashFlowForecastAdvisor;
			//bank account setting
			if (BankAccountSetting != null)
			{
				// Bank settings exist only where a row was found or created. Without one, these
				// editors keep their designer defaults, such as an overdraft of 0.
				txtoverdraft.EditValue = BankAccountSetting.OverDraftLimit;
				if (BankAccountSetting.BankChargesAccount != null)
					chargeacc_le.EditValue = BankAccountSetting.BankChargesAccount.Id;
				bankChargeTextEdit.EditValue = BankAccountSetting.BankCharges;

				sysaVelChequeAutoNo.EditValue = BankAccountSetting.UseChequeAutoNo;
				sysaVelAllowEditChequeAutoNo.EditValue = BankAccountSetting.IsChequeAllowEdit;

				sysaVelUseOwnOR.EditValue = BankAccountSetting.UseOwnOR;
				formatOR_le.EditValue = BankAccountSetting.FormatORId;

				sysaVelUseOwnPV.EditValue = BankAccountSetting.UseOwnPV;
				formatPV_le.EditValue = BankAccountSetting.FormatPVId;

				formatCheque_le.EditValue = BankAccountSetting.ChequeFormatId;
			}
		}

		/// <summary>
		/// Copies the editors back into GLAccount, its bank settings and its tax-code links. Each
		/// audited field follows one pattern: store the old value under "_Old", assign the new
		/// value, and add "_New" only when the text differs.
		/// </summary>
		private void WriteValues()
		{
			//OLD
			EditedFields.Add("Currency_Old", GLAccount.Currency != null ? GLAccount.Currency.CurrencyCode : "N/A");
			//CHANGE
			if (CurrencyLookUpEditor.EditValue is int)
				GLAccount.Currency = _uow.GetObjectByKey<Currencies>(CurrencyLookUpEditor.EditValue);
			// When the editor holds no int id, the current currency is kept, and a still-null
			// currency falls back to the local one.
			if (GLAccount.Currency == null)
				GLAccount.Currency = PelriNo.BO.Maint.Currencies.GetLocalCurrency(_uow);
			//NEW
			if (EditedFields["Currency_Old"].ToString() != GLAccount.Currency?.CurrencyCode)
				EditedFields.Add("Currency_New", GLAccount.Currency != null ? GLAccount.Currency.CurrencyCode : "");

			// Any non-Guid value in the account type editor clears AccountType. In both branches
			// the bank settings row is filled only while the settings tab is shown, and the else
			// branch always starts a new row.
			if (AccountIdLookUpEdit.EditValue is System.Guid)
			{
				if (this.ShouldSaveBankAccountSetting)
				{
					if (BankAccountSetting != null)
					{
						SetBankAccountSettingValues();
					}
					else
					{
						BankAccountSetting = new PelriNo.BO.GL.BankAccountSettings(_uow);
						SetBankAccountSettingValues();
					}
				}
			}
			else
			{
				GLAccount.AccountType = null;
				if (this.ShouldSaveBankAccountSetting)
				{
					BankAccountSetting = new PelriNo.BO.GL.BankAccountSettings(_uow);
					SetBankAccountSettingValues();
				}
			}

			if (this.ShouldSaveBankAccountSetting)
			{
				// The account's bank settings list is replaced by a one-item list holding the
				// current row.
				GLAccount.BankAccountSettings = new List<PelriNo.BO.GL.BankAccountSettings>() { BankAccountSetting };
			}

			EditedFields.Add("IsActive_Old", GLAccount.IsActive.ToString());
			GLAccount.IsActive = IsActiveCheckEdit.Checked;
			if (EditedFields["IsActive_Old"] != GLAccount.IsActive.ToString())
				EditedFields.Add("IsActive_New", GLAccount.IsActive.ToString());

			EditedFields.Add("IsRevaluation_Old", GLAccount.IsRevaluation.ToString());
			GLAccount.IsRevaluation = RevaluationRequiredCheckEdit.Checked;
			if (EditedFields["IsRevaluation_Old"] != GLAccount.IsRevaluation.ToString())
				EditedFields.Add("IsRevaluation_New", GLAccount.IsRevaluation.ToString());

			EditedFields.Add("GLAccountCode_Old", GLAccount.GLAccountCode);
			GLAccount.GLAccountCode = GLAccountCodeTextEdit.Text.Trim();
			if (EditedFields["GLAccountCode_Old"] != GLAccount.GLAccountCode)
				EditedFields.Add("GLAccountCode_New", GLAccount.GLAccountCode);

			EditedFields.Add("Description_Old", GLAccount.Description);
			GLAccount.Description = DescriptionTextEdit.Text.Trim();
			if (EditedFields["Description_Old"] != GLAccount.Description)
				EditedFields.Add("Description_New", GLAccount.Description);

			EditedFields.Add("Description2_Old", GLAccount.Description2);
			GLAccount.Description2 = Description2TextEdit.Text.Trim();
			if (EditedFields["Description2_Old"] != GLAccount.Description2)
				EditedFields.Add("Description2_New", GLAccount.Description2);

			EditedFields.Add("BankAccountNo_Old", GLAccount.BankAccountNo);
			GLAccount.BankAccountNo = BankAccountTextEdit.Text.Trim();
			if (EditedFields["BankAccountNo_Old"] != GLAccount.BankAccountNo)
				EditedFields.Add("BankAccountNo_New", GLAccount.BankAccountNo);

			EditedFields.Add("DRCR_Old", GLAccount.DRCR.ToString());
			DRCR drcrEnd;
			// A null or unknown radio value fails TryParse and leaves drcrEnd at default(DRCR).
			Enum.TryParse((DRCRRadioGroup.EditValue as string), out drcrEnd);
			GLAccount.DRCR = drcrEnd;
			if (EditedFields["DRCR_Old"] != GLAccount.DRCR.ToString())
				EditedFields.Add("DRCR_New", GLAccount.DRCR.ToString());

			EditedFields.Add("ATCCode_Old", GLAccount.ATCCode?.ATCCode);
			GLAccount.ATCCode = _uow.GetObjectByKey<ATCCodes>(ATCLookupEdit.EditValue);
			if (EditedFields["ATCCode_Old"] != GLAccount.ATCCode?.ATCCode)
				EditedFields.Add("ATCCode_New", GLAccount.ATCCode != null ? GLAccount.ATCCode.ATCCode : "");

			EditedFields.Add("SpecialAccount_Old", GLAccount.SpecialAccount?.SpecialAccountCode);
			// A non-int or zero value clears the special account instead of loading a row.
			int specialAccountId = specialAccountId_le.EditValue is int ? (int)specialAccountId_le.EditValue : 0;
			if (specialAccountId > 0)
				GLAccount.SpecialAccount = _uow.GetObjectByKey<SpecialAccounts>(specialAccountId);
			else
				GLAccount.SpecialAccount = null;
			if (EditedFields["SpecialAccount_Old"] != GLAccount.SpecialAccount?.SpecialAccountCode)
				EditedFields.Add("SpecialAccount_New", GLAccount.SpecialAccount != null ? GLAccount.SpecialAccount.SpecialAccountCode : "");

			EditedFields.Add("IsCreditCard_Old", GLAccount.IsCreditCard.ToString());
			GLAccount.IsCreditCard = IsCreditCardCheckEdit.Checked;
			if (EditedFields["IsCreditCard_Old"] != GLAccount.IsCreditCard.ToString())
				EditedFields.Add("IsCreditCard_New", GLAccount.IsCreditCard.ToString());

			EditedFields.Add("IncludeInCashFlowForecastAdvisor_Old", GLAccount.IncludeInCashFlowForecastAdvisor.ToString());
			GLAccount.IncludeInCashFlowForecastAdvisor = IncludeInCashFlowForecastAdvisorCheckEdit.Checked;
			if (EditedFields["IncludeInCashFlowForecastAdvisor_Old"].ToString() != GLAccount.IncludeInCashFlowForecastAdvisor.ToString())
				EditedFields.Add("IncludeInCashFlowForecastAdvisor_New", GLAccount.IncludeInCashFlowForecastAdvisor.ToString());

			EditedFields.Add("GSTMSICCode_Old", GLAccount.GSTMSICCode);
			GLAccount.GSTMSICCode = GSTMSICCodeTextEdit.Text;
			if (EditedFields["GSTMSICCode_Old"] != GLAccount.GSTMSICCode)
				EditedFields.Add("GSTMSICCode_New", GLAccount.GSTMSICCode);

			EditedFields.Add("TariffCode_Old", GLAccount.TariffCode?.TariffCode);
			// The tariff code is set only from an int id; any other value clears it.
			if (SSTTariffCodeLookupEdit.EditValue is int)
				GLAccount.TariffCode = _uow.GetObjectByKey<TariffCodes>(SSTTariffCodeLookupEdit.EditValue);
			else
				GLAccount.TariffCode = null;
			if (EditedFields["TariffCode_Old"] != GLAccount.TariffCode?.TariffCode)
				EditedFields.Add("TariffCode_New", GLAccount.TariffCode != null ? GLAccount.TariffCode.TariffCode : "");

			// Tax-code links exist only when the GST module was on at construction. Both default
			// tax codes are then loaded from Guid ids, and any other value clears them.
			if (GLAccountTaxCodeLinks != null)
			{
				//OLD
				EditedFields.Add("DefaultInputTaxCode_Old", GLAccount.DefaultInputTaxCode != null ? GLAccount.DefaultInputTaxCode.TaxCode : null);
				//CHANGE
				if (InputTaxLookupEdit.EditValue is Guid)
					GLAccountTaxCodeLinks.DefaultInputTaxCode = _uow.GetObjectByKey<TaxCodes>(InputTaxLookupEdit.EditValue);
				else
					GLAccountTaxCodeLinks.DefaultInputTaxCode = null;
				//NEW
				if (EditedFields["DefaultInputTaxCode_Old"] != GLAccount.DefaultInputTaxCode?.TaxCode)
					EditedFields.Add("DefaultInputTaxCode_New", GLAccount.DefaultInputTaxCode != null ? GLAccount.DefaultInputTaxCode.TaxCode : "");

				//OLD
				EditedFields.Add("DefaultOutputTaxCode_Old", GLAccount.DefaultOutputTaxCode != null ? GLAccount.DefaultOutputTaxCode.TaxCode : null);
				//CHANGE
				if (OutputTaxLookupEdit.EditValue is Guid)
					GLAccountTaxCodeLinks.DefaultOutputTaxCode = _uow.GetObjectByKey<TaxCodes>(OutputTaxLookupEdit.EditValue);
				else
					GLAccountTaxCodeLinks.DefaultOutputTaxCode = null;
				//NEW
				if (EditedFields["DefaultOutputTaxCode_Old"] != GLAccount.DefaultOutputTaxCode?.TaxCode)
					EditedFields.Add("DefaultOutputTaxCode_New", GLAccount.DefaultOutputTaxCode != null ? GLAccount.DefaultOutputTaxCode.TaxCode : "");
			}
		}

		/// <summary>
		/// Copies the settings tab into BankAccountSetting. Format ids go through ToString and
		/// Convert.ToInt32, so an editor value of 5 or "5" becomes 5, while null or empty becomes
		/// null. Each format's display text is stored next to its id.
		/// </summary>
		private void SetBankAccountSettingValues()
		{
			object chequeFormat = formatCheque_le.EditValue;
			object orFormat = formatOR_le.EditValue;
			object pvFormat = formatPV_le.EditValue;
			object overDraft = txtoverdraft.EditValue;
			object bankChargeAcc = chargeacc_le.EditValue;

			int? chequeFormatId = null;
			int? orFormatId = null;
			int? pvFormatId = null;
			decimal? overdraftLimit = null;

			if (chequeFormat != null && !string.IsNullOrEmpty(chequeFormat.ToString()))
				chequeFormatId = Convert.ToInt32(chequeFormat.ToString());
			if (orFormat != null && !string.IsNullOrEmpty(orFormat.ToString()))
				orFormatId = Convert.ToInt32(orFormat.ToString());
			if (pvFormat != null && !string.IsNullOrEmpty(pvFormat.ToString()))
				pvFormatId = Convert.ToInt32(pvFormat.ToString());
			// A null overdraft leaves the limit null; any other value goes through
			// Convert.ToDecimal.
			if (overDraft != null)
				overdraftLimit = Convert.ToDecimal(overDraft);

			BankAccountSetting.OverDraftLimit = overdraftLimit;
			BankAccountSetting.FormatPV = formatPV_le.Text;
			BankAccountSetting.FormatPVId = pvFormatId;
			BankAccountSetting.FormatOR = formatOR_le.Text;
			BankAccountSetting.FormatORId = orFormatId;
			BankAccountSetting.ChequeFormatId = chequeFormatId;
			// Links the row to the account. For a new account, Save sets this link again after
			// assigning the account Id.
			BankAccountSetting.GLAccount = GLAccount;

			BankAccountSetting.UseChequeAutoNo = sysaVelChequeAutoNo.Checked;
			BankAccountSetting.IsChequeAllowEdit = sysaVelAllowEditChequeAutoNo.Checked;
			BankAccountSetting.UseOwnOR = sysaVelUseOwnOR.Checked;
			BankAccountSetting.UseOwnPV = sysaVelUseOwnPV.Checked;

			BankAccountSetting.BankCharges = bankChargeTextEdit.Text;
			// The bank charge account is resolved by key in the same unit of work. An empty editor
			// clears it.
			if (bankChargeAcc != null && !string.IsNullOrEmpty(bankChargeAcc.ToString()))
			{
				PelriNo.BO.GL.GLAccount chargeAcc = _uow.GetObjectByKey<PelriNo.BO.GL.GLAccount>(bankChargeAcc);
				BankAccountSetting.BankChargesAccount = chargeAcc;
			}
			else
				BankAccountSetting.BankChargesAccount = null;
		}

		/// <summary>
		/// Notes are keyed by the account Id. For a new account that Id is empty until Save sets
		/// it.
		/// </summary>
		private void LoadNotes()
		{
			sysaVelNotes1.TableName = "Notes";
			sysaVelNotes1.MasterField = "MasterId";
			sysaVelNotes1.NoteField = "Notes";
			sysaVelNotes1.MasterId = GLAccount.Id;
		}

		private void LoadAttachments()
		{
			// An unsaved account has no Id to attach files to, so the attachments tab is hidden.
			if (GLAccount.Id == Guid.Empty)
			{
				attachments_lcg.Visibility = LayoutVisibility.Never;
			}
			else
			{
				sysaVelAttachments.TableName = "Attachments";
				sysaVelAttachments.NameField = "FileName";
				sysaVelAttachments.DataField = "FileData";
				sysaVelAttachments.DateField = "CreatedDate";
				sysaVelAttachments.MasterField = "MasterId";
				sysaVelAttachments.MasterId = GLAccount.Id;
			}
		}

		private void InitLookups()
		{
			//Currency
			LookUpField currencyLookUpField = LookUpFieldHelper.GetLookUpFieldInfo(TableType.GLCurrency);
			// An empty currency editor falls back to the local currency id.
			currencyLookUpField.NullValue = PelriNo.BO.Maint.Currencies.GetLocalCurrency(_uow).Id;
			SysaVelEditorHelper.GetSysaVelPopupContainerEdit(currencyLookUpField, CurrencyLookUpEditor);

			//GLAccountType
			LookUpField accountTypeLookUpField = LookUpFieldHelper.GetLookUpFieldInfo(TableType.AccountTypeParent);
			accountTypeLookUpField.DisplayField = "Description";
			SysaVelEditorHelper.GetLookUpEdit(accountTypeLookUpField, AccountIdLookUpEdit);

			//bank in charge account
			LookUpField chargeAccountLookUpField = LookUpFieldHelper.GetLookUpFieldInfo(TableType.GLBankAccount);
			chargeAccountLookUpField.ValueField = "Id";
			SysaVelEditorHelper.GetSysaVelPopupContainerEdit(chargeAccountLookUpField, chargeacc_le);

			LookUpField lookUpFieldFormatCheque = LookUpFieldHelper.TransactionCodesCheque;
			SysaVelEditorHelper.GetSysaVelPopupContainerEdit(lookUpFieldFormatCheque, formatCheque_le);

			LookUpField lookUpFieldFormatOR = LookUpFieldHelper.TransactionCodesOR;
			SysaVelEditorHelper.GetSysaVelPopupContainerEdit(lookUpFieldFormatOR, formatOR_le);

			LookUpField lookUpFieldFormatPV = LookUpFieldHelper.TransactionCodesPV;
			SysaVelEditorHelper.GetSysaVelPopupContainerEdit(lookUpFieldFormatPV, formatPV_le);

			ILookUpField inputTaxCode = LookUpFieldHelper.GetInputTaxCodeLookup();
			inputTaxCode.FieldName = "DefaultInputTaxCodeId";
			SysaVelEditorHelper.GetSysaVelPopupContainerEdit(inputTaxCode, InputTaxLookupEdit);

			ILookUpField outputTaxCode = LookUpFieldHelper.GetOutputTaxCodeLookup();
			outputTaxCode.FieldName = "DefaultOutputTaxCodeId";
			SysaVelEditorHelper.GetSysaVelPopupContainerEdit(outputTaxCode, OutputTaxLookupEdit);

			ILookUpField tariffCode = LookUpFieldHelper.GetTariffCodeLookup();
			SysaVelEditorHelper.GetSysaVelPopupContainerEdit(tariffCode, SSTTariffCodeLookupEdit);

            // The ATC lookup is bound only for PH. Elsewhere the editor keeps its designer setup,
            // and Load hides its group.
            if (GlobalData.CountryCode == "PH")
            {
				LookUpField supplierAtcCode = LookUpFieldHelper.GetATCCodesLookUp();
				SysaVelEditorHelper.GetSysaVelPopupContainerEdit(supplierAtcCode, ATCLookupEdit);
			}

			// Replaces the designer buttons on these four editors with the default button their
			// properties create.
			chargeacc_le.Properties.Buttons.Clear();
			chargeacc_le.Properties.CreateDefaultButton();

			formatCheque_le.Properties.Buttons.Clear();
			formatCheque_le.Properties.CreateDefaultButton();

			formatOR_le.Properties.Buttons.Clear();
			formatOR_le.Properties.CreateDefaultButton();

			formatPV_le.Properties.Buttons.Clear();
			formatPV_le.Properties.CreateDefaultButton();
		}

		/// <summary>
		/// DRCR is adjusted only when the value actually changes, so reloading an account keeps its
		/// stored side. The cash-flow flag is reset on every selection to match BAC, BOAC and CAC.
		/// </summary>
		private void specialAccountId_le_EditValueChanged(object sender, EventArgs e)
		{
			SpecialAccountObject selectedRow = null;
			if (specialAccountId_le.EditValue is int)
				selectedRow = specialAccountId_le.GetSelectedDataRow() as SpecialAccountObject;

			if (selectedRow != null)
			{
				if (specialAccountId_le.EditValue != specialAccountId_le.OldEditValue)
					CheckDRCR((SAType)selectedRow.Id);

				if (selectedRow.Id == (int)SAType.BAC || selectedRow.Id == (int)SAType.BOAC || selectedRow.Id == (int)SAType.CAC)
					IncludeInCashFlowForecastAdvisorCheckEdit.Checked = true;
				else
					IncludeInCashFlowForecastAdvisorCheckEdit.Checked = false;
			}

			RefreshControlsAppearance();
		}

		/// <summary>
		/// Credit-side types select index 1, which is the "CR" item of the radio group. Every other
		/// type leaves the current side unchanged.
		/// </summary>
		private void CheckDRCR(SAType specialAccount)
		{
			switch (specialAccount)
			{
				case SAType.AP:
				case SAType.APLAC:
				case SAType.Receipt:
				case SAType.ARAdvance:
				case SAType.ARAllowance:
				case SAType.CL:
				case SAType.NCL:
					DRCRRadioGroup.SelectedIndex = 1;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Raises nothing when no handler is attached.
		/// </summary>
		private void AlertMessage(string caption, string text)
		{
			if (AlertMessageDispatched != null)
				AlertMessageDispatched(new DevExpress.XtraBars.Alerter.AlertInfo(caption, text), new EventArgs());
		}

		/// <summary>
		/// Rebuilds the special account choices from the selected account type's code. Example: a
		/// type with code "BCA" offers the Asset list. An unmatched code or a missing type leaves
		/// the list null and hides the field. For "COG", an account already holding MAC gets MAC
		/// added to its list.
		/// </summary>
		private void AccountIdLookUpEdit_EditValueChanged(object sender, EventArgs e)
		{
			Guid accountId = Guid.Empty;
			if (AccountIdLookUpEdit.EditValue != null)
				Guid.TryParse(AccountIdLookUpEdit.EditValue.ToString(), out accountId);
			// A non-Guid edit value leaves accountId as Guid.Empty before the lookup runs.
			object accountCode = GetAccountCode(accountId);
			List<SpecialAccountObject> mySAList = null;
			if (accountCode != null)
			{
				switch (accountCode.ToString())
				{
					case "COG":
						mySAList = SpecialAccountObject.GetAvailableSpecialAccountCode(AccType.Expense);
						int val = GLAccount.SpecialAccount == null ? 0 : GLAccount.SpecialAccount.Id;
						if (val == SpecialAccountObject.MAC.Id)
							mySAList.Add(SpecialAccountObject.MAC);
						break;
					case "BFA":
						mySAList = SpecialAccountObject.GetAvailableSpecialAccountCode(AccType.FixedAssets);
						break;
					case "BCA":
						mySAList = SpecialAccountObject.GetAvailableSpecialAccountCode(AccType.Asset);
						break;
					case "BCL":
						mySAList = SpecialAccountObject.GetAvailableSpecialAccountCode(AccType.Liability);
						break;
					case "BEQ":
						mySAList = SpecialAccountObject.GetAvailableSpecialAccountCode(AccType.Equity);
						break;
					case "BLL":
						mySAList = SpecialAccountObject.GetAvailableSpecialAccountCode(AccType.LongTermLiability);
						break;
					default:
						break;
				}
			}

			specialAccountId_le.Properties.DataSource = mySAList;
			if (mySAList == null)
				ItemForSpecialAccountId.Visibility = LayoutVisibility.Never;
			else
				ItemForSpecialAccountId.Visibility = LayoutVisibility.Always;
		}

		/// <summary>
		/// Runs on a new Session that is disposed after the query, not on _uow. Returns null when
		/// no Accounts row has the Id.
		/// </summary>
		private object GetAccountCode(Guid accountId)
		{
			using (DevExpress.Xpo.Session ses = new DevExpress.Xpo.Session())
			{
				object obj = ses.ExecuteScalar("SELECT AccountCode From Accounts Where Id = @Id",
					new string[] { "@Id" },
					new object[] { accountId });
				return obj;
			}
		}

		/// <summary>
		/// Counts direct children only, using the account's own session. The cast expects Count(*)
		/// to come back as an int.
		/// </summary>
		private int GetChildrenCount()
		{
			DevExpress.Xpo.Session s = GLAccount.Session;
			int childrenCount = (int)s.ExecuteScalar("Select Count(*) From GLAccounts Where ParentId = @ParentId",
				new string[] { "@ParentId" },
				new object[] { GLAccount.Id });
			return childrenCount;
		}

		/// <summary>
		/// Also releases the unit of work. Setting it to null keeps a second Dispose call from
		/// disposing it again.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				if (_uow != null)
				{
					_uow.Dispose();
					_uow = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}
