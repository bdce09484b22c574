namespace PelriNo.Enums
{
    /// <summary>
    /// Whether an object space is nested, root, or neither.
    /// </summary>
    public enum ObjectSpaceNesting
    {
        None,
        /// <summary>
        /// Root ObjectSpace
        /// </summary>
        Root,
        /// <summary>
        /// Nested ObjectSpace
        /// </summary>
        Nested
    }
}
