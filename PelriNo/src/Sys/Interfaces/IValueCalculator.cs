namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Works out a member's value from the object (and an expression).
    /// </summary>
    public interface IValueCalculator
    {
        object GetValue(object theObject);

        object GetValue(object theObject, string expression);
    }
}
