namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Numbering starts at 1, so zero is not a valid category.
    /// </summary>
    public enum WithholdingAgentCategory
    {
        Private = 1,
        Government = 2,
    }
}
