/*
 * The currency and pay-for code that a record exposes for online payment.
 */
using PelriNo.BO.Maint;

namespace PelriNo.Interfaces
{
    public interface ISupportOnlinePayment
    {
        Currencies Currency { get; }
        string PayForCode { get; }
    }
}
