namespace PelriNo.Interfaces
{
    /// <summary>
    /// Object that carries the Malaysian country tax fields.
    /// </summary>
    public interface ISupportCountryTaxMY
    {
    }
}
