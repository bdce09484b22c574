/*
 * Checks the current user's "ViewSellingPrice" and "ChangeSellingPrice" permissions through the
 * security system. Each check returns false on any exception, so a failed check counts as denial.
 * When viewing is not granted, SecureSellingPrice removes the named columns from a DataTable. A
 * report can also be set to clear the bindings of labels tagged "IsPrice" just before it prints.
 * The two name arrays list the members that are treated as price data.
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
    public static class SellingPriceSecurityHelper
    {
        /// <summary>
        /// Asks for the permission on one member of a type within the given object space, not for
        /// the global operation that the parameterless overload checks.
        /// </summary>
        public static bool CanView(IObjectSpace objectSpace, Type type, String memberName)
        {
            try
            {
                var isGranted = SecuritySystem.IsGranted(new PermissionRequest(objectSpace, type, "ViewSellingPrice", null, memberName));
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
                var isGranted = SecuritySystem.IsGranted(new OperationPermissionRequest("ViewSellingPrice"));
                return isGranted;
            }
            catch
            {
                return false;
            }
        }
        public static bool CanChangeSellingPrice()
        {
            try
            {
                var isGranted = SecuritySystem.IsGranted(new OperationPermissionRequest("ChangeSellingPrice"));
                return isGranted;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Each read builds a new array, so a caller can change its copy without affecting other
        /// callers.
        /// </summary>
        public static string[] SalesPricePropertyNames => new string[] { "UnitPrice"
      ,"MinPrice"
      ,"Amount"
      ,"AmountLocal"
      ,"DiscountAmount"
      ,"DiscountAmountLocal"
      ,"SubAmount"
      ,"TaxAmount"
      ,"TaxAmountLocal"
      ,"TaxExclusiveAmount"
      ,"TaxExclusiveAmountLocal"
      ,"WTaxAmount"
      ,"NetAmount"
      ,"NetAmountLocal"
      ,"WTaxAmountLocal"
      ,"SgstAmount"
      ,"IgstAmount"
      ,"SgstAmountLocal"
      ,"CgstAmountLocal"
      ,"IgstAmountLocal"
      ,"CgstAmount"
      ,"MSUnitCost"
      ,"TotalAmount"
      ,"TotalAmountLocal"
      ,"TaxExclusiveTotalAmount"
      ,"TaxExclusiveTotalAmountLocal"
      ,"TaxTotalAmountLocal"
      ,"SgstTotalAmount"
      ,"SgstTotalAmountLocal"
      ,"CgstTotalAmount"
      ,"CgstTotalAmountLocal"
      ,"IgstTotalAmount"
      ,"IgstTotalAmountLocal"
      ,"WTaxTotalAmount"
      ,"WTaxTotalAmountLocal"
      ,"NetTotalAmount"
      ,"NetTotalAmountLocal"
      ,"SubtotalAmount"
      ,"SubtotalAmountLocal"
      ,"TaxTotalAmount"
      ,"DueAmountLocal"
      ,"DueAmount"
      ,"SubAmountLocal"
      ,"ExcludeTaxAmount"
      ,"Disc"
};
        public static string[] StockPricePropertyNames => new string[] { "RefPrice"
      ,"SalesPrice"
      ,"Sell"
      ,"LastSalesPrice"
      ,"MinSalesPrice"
      ,"MaxSalesPrice"
      ,"LastSellingPrice"
      ,"ListPrice"
      ,"SalesDiscount"
    };
        /// <summary>
        /// Columns are removed only when the global operation check fails. A member-level grant is
        /// not consulted here.
        /// </summary>
        public static void SecureSellingPrice(DataTable dataTable, params String[] columns)
        {
            var canView = CanView();
            if (!canView)
            {
                RemoveSellingPriceColumns(dataTable, columns);
            }
        }
        /// <summary>
        /// Names that are not in the table are skipped. A full name list can therefore be passed to
        /// a table that holds only some of those columns, and an empty list does nothing.
        /// </summary>
        public static void RemoveSellingPriceColumns(DataTable dataTable, params String[] columns)
        {
            foreach (var item in columns)
            {
                if (dataTable.Columns.Contains(item))
                    dataTable.Columns.Remove(item);
            }
        }
        /// <summary>
        /// This only subscribes a handler, and the clearing runs at every BeforePrint. Each call
        /// adds one more handler. The handler does not check the user's permission itself, so the
        /// caller decides when to attach it.
        /// </summary>
        public static void RemoveSellingPriceReportBindingByTag(XtraReport report)
        {
            report.BeforePrint += (o, e) =>
            {
                var labels = report.AllControls<XRLabel>().Where(i => (string)i.Tag == "IsPrice");
                foreach (var label in labels)
                {
                    label.DataBindings?.Clear();
                }
            };
        }
    }
}
