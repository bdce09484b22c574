namespace PelriNo.Interfaces
{
    /// <summary>
    /// Document that takes the user's default settings when created.
    /// </summary>
    public interface ISupportUserDefaultSetting
    {
    }
}
