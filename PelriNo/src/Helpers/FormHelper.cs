/*
 * Opens the detail view of a sales, purchase or stock document, found by a document type and
 * either its key or its document code, and supplies fixed captions for the customer, supplier and
 * general ledger modules. OpenInventoryDocument creates a fresh object space from
 * GlobalData.Application and loads the document through a switch on the type. It then hands both
 * the object space and the document to ViewHelper.ShowDetailView. When nothing is found the object
 * space is disposed, so every call that creates one either passes it on or releases it.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using PelriNo.BO.Maint;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.Sys;
using PelriNo.Sys.Helpers;
using DevExpress.Data.Filtering;
using PelriNo.BO.AR;
using PelriNo.BO.AP;
using PelriNo.BO.GL;
using PelriNo.BO.Stock;
using DevExpress.Xpo;
using SYSAVEL.ERP.Sys.Plugin.Events.DataObjectEvent;

namespace PelriNo.Helpers
{
    public static class FormHelper
    {
        #region Module Alias
        private const string ArName = "Customer";
        private const string ApName = "Supplier";
        private const string GlName = "General Ledger";

        /// <summary>
        /// Each caption method returns its constant unchanged; the interpolation adds nothing to
        /// the text.
        /// </summary>
        public static string GetARModuleCaption() =>
            $"{ArName}";

        public static string GetAPModuleCaption() =>
            $"{ApName}";

        public static string GetGLModuleCaption() =>
            $"{GlName}";
        #endregion Module Alias


        /// <summary>
        /// docTypeCode accepts either a short code such as "SO" or the class name such as
        /// "SalesOrders", and several documents have two short codes. A string in idOrUniqueCode is
        /// always treated as a document code, so a primary key must be passed as a non-string value
        /// to reach GetObjectByKey.
        /// </summary>
        public static void OpenInventoryDocument(string docTypeCode, object idOrUniqueCode)
        {
            // A null or empty type, a null value, or a value whose text is empty returns at once
            // without creating an object space.
            if (!string.IsNullOrEmpty(docTypeCode) &&
                idOrUniqueCode != null && idOrUniqueCode.ToString() != string.Empty)
            {
                XafApplication app = GlobalData.Application;
                // A new object space is created for every call and is not shared with the caller;
                // it is either passed on with the found document or disposed below.
                IObjectSpace objOS = app.CreateObjectSpace();
                object docObj = null;
                // Matching is exact and case-sensitive. An unknown type code matches no case,
                // leaves docObj null and ends with the object space disposed.
                switch (docTypeCode)
                {
                    // QT and the class name Quotations share one branch through case fall-through,
                    // so either spelling loads the same quotation.
                    case "QT":
                    case nameof(Quotations):
                        // For a string, the lookup is FindObject with QuotationCode equal to that
                        // string, which returns null when no quotation has that code; any other
                        // value is loaded by primary key. Every case below follows this same
                        // two-way pattern with its own code property.
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<Quotations>(new BinaryOperator(nameof(Quotations.QuotationCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<Quotations>(idOrUniqueCode);
                        break;
                    case "SO":
                    case nameof(SalesOrders):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<SalesOrders>(new BinaryOperator(nameof(SalesOrders.SalesOrderCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<SalesOrders>(idOrUniqueCode);
                        break;
                    // DO selects delivery orders, which are matched on DeliveryOrderCode for
                    // string input.
                    case "DO":
                    case nameof(DeliveryOrders):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<DeliveryOrders>(new BinaryOperator(nameof(DeliveryOrders.DeliveryOrderCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<DeliveryOrders>(idOrUniqueCode);
                        break;
                    // SI and SINV are both accepted as short codes for sales invoices, which are
                    // matched on SalesInvoiceCode.
                    case "SI":
                    case "SINV":
                    case nameof(SalesInvoices):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<SalesInvoices>(new BinaryOperator(nameof(SalesInvoices.SalesInvoiceCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<SalesInvoices>(idOrUniqueCode);
                        break;
                    // CS selects CashSales, which are matched on CashSalesCode.
                    case "CS":
                    case nameof(CashSales):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<CashSales>(new BinaryOperator(nameof(CashSales.CashSalesCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<CashSales>(idOrUniqueCode);
                        break;
                    // Sales credit and debit notes are matched on CNCode and DNCode rather than on
                    // a property named after the class.
                    case "SCN":
                    case nameof(SalesCN):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<SalesCN>(new BinaryOperator(nameof(SalesCN.CNCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<SalesCN>(idOrUniqueCode);
                        break;
                    case "SDN":
                    case nameof(SalesDN):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<SalesDN>(new BinaryOperator(nameof(SalesDN.DNCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<SalesDN>(idOrUniqueCode);
                        break;
                    // Purchase requisitions, purchase orders and goods received notes each match
                    // the code property named after their class, such as PurchaseRequisitionCode.
                    case "PR":
                    case nameof(PurchaseRequisitions):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<PurchaseRequisitions>(new BinaryOperator(nameof(PurchaseRequisitions.PurchaseRequisitionCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<PurchaseRequisitions>(idOrUniqueCode);
                        break;
                    case "PO":
                    case nameof(PurchaseOrders):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<PurchaseOrders>(new BinaryOperator(nameof(PurchaseOrders.PurchaseOrderCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<PurchaseOrders>(idOrUniqueCode);
                        break;
                    case "GRN":
                    case nameof(GoodsReceivedNotes):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<GoodsReceivedNotes>(new BinaryOperator(nameof(GoodsReceivedNotes.GoodsReceivedNoteCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<GoodsReceivedNotes>(idOrUniqueCode);
                        break;
                    // PI and PINV both select purchase invoices.
                    case "PI":
                    case "PINV":
                    case nameof(PurchaseInvoices):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<PurchaseInvoices>(new BinaryOperator(nameof(PurchaseInvoices.PurchaseInvoiceCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<PurchaseInvoices>(idOrUniqueCode);
                        break;
                    // The PCN short code opens a PurchaseReturns document, matched on
                    // PurchaseReturnCode.
                    case "PCN":
                    case nameof(PurchaseReturns):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<PurchaseReturns>(new BinaryOperator(nameof(PurchaseReturns.PurchaseReturnCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<PurchaseReturns>(idOrUniqueCode);
                        break;
                    // PurchaseDN uses the same DNCode property name as SalesDN; the type in this
                    // case decides which class is searched.
                    case "PDN":
                    case nameof(PurchaseDN):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<PurchaseDN>(new BinaryOperator(nameof(PurchaseDN.DNCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<PurchaseDN>(idOrUniqueCode);
                        break;
                    // CP selects CashPurchases, which are matched on CashPurchaseCode.
                    case "CP":
                    case nameof(CashPurchases):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<CashPurchases>(new BinaryOperator(nameof(CashPurchases.CashPurchaseCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<CashPurchases>(idOrUniqueCode);
                        break;
                    // OB and SOB both select StockOB, matched on StockOBCode.
                    case "OB":
                    case "SOB":
                    case nameof(StockOB):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<StockOB>(new BinaryOperator(nameof(StockOB.StockOBCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<StockOB>(idOrUniqueCode);
                        break;
                    // SIN is a separate case from SI and SINV, which select sales invoices,
                    // because matching compares the whole string.
                    case "SIN":
                    case nameof(StockIns):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<StockIns>(new BinaryOperator(nameof(StockIns.StockInCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<StockIns>(idOrUniqueCode);
                        break;
                    case "SOUT":
                    case nameof(StockOuts):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<StockOuts>(new BinaryOperator(nameof(StockOuts.StockOutCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<StockOuts>(idOrUniqueCode);
                        break;
                    // SA selects StockAdjustments while STA selects StockTakeAdjustment; these are
                    // different classes with different code properties.
                    case "SA":
                    case nameof(StockAdjustments):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<StockAdjustments>(new BinaryOperator(nameof(StockAdjustments.StockAdjustmentCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<StockAdjustments>(idOrUniqueCode);
                        break;
                    case "STA":
                    case nameof(StockTakeAdjustment):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<StockTakeAdjustment>(new BinaryOperator(nameof(StockTakeAdjustment.StockTakeAdjustmentCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<StockTakeAdjustment>(idOrUniqueCode);
                        break;
                    // Stock transfers use the short code STT and are matched on TransferCode, not
                    // on a property named after the class.
                    case "STT":
                    case nameof(StockTransfers):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<StockTransfers>(new BinaryOperator(nameof(StockTransfers.TransferCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<StockTransfers>(idOrUniqueCode);
                        break;
                    // Assembly, disassembly and assembly order documents are matched on
                    // AssemblyCode, DisassemblyCode and AssemblyOrderCode respectively.
                    case "SAM":
                    case nameof(StockAssembly):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<StockAssembly>(new BinaryOperator(nameof(StockAssembly.AssemblyCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<StockAssembly>(idOrUniqueCode);
                        break;
                    case "DSAM":
                    case nameof(StockDisassembly):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<StockDisassembly>(new BinaryOperator(nameof(StockDisassembly.DisassemblyCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<StockDisassembly>(idOrUniqueCode);
                        break;
                    case "SAO":
                    case nameof(StockAssemblyOrder):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<StockAssemblyOrder>(new BinaryOperator(nameof(StockAssemblyOrder.AssemblyOrderCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<StockAssemblyOrder>(idOrUniqueCode);
                        break;
                    // FGP is the last supported type. A docTypeCode outside these cases, such as a
                    // journal or a receipt, finds nothing and no view is shown.
                    case "FGP":
                    case nameof(FinishedGoodsProduces):
                        if (idOrUniqueCode is string)
                            docObj = objOS.FindObject<FinishedGoodsProduces>(new BinaryOperator(nameof(FinishedGoodsProduces.FinishedGoodsProduceCode), idOrUniqueCode));
                        else
                            docObj = objOS.GetObjectByKey<FinishedGoodsProduces>(idOrUniqueCode);
                        break;
                }
                // A found document is shown together with the object space that loaded it, because
                // the view works on objects from that object space. When no document is found
                // there is no view, so the object space is disposed here instead.
                if (docObj != null)
                    ViewHelper.ShowDetailView(objOS, docObj);
                else
                    objOS.Dispose();
            }
        }
    }
}
