/*
 * Exposes a record's currency and its currency rate, both read-only.
 */
using PelriNo.BO.Maint;

namespace PelriNo.Interfaces
{
    public interface IMultiCurrency
    {
        Currencies Currency { get; }
        decimal CurrencyRate { get; }
    }
}
