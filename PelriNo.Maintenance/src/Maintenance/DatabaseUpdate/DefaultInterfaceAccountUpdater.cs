/*
 * Ensures DefaultInterfaceAccounts has a row for each DIAType value, with the matching category.
 * For databases that pass the version check, every enum value except NONE is looked up by Id. A
 * missing row is inserted with its Id and category through SQL, and an existing row has only its
 * Category rewritten. GetDIACategory supplies the category for each value.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using Fasterflect;
using DevExpress.ExpressApp;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.BO.GL;
using DevExpress.Data.Filtering;

namespace PelriNo.Maintenance.DatabaseUpdate
{
    public class DefaultInterfaceAccountUpdater : ModuleUpdater
    {
        public DefaultInterfaceAccountUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();

            // Any version at or below the second bound meets the second clause, so the block runs
            // for every database up to that version.
            if ((CurrentDBVersion > new Version("2016.0.2.0") && CurrentDBVersion <= new Version("2019.1.0.6"))
                || CurrentDBVersion <= new Version("2019.1.1.1"))
            {
                // Every DIAType value except NONE gets a row, so a value added to the enum later
                // gets a row on the next qualifying upgrade.
                DIAType[] diaTypes = Enum.GetValues(typeof(DIAType)).OfType<DIAType>().ToArray();

                foreach (var itemType in diaTypes)
                {
                    if (itemType == DIAType.NONE)
                        continue;

                    // The row's Id is the DIAType integer value, so the enum value serves as the
                    // key.
                    var dia = ObjectSpace.FindObject<DefaultInterfaceAccounts>(new BinaryOperator("Id", (int)itemType));

                    if (dia == null)
                    {
                        ExecuteNonQueryCommand(string.Format("INSERT INTO DefaultInterfaceAccounts (Id, Category) Values ({0}, {1})", (int)itemType, (int)GetDIACategory((int)itemType)), false);
                    }
                    else
                    {
                        // Existing rows keep their GLAccountId; only Category is recalculated,
                        // which brings each row in line with the current mapping.
                        ExecuteNonQueryCommand(string.Format("UPDATE DefaultInterfaceAccounts set Category = {0}  where Id = {1}", (int)GetDIACategory((int)itemType), (int)itemType), false);

                    }
                }
            }
        }

        /// <summary>
        /// Takes the raw integer and compares it against enum casts; any value not listed,
        /// including a value added to DIAType later, falls to Others. For example,
        /// UseDefaultSalesAgent gives Sales and SalesRounding gives Accounts.
        /// </summary>
        private DIACategory GetDIACategory(int itemType)
        {
            switch (itemType)
            {
                case (int)DIAType.SalesAccount:
                case (int)DIAType.SalesDiscountAccount:
                case (int)DIAType.PurchaseTaxCode:
                case (int)DIAType.SalesTaxCode:
                case (int)DIAType.CashSalesPayment:
                case (int)DIAType.CashPurchasePayment:
                case (int)DIAType.SalesTaxAccount:
                case (int)DIAType.SalesRounding:
                case (int)DIAType.SalesRoundingCurrencyAdjustment:
                case (int)DIAType.PurchaseRounding:
                case (int)DIAType.PurchaseRoundingCurrencyAdjustment:
                case (int)DIAType.PaymentAdjustmentByDescription:
                case (int)DIAType.ReceiptAdjustmentByDescription:
                    return DIACategory.Accounts;
                case (int)DIAType.UseDefaultSalesAgent:
                    return DIACategory.Sales;
                default: 
                    return DIACategory.Others;
            }
        }
    }
}
