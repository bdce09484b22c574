using DevExpress.Xpo;

namespace PelriNo.BO.SerialNumber
{
    /// <summary>
    /// Each record stores where a serial number came into stock.
    /// </summary>
    public class StockInSerialNo : StockSerialNo
    {
        public StockInSerialNo(Session session) : base(session) { }
    }
}
