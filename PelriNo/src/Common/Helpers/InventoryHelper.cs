/*
 * Finds a detail line's owning inventory document and builds paired GST ledger lines for delivery
 * orders. DeclareTaxItemsFromDO posts each taxable delivery-order line's untransferred tax to its
 * tax code's GL account, with the opposite amount on the GSTFromDO preset account.
 * ClaimTaxItemsTransferredFromDO posts the mirror image for invoice lines taken from declared
 * delivery orders, in proportion to the quantity invoiced. Both throw when the preset account or a
 * tax code's GL account is missing.
 */
namespace PelriNo.Common.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DevExpress.Xpo.Metadata;
    using PelriNo.BO;
    using PelriNo.BO.GL;
    using PelriNo.BO.GST;
    using PelriNo.BO.Sales;
    using PelriNo.Exceptions;


    public static class InventoryHelper
    {

        #region Public Methods
        /// <summary>
        /// Get the inventory document associated with the given detail item
        /// </summary>
        public static IInventoryDoc GetAssociatedDoc(IInventoryDetailItem item)
        {
            // Single throws unless the class has exactly one public member typed as an
            // IInventoryDoc. An unset reference gives null.
            var classInfo = item.ClassInfo;
            var docAssociation = classInfo.Members.Where(o => o.IsPublic && typeof(IInventoryDoc).IsAssignableFrom(o.MemberType)).Single();
            var currentDoc = docAssociation.GetValue(item) as IInventoryDoc;
            return currentDoc;
        }

        public static ITaxableAccountDetailItem[] DeclareTaxItemsFromDO(DeliveryOrders deliveryOrder)
        {
            var taxItems = new List<TaxableAccountDetailItem>();

            // This check runs before any line is examined, so a missing preset throws even when no
            // line is taxable.
            var gstNotClaimedAccount = GSTSetting.GetPresetAccount(deliveryOrder.Session, GSTPresetAccountType.GSTFromDO);
            if (gstNotClaimedAccount == null)
                throw new GSTSettingsNotDefinedException(ExceptionId.GSTSettingGSTFromDONotDefined);

            // Keeps lines with a tax code and nonzero tax that are not fully transferred in base
            // units (Qty times UOM rate) and not bundled. A null IsBundled counts as not bundled.
            var taxableDocDetailItems = deliveryOrder.DeliveryOrderDetailsCollection.Where(o => o.TaxCode != null && o.TaxAmount != 0m && o.Transferred != (o.Qty * o.UOM.Rate) && (!o.IsBundled.HasValue || !o.IsBundled.Value)).ToArray();

            foreach (var taxableDetailItem in taxableDocDetailItems)
            {
                // The first line whose tax code lacks a GL account aborts the whole build.
                if (taxableDetailItem.TaxCode.GLAccount == null)
                    throw new TaxCodeGLAccountNotDefinedException(taxableDetailItem.TaxCode.Id, taxableDetailItem.TaxCode.TaxCode);

                // Share not yet transferred, in base units: Transferred 4 of Qty 2 at rate 5 gives
                // 0.6. A zero Qty or rate throws a divide-by-zero.
                var adjustmentRate = 1m - (taxableDetailItem.Transferred / (taxableDetailItem.UOM.Rate * taxableDetailItem.Qty));
                // With transfers, tax is scaled by that share: 10.00 at 0.6 gives 6.00; with none,
                // the full tax is used.
                var taxAmount = taxableDetailItem.Transferred > 0 ? AdjustmentHelper.RoundUp((taxableDetailItem.TaxAmount * adjustmentRate), 2, MidpointRounding.AwayFromZero) : taxableDetailItem.TaxAmount;
                // Local-currency tax is scaled by the same share and rounded the same way.
                var taxAmountLocal = taxableDetailItem.Transferred > 0 ? AdjustmentHelper.RoundUp((taxableDetailItem.TaxAmountLocal * adjustmentRate), 2, MidpointRounding.AwayFromZero) : taxableDetailItem.TaxAmountLocal;

                // First line of the pair carries the tax with its own sign on the tax code's GL
                // account. It copies cost centre, department, project and reference from the
                // source line.
                var transferOutTaxItem = new TaxableAccountDetailItem(taxableDetailItem.Id)
                {
                    CostCentre = taxableDetailItem.CostCentre,
                    Department = taxableDetailItem.Department,
                    Description = taxableDetailItem.Description,
                    Doc = deliveryOrder,
                    GLAccount = taxableDetailItem.TaxCode.GLAccount,
                    Project = taxableDetailItem.Project,
                    ReferenceNo = taxableDetailItem.ReferenceNo
                };
                transferOutTaxItem.SetAllAmount(taxAmount, taxAmountLocal);
                taxItems.Add(transferOutTaxItem);

                var transferOutGSTNotClaimedTaxItem = new TaxableAccountDetailItem(taxableDetailItem.Id)
                {
                    CostCentre = taxableDetailItem.CostCentre,
                    Department = taxableDetailItem.Department,
                    Description = taxableDetailItem.Description,
                    Doc = deliveryOrder,
                    GLAccount = gstNotClaimedAccount,
                    Project = taxableDetailItem.Project,
                    ReferenceNo = taxableDetailItem.ReferenceNo

                };
                // The amount is negated so the pair nets to zero: 6.00 on the tax account is
                // matched by -6.00 on the GSTFromDO account.
                transferOutGSTNotClaimedTaxItem.SetAllAmount(-taxAmount, -taxAmountLocal);
                taxItems.Add(transferOutGSTNotClaimedTaxItem);
            }

            return taxItems.ToArray();
        }

        /// <summary>
        /// Returns an empty list when no unbundled invoice line links to a line of a tax-declared
        /// delivery order.
        /// </summary>
        public static List<IVatATCAccountDetailItem> ClaimTaxItemsTransferredFromDO(SalesInvoices salesInvoice)
        {
            var taxItems = new List<IVatATCAccountDetailItem>();

            var adjustedInvoiceDetails = salesInvoice.SalesInvoiceDetailsCollection.Where(
                    o =>
                    (!o.IsBundled.HasValue || !o.IsBundled.Value) &&
                    o.TransferLink != null && o.TransferLink.DeliveryOrderDetail != null &&
                    o.TransferLink.DeliveryOrderDetail.DeliveryOrder.IsTaxDeclared).ToArray();

            if (adjustedInvoiceDetails.Length != 0)
            {
                // Unlike DeclareTaxItemsFromDO, this check runs only once such lines exist.
                var gstNotClaimedAccount = GSTSetting.GetPresetAccount(salesInvoice.Session, GSTPresetAccountType.GSTFromDO);
                if (gstNotClaimedAccount == null)
                    throw new GSTSettingsNotDefinedException(ExceptionId.GSTSettingGSTFromDONotDefined);

                foreach (var invoiceDetail in adjustedInvoiceDetails)
                {
                    if (invoiceDetail.TaxCode.GLAccount == null)
                        throw new TaxCodeGLAccountNotDefinedException(invoiceDetail.TaxCode.Id, invoiceDetail.TaxCode.TaxCode);

                    // Invoiced share of the delivery-order line in base units. Qty 3 at rate 1
                    // against Qty 10 at rate 1 gives 0.3, so delivery-order tax of 10.00 yields
                    // 3.00.
                    var adjustmentRate = (invoiceDetail.UOM.Rate * invoiceDetail.Qty) / (invoiceDetail.TransferLink.DeliveryOrderDetail.UOM.Rate * invoiceDetail.TransferLink.DeliveryOrderDetail.Qty);
                    var taxAmount = AdjustmentHelper.RoundUp((invoiceDetail.TransferLink.DeliveryOrderDetail.TaxAmount * adjustmentRate), 2, MidpointRounding.AwayFromZero);
                    var taxAmountLocal = AdjustmentHelper.RoundUp((invoiceDetail.TransferLink.DeliveryOrderDetail.TaxAmountLocal * adjustmentRate), 2, MidpointRounding.AwayFromZero);

                    // ReferenceNo is the delivery order's code, not the invoice's.
                    var transferOutGstItem = new VatATCAccountDetailItem(invoiceDetail.Id)
                    {
                        CostCentre = invoiceDetail.CostCentre,
                        Department = invoiceDetail.Department,
                        Description = invoiceDetail.Description,
                        Doc = invoiceDetail.SalesInvoice,
                        GLAccount = invoiceDetail.TaxCode.GLAccount,
                        Project = invoiceDetail.Project,
                        ReferenceNo = invoiceDetail.TransferLink.DeliveryOrderDetail.DeliveryOrder.DeliveryOrderCode,
                        ATCCode = invoiceDetail.ATCCode
                    };
                    // Signs are the reverse of DeclareTaxItemsFromDO: the tax account gets the
                    // negative amount and the GSTFromDO account the positive one.
                    transferOutGstItem.SetAllAmount(-taxAmount, -taxAmountLocal);

                    taxItems.Add(transferOutGstItem);

                    var transferOutGSTNotClaimedItem = new VatATCAccountDetailItem(invoiceDetail.Id)
                    {
                        CostCentre = invoiceDetail.CostCentre,
                        Department = invoiceDetail.Department,
                        Description = invoiceDetail.Description,
                        Doc = invoiceDetail.SalesInvoice,
                        GLAccount = gstNotClaimedAccount,
                        Project = invoiceDetail.Project,
                        ReferenceNo = invoiceDetail.TransferLink.DeliveryOrderDetail.DeliveryOrder.DeliveryOrderCode,
                        ATCCode = invoiceDetail.ATCCode
                    };
                    transferOutGSTNotClaimedItem.SetAllAmount(taxAmount, taxAmountLocal);
                    taxItems.Add(transferOutGSTNotClaimedItem);

                }
            }
            return taxItems;
        }
        #endregion
    }
}
