/*
 * Seeds default title descriptions for sales and purchase documents. CreateDefaultDescription
 * looks for a Descriptions object with the given OwnerCode and creates one marked as default only
 * when none is found. Existing rows, including edited ones, therefore keep their text. All new
 * objects are saved together in one commit at the end.
 */
using System;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using Fasterflect;
using DevExpress.ExpressApp;
using PelriNo.BO;
using PelriNo.BO.Others;

namespace PelriNo.Maintenance.DatabaseUpdate
{
    public class DefaultDescriptionsUpdater : ModuleUpdater
    {
        public DefaultDescriptionsUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseBeforeUpdateSchema();

            CreateDefaultDescription("Quotations.Title", "SALES");
            CreateDefaultDescription("DeliveryOrders.Title", "SALES");
            CreateDefaultDescription("SalesOrders.Title", "SALES");
            CreateDefaultDescription("SalesInvoices.Title", "SALES");
            CreateDefaultDescription("CashSales.Title", "SALES");
            CreateDefaultDescription("SalesCN.Title", "SALES RETURNS");
            CreateDefaultDescription("SalesDN.Title", "SALES");
            CreateDefaultDescription("PurchaseRequisitions.Title", "PURCHASES");
            CreateDefaultDescription("PurchaseOrders.Title", "PURCHASES");
            CreateDefaultDescription("GoodsReceivedNotes.Title", "PURCHASES");
            CreateDefaultDescription("PurchaseInvoices.Title", "PURCHASES");
            CreateDefaultDescription("CashPurchases.Title", "PURCHASES");
            CreateDefaultDescription("PurchaseReturns.Title", "PURCHASES RETURNS");
            CreateDefaultDescription("PurchaseDN.Title", "PURCHASES DEBIT NOTES");
            // This one commit saves every description created above; without it the new objects
            // would stay unsaved in the object space.
            ObjectSpace.CommitChanges();
        }

        private void CreateDefaultDescription(string ownerCode, string value)
        {
            // The lookup matches on OwnerCode alone, so an existing row prevents creation whatever
            // its Description or IsDefault value.
            var exist = ObjectSpace.FindObject<Descriptions>(new DevExpress.Data.Filtering.BinaryOperator("OwnerCode", ownerCode));
            if (exist == null)
            {
                var obj = ObjectSpace.CreateObject<Descriptions>();
                obj.OwnerCode = ownerCode;
                obj.Description = value;
                obj.IsDefault = true;
            }
        }
    }
}
