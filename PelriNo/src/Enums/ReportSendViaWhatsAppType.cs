/*
 * Three ways to send reports via WhatsApp, numbered 0 to 2, each shown through its XafDisplayName
 * caption.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.Enums
{
    public enum ReportSendViaWhatsAppType
    {
        [XafDisplayName("Detect Automatically")]
        Auto,
        [XafDisplayName("Always Use WhatsApp Desktop")]
        Desktop,
        [XafDisplayName("Always Use WhatsApp Browser")]
        WebBrowser,
    }
}
