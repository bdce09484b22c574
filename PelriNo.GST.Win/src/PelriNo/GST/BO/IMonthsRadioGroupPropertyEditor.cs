namespace PelriNo.GST.BO
{
    /// <summary>
    /// An editor that lists the months of an <see cref="ISelectYearMonth"/> object.
    /// </summary>
    public interface IMonthsRadioGroupPropertyEditor
    {
        void PopulateMonths();
    }
}
