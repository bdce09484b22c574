/*
 * A record that can carry bank charges: the charges object, bank GL account and settings, a
 * settable amount, the charge type, currency and rate, plus CreateBankCharges to build the
 * charges.
 */
using PelriNo.BO;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;

namespace PelriNo.Interfaces
{
    public interface ISupportBankCharges
    {
        IBankCharges BankCharges { get; }
        GLAccount BankAccount { get; }
        decimal BankChargesAmount { get; set; }
        BankChargesType ChargesType { get; }
        void CreateBankCharges();
        Currencies Currency { get; }
        decimal CurrencyRate { get; }
        BankAccountSettings BankSetting { get; }
    }
}
