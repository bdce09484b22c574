/*
 * Gives list views of GL postings an F9 print action whose choices are report layouts that match
 * the selected posting's document type. Each change of the current object runs Initialize, which
 * maps the posting's TableType through GetDocType to a name prefix and resolves filter and result
 * types by reflection. It then fills the action either with stored layouts, putting the default
 * first, or with layouts from the in-place reports cache. CurrentReportType is set there and read
 * later by Execute and GetDataSource, so Initialize must run before anything is printed. Running a
 * choice builds an XtraReport, limits its data to the current posting, and opens a preview whose
 * print and export buttons follow the user's GLTransaction rights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo.BO.Posting;
using PelriNo.BO.Report;
using PelriNo.Common;
using PelriNo.GL.BO;
using PelriNo.GL.Filters;
using PelriNo.Report;
using PelriNo.Report.Core;
using PelriNo.Report.Extensions;
using PelriNo.Report.Utils;
using DevExpress.XtraReports.UI;
using PelriNo.Report.Helpers;
using PelriNo.Sys.Helpers;
using PelriNo.Sys.Interfaces;


namespace PelriNo.GL.Win.Controllers
{
    public class PrintInPlaceGLTransaction : ViewController<ListView>
    {
        /// <summary>
        /// The action's items are cleared and rebuilt by Initialize on each change of the current
        /// object; the constructor adds no items.
        /// </summary>
        private SingleChoiceAction _actionPrintInPlaceAction;

        /// <summary>
        /// Set only by Initialize. It holds the ...JournalResult or ...JournalResults type in the
        /// filter branch and the cache's Journals type in the other branch. It stays null until
        /// Initialize has run once.
        /// </summary>
        private Type CurrentReportType;

        private System.ComponentModel.IContainer components = null;


        public PrintInPlaceGLTransaction()
		{
			// Limits the controller to list views whose objects are GLTransaction, so
			// CurrentObject can be cast to that type below.
			TargetObjectType = typeof(PelriNo.BO.Posting.GLTransaction);
			// ItemIsOperation makes picking an item run Execute at once, instead of only changing
			// the selection.
			_actionPrintInPlaceAction = new SingleChoiceAction(this, "PrintInPlaceForGL", DevExpress.Persistent.Base.PredefinedCategory.Edit)
			{
				Caption = "[F9] Print",
				ItemType = SingleChoiceActionItemType.ItemIsOperation,
				Shortcut = "F9"
			};
			_actionPrintInPlaceAction.Execute += _ActionPrintActivation_Execute;
		}

		/// <summary>
		/// Items from the filter-type branch of Initialize carry a SysaVelReportDataContainer;
		/// items from the cache branch carry a ReportDataInfo and go through a filter object built
		/// from CurrentReportType.
		/// </summary>
		private void _ActionPrintActivation_Execute(object sender, SingleChoiceActionExecuteEventArgs e)
		{
			// Items whose Data is anything other than a SysaVelReportDataContainer go to the else
			// branch, which casts Data to ReportDataInfo.
			if (e.SelectedChoiceActionItem?.Data is SysaVelReportDataContainer)
			{
				SysaVelReportDataContainer reportFormat = (SysaVelReportDataContainer)e.SelectedChoiceActionItem.Data;
				ShowPrint(reportFormat);
			}
			else
			{
				ReportDataInfo reportInfo = (ReportDataInfo)e.SelectedChoiceActionItem.Data;
				// The filter type must have a public parameterless constructor; if it has none,
				// the choice does nothing and no preview opens.
				ConstructorInfo constructorInfo = CurrentReportType.GetConstructor(Type.EmptyTypes);
				if (constructorInfo != null)
				{
					object reportFilter = constructorInfo.Invoke(new object[0]);
					if (reportFilter is IReportFilterContainer)
					{
						// When the object only wraps the filter, the wrapped FilterObject is what
						// the report receives.
						reportFilter = ((IReportFilterContainer)reportFilter).FilterObject;
					}
					ShowPreviewCore(reportInfo.ReportContainerHandle, reportFilter);
				}
			}
		}
		protected virtual void ShowPrint(SysaVelReportDataContainer reportFormat)
		{
			XtraReport obj = SetupReport(reportFormat);
			// Print and export rights are checked against GLTransaction, not against the report's
			// own data type.
			ReportServiceHelper.ShowPreview(obj, ReportOperationRight.CanPrint(typeof(GLTransaction)), ReportOperationRight.CanExport(typeof(GLTransaction)), base.Frame);
		}

		protected virtual XtraReport SetupReport(SysaVelReportDataContainer reportItem)
		{
			// Every branch below reads DocumentCode from this object, so a current posting must be
			// selected.
			GLTransaction currentObject = base.View.CurrentObject as GLTransaction;
			// Branches match on the simple Name of the layout's parameter type. Each one filters
			// its result view on the column that holds the document code in that view. For
			// example, General uses JournalCode, Purchase and CashPurchase use BillCode, and the
			// debtor and creditor notes use DNCode or CNCode.
			if (reportItem.ReportData.ParametersObjectType.Name == "GeneralJournalFilter")
			{
				BinaryOperator binaryOperator = new BinaryOperator("JournalCode", currentObject.DocumentCode);
				XtraReport xtraReport = ReportLayoutHelper.CreateReport(base.Application, reportItem.ReportData);
				if (xtraReport != null)
				{
					// Rows are loaded through the session of the object space tied to this report,
					// not through the controller's ObjectSpace.
					XPObjectSpace xPObjectSpace = (XPObjectSpace)xtraReport.GetObjectSpace(typeof(GeneralJournalResult));
					xtraReport.DataSource = QueryHelper.GetObjectsFromView<GeneralJournalResult>(xPObjectSpace.Session, binaryOperator);
				}
				return xtraReport;
			}

			if (reportItem.ReportData.ParametersObjectType.Name == "ConsolidatedJournalFilter")
			{
				BinaryOperator binaryOperator = new BinaryOperator("DocCode", currentObject.DocumentCode);
				XtraReport xtraReport = ReportLayoutHelper.CreateReport(base.Application, reportItem.ReportData);
				if (xtraReport != null)
				{
					XPObjectSpace xPObjectSpace = (XPObjectSpace)xtraReport.GetObjectSpace(typeof(ConsolidatedJournalResult));
					xtraReport.DataSource = QueryHelper.GetObjectsFromView<ConsolidatedJournalResult>(xPObjectSpace.Session, binaryOperator);
				}
				return xtraReport;
			}
			if (reportItem.ReportData.ParametersObjectType.Name == "InvoiceJournalFilter")
			{
				BinaryOperator binaryOperator = new BinaryOperator("InvoiceCode", currentObject.DocumentCode);
				XtraReport xtraReport = ReportLayoutHelper.CreateReport(base.Application, reportItem.ReportData);
				if (xtraReport != null)
				{
					XPObjectSpace xPObjectSpace = (XPObjectSpace)xtraReport.GetObjectSpace(typeof(InvoiceJournalResults));
					xtraReport.DataSource = QueryHelper.GetObjectsFromView<InvoiceJournalResults>(xPObjectSpace.Session, binaryOperator);
				}
				return xtraReport;
			}
			if (reportItem.ReportData.ParametersObjectType.Name == "DebtorDNJournalFilter")
			{
				BinaryOperator binaryOperator = new BinaryOperator("DNCode", currentObject.DocumentCode);
				XtraReport xtraReport = ReportLayoutHelper.CreateReport(base.Application, reportItem.ReportData);
				if (xtraReport != null)
				{
					XPObjectSpace xPObjectSpace = (XPObjectSpace)xtraReport.GetObjectSpace(typeof(DebtorDNJournalResults));
					xtraReport.DataSource = QueryHelper.GetObjectsFromView<DebtorDNJournalResults>(xPObjectSpace.Session, binaryOperator);
				}
				return xtraReport;
			}
			if (reportItem.ReportData.ParametersObjectType.Name == "DebtorCNJournalFilter")
			{
				BinaryOperator binaryOperator = new BinaryOperator("CNCode", currentObject.DocumentCode);
				XtraReport xtraReport = ReportLayoutHelper.CreateReport(base.Application, reportItem.ReportData);
				if (xtraReport != null)
				{
					XPObjectSpace xPObjectSpace = (XPObjectSpace)xtraReport.GetObjectSpace(typeof(DebtorCNJournalResults));
					xtraReport.DataSource = QueryHelper.GetObjectsFromView<DebtorCNJournalResults>(xPObjectSpace.Session, binaryOperator);
				}
				return xtraReport;
			}
			if (reportItem.ReportData.ParametersObjectType.Name == "CashSalesJournalFilter")
			{
				BinaryOperator binaryOperator = new BinaryOperator("DocumentCode", currentObject.DocumentCode);
				XtraReport xtraReport = ReportLayoutHelper.CreateReport(base.Application, reportItem.ReportData);
				if (xtraReport != null)
				{
					XPObjectSpace xPObjectSpace = (XPObjectSpace)xtraReport.GetObjectSpace(typeof(CashSalesJournalResults));
					xtraReport.DataSource = QueryHelper.GetObjectsFromView<CashSalesJournalResults>(xPObjectSpace.Session, binaryOperator);
				}
				return xtraReport;
			}
			if (reportItem.ReportData.ParametersObjectType.Name == "PurchaseJournalFilter")
			{
				BinaryOperator binaryOperator = new BinaryOperator("BillCode", currentObject.DocumentCode);
				XtraReport xtraReport = ReportLayoutHelper.CreateReport(base.Application, reportItem.ReportData);
				if (xtraReport != null)
				{
					XPObjectSpace xPObjectSpace = (XPObjectSpace)xtraReport.GetObjectSpace(typeof(PurchaseJournalResults));
					xtraReport.DataSource = QueryHelper.GetObjectsFromView<PurchaseJournalResults>(xPObjectSpace.Session, binaryOperator);
				}
				return xtraReport;
			}
			if (reportItem.ReportData.ParametersObjectType.Name == "CreditorDNJournalFilter")
			{
				BinaryOperator binaryOperator = new BinaryOperator("DNCode", currentObject.DocumentCode);
				XtraReport xtraReport = ReportLayoutHelper.CreateReport(base.Application, reportItem.ReportData);
				if (xtraReport != null)
				{
					XPObjectSpace xPObjectSpace = (XPObjectSpace)xtraReport.GetObjectSpace(typeof(CreditorDNJournalResults));
					xtraReport.DataSource = QueryHelper.GetObjectsFromView<CreditorDNJournalResults>(xPObjectSpace.Session, binaryOperator);
				}
				return xtraReport;
			}
			if (reportItem.ReportData.ParametersObjectType.Name == "CreditorCNJournalFilter")
			{
				BinaryOperator binaryOperator = new BinaryOperator("CNCode", currentObject.DocumentCode);
				XtraReport xtraReport = ReportLayoutHelper.CreateReport(base.Application, reportItem.ReportData);
				if (xtraReport != null)
				{
					XPObjectSpace xPObjectSpace = (XPObjectSpace)xtraReport.GetObjectSpace(typeof(CreditorCNJournalResults));
					xtraReport.DataSource = QueryHelper.GetObjectsFromView<CreditorCNJournalResults>(xPObjectSpace.Session, binaryOperator);
				}
				return xtraReport;
			}
			if (reportItem.ReportData.ParametersObjectType.Name == "CashPurchaseJournalFilter")
			{
				BinaryOperator binaryOperator = new BinaryOperator("BillCode", currentObject.DocumentCode);
				XtraReport xtraReport = ReportLayoutHelper.CreateReport(base.Application, reportItem.ReportData);
				if (xtraReport != null)
				{
					XPObjectSpace xPObjectSpace = (XPObjectSpace)xtraReport.GetObjectSpace(typeof(CashPurchaseJournalResults));
					xtraReport.DataSource = QueryHelper.GetObjectsFromView<CashPurchaseJournalResults>(xPObjectSpace.Session, binaryOperator);
				}
				return xtraReport;
			}

			// Any other parameter type, such as the Payment or Receipt filters, filters on
			// DocumentCode and builds its rows through GetDataSource, which depends on
			// CurrentReportType.
			BinaryOperator criteria = new BinaryOperator("DocumentCode", currentObject.DocumentCode);
			XtraReport report = ReportLayoutHelper.CreateReport(base.Application, reportItem.ReportData);
			if (report != null)
			{
				report.DataSource = GetDataSource(criteria);
			}
			return report;
		}

		/// <summary>
		/// Reads the view name from the VWNameAttribute on CurrentReportType and loads the matching
		/// rows as JournalResult. It then wraps each row by calling CurrentReportType's (Session,
		/// JournalResult) constructor. For example, three matching rows give a list of three
		/// wrapper objects, and no rows give an empty list.
		/// </summary>
		private IList GetDataSource(BinaryOperator criteria)
		{
			// Unlike the specific branches in SetupReport, this path queries through the
			// controller's own ObjectSpace session.
			Session session = ((XPObjectSpace)base.ObjectSpace).Session;
			XPClassInfo classInfo = session.GetClassInfo(CurrentReportType);
			VWNameAttribute vWNameAttribute = (VWNameAttribute)classInfo.FindAttributeInfo(typeof(VWNameAttribute));
			ICollection objectsFromView = QueryHelper.GetObjectsFromView(session, typeof(JournalResult), vWNameAttribute.ViewName, criteria);
			ConstructorInfo constructor = CurrentReportType.GetConstructor(new Type[]
			{
					typeof(Session),
					typeof(JournalResult)
			});
			IEnumerable<JournalResult> enumerable = from o in objectsFromView.Cast<JournalResult>()
													select o;
			List<object> list = new List<object>();
			foreach (JournalResult journalResult in enumerable)
			{
				// Each wrapper is built with the session its row was loaded in.
				list.Add(constructor.Invoke(new object[] {journalResult.Session,journalResult}));
			}
			return list;
		}

		/// <summary>
		/// Rebuilds the print choices for the current posting; with no current GLTransaction the
		/// existing items are removed.
		/// </summary>
		protected void Initialize()
		{
			GLTransaction currentObject = base.View.CurrentObject as GLTransaction;
			// With no posting selected the item list is emptied, and nothing else changes,
			// including CurrentReportType.
			if (currentObject == null)
			{
				_actionPrintInPlaceAction.Items.Clear();
			}
			if (currentObject != null)
			{
				TableType tableType = currentObject.TableType;
				// Example: a CashSalesCM posting gives "CashSales", so the lookup asks for
				// PelriNo.GL.Filters.CashSalesJournalFilter. GetName() supplies the full assembly
				// name that makes the assembly-qualified string resolvable.
				string shortName = GetDocType(tableType);
				Assembly filterAssembly = Assembly.GetAssembly(typeof(JournalFilter));
				Type type = Type.GetType("PelriNo.GL.Filters." + shortName + "JournalFilter, " + filterAssembly.GetName());
				if (type != null)
				{
					Assembly resultAssembly = Assembly.GetAssembly(typeof(JournalResult));
					// The singular name is tried first and the plural "Results" form second, since
					// result types use both forms, for example GeneralJournalResult and
					// InvoiceJournalResults.
					CurrentReportType = Type.GetType("PelriNo.GL.BO." + shortName + "JournalResult, " + resultAssembly.GetName());
					if (CurrentReportType == null)
					{
						CurrentReportType = Type.GetType("PelriNo.GL.BO." + shortName + "JournalResults, " + resultAssembly.GetName());
					}
					// Only layouts whose ParametersObjectType equals the resolved filter type are
					// listed, sorted by DisplayName.
					IOrderedEnumerable<SysaVelReportData> orderedEnumerable = from o in base.ObjectSpace.GetObjects<SysaVelReportData>(new BinaryOperator("ParametersObjectType", type))
																		  orderby o.DisplayName
																		  select o;
					Session session = ((XPObjectSpace)base.ObjectSpace).Session;
					// The system data entry keyed by the filter type's full name holds the default
					// layout's Id as a string. It is compared below with item.Id.ToString().
					string value = PelriNo.BO.Maint.SystemData.GetSystemData<string>(session, type.FullName);
					List<ChoiceActionItem> list = new List<ChoiceActionItem>();
					foreach (SysaVelReportData item in orderedEnumerable)
					{
						SysaVelReportDataContainer sysaVelReportDataContainer = new SysaVelReportDataContainer(item);
						sysaVelReportDataContainer.IsDefault = (value == item.Id.ToString());
						ChoiceActionItem choiceActionItem = new ChoiceActionItem
						{
							ImageName = "Action_Report_Object_Inplace_Preview",
							Caption = sysaVelReportDataContainer.DisplayName,
							Data = sysaVelReportDataContainer
						};
						if (sysaVelReportDataContainer.IsDefault)
						{
							// A default match goes to the front and becomes the selection, while
							// all other items keep DisplayName order.
							list.Insert(0, choiceActionItem);
							_actionPrintInPlaceAction.SelectedItem = choiceActionItem;
						}
						else
						{
							list.Add(choiceActionItem);
						}
					}
					// Existing items are replaced only after the whole new list is built.
					_actionPrintInPlaceAction.Items.Clear();
					_actionPrintInPlaceAction.Items.AddRange(list);
				}
				else
				{
					// With no matching filter class, layouts come from the in-place reports cache
					// under the SYSAVEL Journals type, which also becomes CurrentReportType.
					SYSAVELInplaceReportsCacheHelper sysaVelInplaceReportsCacheHelper = SYSAVELInplaceReportsCacheHelper.FindCacheInstance(base.Application);
					Assembly reportsAssembly = Assembly.GetAssembly(typeof(JournalFilter));
					type = Type.GetType("SYSAVEL.ERP.Reports.GL.Files.Journals." +shortName + "Journals, " + reportsAssembly.GetName());
					CurrentReportType = type;
					// Cached reports are listed in the order the cache returns them, with no
					// sorting and no default lookup.
					List<SYSAVELReportDataInfo> reports = sysaVelInplaceReportsCacheHelper.GetReports(null, type);
					_actionPrintInPlaceAction.Items.Clear();
					foreach (SYSAVELReportDataInfo item2 in reports)
					{
						ChoiceActionItem choiceActionItem = new ChoiceActionItem
						{
							ImageName = "Action_Report_Object_Inplace_Preview",
							Caption = item2.DisplayName,
							Data = item2
						};
						_actionPrintInPlaceAction.Items.Add(choiceActionItem);
					}
					if (reports.Count > 0)
					{
						_actionPrintInPlaceAction.SelectedIndex = 0;
					}
				}
				// Selects the first item, which in the filter branch is the default layout
				// whenever one matched.
				if (_actionPrintInPlaceAction.Items.Count > 0) _actionPrintInPlaceAction.SelectedIndex = 0;
			}
		}

		protected override void UpdateActionActivity(ActionBase action)
		{
			base.UpdateActionActivity(action);
			// The "HasPermissions" key deactivates the action whenever the user lacks preview
			// rights for GLTransaction.
			action.Active["HasPermissions"] = ReportOperationRight.CanPreview(typeof(GLTransaction));
		}

		protected override void OnActivated()
		{
			base.OnActivated();
			// Initialize only runs from this event, so the item list always reflects the most
			// recent current-object change.
			base.View.CurrentObjectChanged += View_CurrentObjectChanged;
		}

		private void View_CurrentObjectChanged(object sender, EventArgs e)
		{
			if (base.View != null)
			{
				Initialize();
			}
		}

		protected override void OnDeactivated()
		{
			// Removes the handler added in OnActivated, so Initialize no longer runs for this view
			// after deactivation.
			base.View.CurrentObjectChanged -= View_CurrentObjectChanged;
		}

		/// <summary>
		/// Maps a posting's TableType to the name prefix of its journal filter and result types.
		/// Example: BankPaymentCM gives "Payment", which leads to
		/// "PelriNo.GL.Filters.PaymentJournalFilter". Unlisted types give "".
		/// </summary>
		private string GetDocType(TableType journalType)
		{
			// TableTypes without a case keep this empty prefix.
			string result = "";
			switch (journalType)
			{
				case TableType.CashPaymentCM:
				case TableType.BankPaymentCM:
				case TableType.CreditCardPaymentCM:
					result = "Payment";
					break;
				case TableType.CashReceiptCM:
				case TableType.BankReceiptCM:
				case TableType.CreditCardPaymentCM1:
					result = "Receipt";
					break;
				case TableType.GeneralJournalCM:
				case TableType.MiscellaneousCM:
					result = "General";
					break;
				case TableType.SalesInvoiceCM:
				case TableType.SalesCreditNoteCM:
					result = "Invoice";
					break;
				case TableType.CashSalesCM:
				case TableType.CashSalesRefundCM:
					result = "CashSales";
					break;
				// Pairings follow the case labels exactly: CreditorCreditNoteCM and
				// CreditorDebitNoteCM give CreditorCN, while the CM1 variants give CreditorDN. The
				// debtor cases below follow the same pattern.
				case TableType.CreditorCreditNoteCM:
				case TableType.CreditorDebitNoteCM:
					result = "CreditorCN";
					break;
				case TableType.CreditorDebitNoteCM1:
				case TableType.CreditorCreditNoteCM1:
					result = "CreditorDN";
					break;
				case TableType.DebtorDebitNoteCM:
				case TableType.DebtorCreditNoteCM:
					result = "DebtorCN";
					break;
				case TableType.DebtorCreditNoteCM1:
				case TableType.DebtorDebitNoteCM1:
					result = "DebtorDN";
					break;
				case TableType.PurchaseInvoiceCM:
				case TableType.PurchaseDebitNoteCM:
					result = "Purchase";
					break;
				case TableType.CashPurchaseCM:
				case TableType.CashPurchaseRefundCM:
					result = "CashPurchase";
					break;
			}
			return result;
		}

		/// <summary>
		/// Used by the cache branch of Execute. It finds the layout by handle in the
		/// SYSAVELReportsStorage, builds the report around the filter object, and fills its data
		/// source from that filter. It then narrows the rows with a FilterString that compares Id
		/// with the current posting's DocumentId.
		/// </summary>
		private XtraReport SetupReport(string reportContainerHandle, object filterObject)
        {
            IReportDataV2 reportDataByHandle = ((SYSAVELReportsStorage)ReportDataProvider.ReportsStorage).GetReportDataByHandle(reportContainerHandle);

            XtraReport xtraReport = ReportLayoutHelper.CreateReport(base.Application, reportDataByHandle, filterObject);

            if (xtraReport != null)
            {
                GLTransaction currentObject = base.View.CurrentObject as GLTransaction;

                xtraReport.SetupDataSource(filterObject);

                BinaryOperator binaryOperator = new BinaryOperator("Id", currentObject.DocumentId);

                // The criteria text becomes the report's own row filter, so the data source may
                // hold more rows than are shown.
                xtraReport.FilterString = binaryOperator.ToString();
            }

            return xtraReport;
        }

        private void ShowPreviewCore(string reportContainerHandle, object filterObject)
        {
            XtraReport xtraReport = SetupReport(reportContainerHandle, filterObject);

            if (xtraReport != null)
            {
                // When no report could be created for the handle, no preview opens.
                ReportServiceHelper.ShowPreview(xtraReport, ReportOperationRight.CanPrint(typeof(GLTransaction)), ReportOperationRight.CanExport(typeof(GLTransaction)), base.Frame);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container built by InitializeComponent before the base controller
            // cleans up.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);

        }
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
