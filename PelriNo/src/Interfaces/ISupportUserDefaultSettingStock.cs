namespace PelriNo.Interfaces
{
    /// <summary>
    /// Stock document that takes the user's default stock settings when created.
    /// </summary>
    public interface ISupportUserDefaultSettingStock
    {
    }
}
