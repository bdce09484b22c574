/*
 * Builds a form banner: a panel that fills the control and paints its own background, holding a
 * bold title with a link label beneath it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SYSAVEL.ERP.Win.UserControls
{
    /// <summary>
    /// The banner at the top of a form: its title and an optional information link.
    /// </summary>
    public class FormBanner : UserControl
    {
        public FormBanner()
        {
            // The property initializers have already created these controls; the labels'
            // transparent backgrounds let the panel's painting show through.
            BannerPanel.Dock = DockStyle.Fill;
            Title.Location = new Point(12, 10);
            LinkInfo.Location = new Point(12, 36);
            BannerPanel.Controls.Add(Title);
            BannerPanel.Controls.Add(LinkInfo);
            Controls.Add(BannerPanel);
        }

        public FormBannerPanel BannerPanel { get; } = new FormBannerPanel();

        public Label Title { get; } = new Label { AutoSize = true, BackColor = Color.Transparent, Font = new Font(SystemFonts.DefaultFont.FontFamily, 12f, FontStyle.Bold) };

        public LinkLabel LinkInfo { get; } = new LinkLabel { AutoSize = true, BackColor = Color.Transparent };
    }
}
