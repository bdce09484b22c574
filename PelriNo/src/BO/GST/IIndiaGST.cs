namespace PelriNo.BO.GST
{
    /// <summary>
    /// State, central and integrated GST amounts, in document currency and local currency.
    /// </summary>
    public interface IIndiaGST
    {
        //Calculated by customer/vendor transactions
        decimal SgstAmount { get; }
        decimal CgstAmount { get; }
        decimal IgstAmount { get; }

        //Calculated by customer/vendor transactions
        decimal SgstAmountLocal { get; }
        decimal CgstAmountLocal { get; }
        decimal IgstAmountLocal { get; }

    }
}
