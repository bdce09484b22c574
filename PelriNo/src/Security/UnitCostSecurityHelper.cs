/*
 * Checks the current user's "ViewUnitCost" and "ChangeUnitCost" permissions through the security
 * system, in the same way as the selling-price helper. Any exception during a check yields false,
 * so a failure counts as denial. When viewing is not granted, SecureUnitCost removes the named
 * columns from a DataTable. A report can also be set to clear the bindings of labels tagged
 * "IsCost" before each print. Some names, such as UnitPrice and Amount, also appear in the
 * selling-price lists, so the same field can be hidden by either permission.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.XtraReports.UI;
using PelriNo.Sys.Security;
using System;
using System.Data;
using System.Drawing.Printing;
using System.Linq;

namespace PelriNo.Security
{
    public static class UnitCostSecurityHelper
    {
        /// <summary>
        /// Asks for the permission on memberName of the given type within the object space. The
        /// parameterless overload below checks the global operation instead.
        /// </summary>
        public static bool CanView(IObjectSpace objectSpace, Type type, String memberName)
        {
            try
            {
                var isGranted = SecuritySystem.IsGranted(new PermissionRequest(objectSpace, type, "ViewUnitCost", null, memberName));
                return isGranted;
            }
            catch
            {
                return false;
            }
        }
        public static bool CanView()
        {
            try
            {
                var isGranted = SecuritySystem.IsGranted(new OperationPermissionRequest("ViewUnitCost"));
                return isGranted;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The member argument is null, so the grant is checked for the type as a whole. No
        /// parameterless operation overload exists for changing cost.
        /// </summary>
        public static bool CanChangeUnitCost(IObjectSpace objectSpace, Type type)
        {
            try
            {
                var isGranted = SecuritySystem.IsGranted(new PermissionRequest(objectSpace, type, "ChangeUnitCost", null, null));
                return isGranted;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// A new array is built on each read, so callers can filter or modify the result without
        /// touching other callers' copies.
        /// </summary>
        public static string[] PurchaseCostPropertyNames => new string[] { "CostA"
      ,"CostB"
      ,"CostC"
      ,"CostD"
      , "CostALocal"
      , "CostBLocal"
      ,"CostCLocal"
      ,"CostDLocal"
      ,"UnitPrice"
      ,"MinPrice"
      ,"Discount"
      ,"Amount"
      ,"AmountLocal"
      ,"DiscountAmount"
      ,"DiscountAmountLocal"
      ,"SubAmount"
      ,"SubAmountLocal"
      ,"TaxAmount"
      ,"TaxAmountLocal"
      ,"TaxExclusiveAmount"
      ,"TaxExclusiveAmountLocal"
      ,"NetAmount"
      ,"NetAmountLocal"
      ,"WTaxAmount"
      ,"WTaxAmountLocal"
      ,"SgstAmount"
      ,"CgstAmount"
      ,"IgstAmount"
      ,"SgstAmountLocal"
      ,"CgstAmountLocal"
      ,"IgstAmountLocal"
      ,"TaxTotalAmount"
      ,"TaxTotalAmountLocal"
      ,"SgstTotalAmount"
      ,"SgstTotalAmountLocal"
      ,"CgstTotalAmount"
      ,"CgstTotalAmountLocal"
      ,"IgstTotalAmount"
      ,"IgstTotalAmountLocal"
      ,"WTaxTotalAmount"
      ,"WTaxTotalAmountLocal"
      ,"SubtotalAmount"
      ,"SubtotalAmountLocal"
      ,"TotalAmount"
      ,"TotalAmountLocal"
      ,"NetTotalAmount"
      ,"NetTotalAmountLocal"
      ,"TaxExclusiveTotalAmount"
      ,"TaxExclusiveTotalAmountLocal"
      ,"DueAmount"
      ,"DueAmountLocal"
      ,"ExcludeTaxAmount"};
        /// <summary>
        /// Column removal only touches names that exist in the table, so listing members that a
        /// given table lacks has no effect.
        /// </summary>
        public static string[] StockCostPropertyNames => new string[] { "RefCost"
      ,"Cost"
      ,"UnitCost"
      ,"LabourCost"
      ,"OverheadCost"
      ,"ItemTotalCost"
      ,"TotalCost"
      ,"StandardUnitCost"
      ,"AssemblyCost"
      ,"PurchasesCost"
      ,"LastPurchasePriceWithLandingCost"
      ,"UOMPriceExcLandingCost"
      ,"GetStandardCost"
      ,"UnitPrice"
      ,"LastPruchasePrice"
      ,"LastPurchasePrice"
      ,"PurchasePrice"
      ,"GetStandardPrice"
      ,"MinPurchasePrice"
      ,"MaxPurchasePrice"
      ,"Price"
      ,"SubTotal"
      ,"Amount"
      ,"TotalAmount"
      ,"MinPrice"
      ,"UOMPrice"
      ,"DiscountAmount"
      ,"AmountLocal"       
      ,"TaxExclusiveAmount"       
      ,"TaxExclusiveAmountLocal"
      ,"NetAmountLocal"
      ,"DiscountAmountLocal"
      ,"NetAmount"
      ,"PurchaseDiscount"
    };

        /// <summary>
        /// Nothing is removed when the global ViewUnitCost operation is granted. A check that
        /// throws also leads to removal, because CanView returns false in that case.
        /// </summary>
        public static void SecureUnitCost(DataTable dataTable, params String[] columns)
        {
            var canView = CanView();
            if (!canView)
            {
                RemoveUnitCostColumns(dataTable, columns);
            }
        }
        /// <summary>
        /// Contains guards each Remove, so absent names are skipped instead of reaching Remove. An
        /// empty columns array leaves the table unchanged.
        /// </summary>
        public static void RemoveUnitCostColumns(DataTable dataTable, params String[] columns)
        {
            foreach (var item in columns)
            {
                if (dataTable.Columns.Contains(item))
                    dataTable.Columns.Remove(item);
            }
        }
        /// <summary>
        /// Each call adds another BeforePrint handler, and labels tagged "IsCost" lose their
        /// bindings every time the report prints. The permission is not checked here, so the caller
        /// decides whether to attach the handler.
        /// </summary>
        public static void RemoveUnitCostReportBindingByTag(XtraReport report)
        {
            report.BeforePrint += (o, e) =>
            {
                var labels = report.AllControls<XRLabel>().Where(i => (string)i.Tag == "IsCost");
                foreach (var label in labels)
                {
                    label.DataBindings?.Clear();
                }
            };
        }
    }
}
