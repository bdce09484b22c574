namespace PelriNo.Sys.Common
{
    /// <summary>
    /// Character casing of a typed text.
    /// </summary>
    public enum CharacterCasing
    {
        Upper
    }
}
