using System.Drawing;

namespace SYSAVEL.ERP.Win.UserControls
{
    /// <summary>
    /// The two colours of a form banner's gradient.
    /// </summary>
    public class FormBannerAppearance
    {
        public Color BackColor { get; set; } = SystemColors.Highlight;

        public Color BackColor2 { get; set; } = SystemColors.Control;
    }
}
