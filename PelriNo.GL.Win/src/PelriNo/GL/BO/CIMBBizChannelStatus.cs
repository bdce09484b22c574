namespace PelriNo.GL.BO
{
    /// <summary>
    /// What auto reconciliation made of a line of the bank's statement file.
    /// </summary>
    public enum CIMBBizChannelStatus
    {
        OutOfSync,
        MissingDocRefNo,
        AlreadyCleared,
        MatchedDebit,
        MatchedCredit,
        InvalidAmount,
        Cleared
    }
}
