using PelriNo.BO.Maint;
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.WTax
{
    /// <summary>
    /// The numbers are stored (a preset account row is keyed by its type) and are the reverse of
    /// WTaxType's, where 1 is payable and 2 is creditable.
    /// </summary>
    public enum WTaxPresetAccountType
    {
        [XafDisplayName("W/Tax Creditable")] WTaxCreditable = 1,
        [XafDisplayName("W/Tax Payable")] WTaxPayable = 2,
    }

    public interface IDefaultWTaxCode
    {
        WTaxCodes DefaultWTaxCode { get; }
    }

    public interface IDefaultWVatCode
    {
        WTaxCodes DefaultWVatCode { get; }
    }

    public enum WTaxType
    {
        Payable = 1,
        Creditable = 2,
    }
}
