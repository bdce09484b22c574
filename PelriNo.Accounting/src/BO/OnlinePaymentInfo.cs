/*
 * Builds a pay link from a payee id and an invoice code when constructed, and renders that link as
 * a QR bitmap only when GenerateQrCode is called.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.DC;
using System.Drawing;
using ZXing;
using DevExpress.Persistent.Base;

namespace PelriNo.Accounting.BO
{
    [DomainComponent]
    [DisplayName("Online Payment")]
    public class OnlinePaymentInfo
    {
        public const string ServerUrl = "https://opc.payments.example";

        public OnlinePaymentInfo(string payeeId, string invoiceCode)
        {
            // The invoice code goes through Uri.EscapeDataString so spaces or & in it cannot break
            // the query string.
            PayUrl = $"{ServerUrl}/pay/?payee={payeeId}&invoice={Uri.EscapeDataString(invoiceCode)}";
        }

        [EditorAlias("HyperLinkStringPropertyEditor")]
        public string PayUrl { get; }

        [XafDisplayName("QR Code")]
        [EditorAlias("ImagePropertyEditor")]
        public Bitmap QrCode { get; private set; }

        public void GenerateQrCode()
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options =
                {
                    Height = 150,
                    Width = 150,
                }
            };
            // Each call replaces QrCode with a new 150 by 150 image; until the first call QrCode
            // is null.
            QrCode = writer.Write(PayUrl);
        }
    }
}
