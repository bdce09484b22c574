using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SYSAVEL.ERP.Win.UserControls
{
    /// <summary>
    /// The background of a form banner: a gradient of its appearance's colours, with an optional
    /// image at the right.
    /// </summary>
    public class FormBannerPanel : Panel
    {
        public FormBannerPanel()
        {
            DoubleBuffered = true;
        }

        public FormBannerAppearance Appearance { get; } = new FormBannerAppearance();

        public Image ContentImage { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (Width <= 0 || Height <= 0)
                return;
            using (var brush = new LinearGradientBrush(ClientRectangle, Appearance.BackColor, Appearance.BackColor2, LinearGradientMode.Horizontal))
                e.Graphics.FillRectangle(brush, ClientRectangle);
            if (ContentImage != null)
                e.Graphics.DrawImage(ContentImage, Width - ContentImage.Width, (Height - ContentImage.Height) / 2);
        }
    }
}
