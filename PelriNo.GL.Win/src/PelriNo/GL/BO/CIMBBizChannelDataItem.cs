using DevExpress.ExpressApp.DC;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of the bank's statement file (columns DocRefNo, TranType and TranAmt), with what auto
    /// reconciliation made of it.
    /// </summary>
    [DomainComponent]
    public class CIMBBizChannelDataItem
    {
        public string DocRefNo { get; set; }

        public CIMBBizChannelTranType TranType { get; set; }

        public decimal TranAmt { get; set; }

        public CIMBBizChannelStatus Status { get; set; }
    }
}
