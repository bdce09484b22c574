namespace PelriNo.Interfaces
{
    /// <summary>
    /// Document code generation against the given table and column.
    /// </summary>
    public interface IUniqueKey
    {
        /// <summary>
        /// Get the current code before saving the record
        /// it will not increase the number.
        /// </summary>
        string GetCurrentCode();
        /// <summary>
        /// Get the next code which it will increase the number.
        /// Uses this method only.
        /// </summary>
        void GetNextCode();
        /// <summary>
        /// These names locate where the document code is stored.
        /// </summary>
        string TableName { get; }
        string DocCodeColumnName { get; }
        string DocCodePropertyName { get; }
    }
}
