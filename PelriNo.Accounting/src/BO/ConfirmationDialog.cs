/*
 * Non-persistent dialog object carrying one message, drawn in bold black through a label editor;
 * the knock-off controllers show it in modal windows.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using System.Drawing;

namespace PelriNo.Accounting.BO
{
    [DomainComponent]
    [XafDisplayName("Confirmation")]
    [ImageName("BO_Attention")]
    [Appearance("Message", TargetItems = nameof(message), FontColor = "BLACK", FontStyle = FontStyle.Bold)]
    public class ConfirmationDialog
    {
        [EditorAlias("SysaVelLabelPropertyEditor")]
        public string message { get; set; }
    }
}
