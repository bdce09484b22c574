namespace PelriNo.Interfaces
{
    /// <summary>
    /// An object whose supplier choice follows the user's default purchaser: when
    /// IsUserSettingPurchaserName is set, CreditorDataSourceCriteria holds the purchaser's name.
    /// </summary>
    public interface ISupplierUserSetting
    {
        bool IsUserSettingPurchaserName { get; set; }
        string CreditorDataSourceCriteria { get; set; }
    }
}
