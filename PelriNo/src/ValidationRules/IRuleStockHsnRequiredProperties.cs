/*
 * Settings for a system-option criteria rule that requires a stock HSN, with a localizable default
 * failure message. The enum names the sales, purchases and stocks modules, plus the stock item, as
 * the targets a rule can have.
 */
using System.ComponentModel;
using DevExpress.Persistent.Validation;

namespace PelriNo.ValidationRules
{
    public interface IRuleStockHsnRequiredProperties:IRuleCriteriaBySystemOptionProperties
    {
        [DefaultValue("Stock HSN must not be empty."),
        Localizable(true),
        Category("Format")]
        string MessageTemplateFailed { get; set; }
    }

    public enum StockHsnTargetModule
    {
        SalesModule,
        PurchasesModule,
        StocksModule,
        StockItem
    }
}
