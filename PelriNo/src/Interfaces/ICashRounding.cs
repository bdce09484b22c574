/*
 * Cash rounding data: a read-only source account and base total, plus a settable rounding account,
 * an adjustment and its local counterpart, and an on flag.
 */
using DevExpress.ExpressApp.DC;
using PelriNo.BO.GL;

namespace PelriNo.Interfaces
{
    public interface ICashRounding
    {
        GLAccount FromAccount { get; }
        GLAccount RoundingAdjustmentAccount { get; set; }
        decimal RoundingAdjustment { get; set; }
        decimal RoundingAdjustmentLocal { get; set; }
        decimal BaseTotalAmount { get; }
        bool IsRounding { get; set; }
    }
}
