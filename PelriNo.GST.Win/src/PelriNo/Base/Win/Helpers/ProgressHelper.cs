/*
 * Keeps one borderless, top-most status window in static fields. The first UpdateStatus creates
 * and shows the window, and later calls only change its name and caption. CloseStatus closes it
 * and clears the field, so the next UpdateStatus opens a new one.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PelriNo.Base.Win.Helpers
{
    /// <summary>
    /// A small status window shown while a long job runs; one at a time.
    /// </summary>
    public static class ProgressHelper
    {
        private static Form _statusForm;
        private static Label _statusLabel;

        public static void UpdateStatus(string key, string caption)
        {
            if (_statusForm == null)
            {
                _statusLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
                _statusForm = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, Size = new Size(240, 60), TopMost = true, ShowInTaskbar = false };
                _statusForm.Controls.Add(_statusLabel);
                _statusForm.Show();
            }
            _statusForm.Name = key;
            _statusLabel.Text = caption;
            // Refresh repaints at once, so the new caption appears even while the caller keeps the
            // UI thread busy with its job.
            _statusForm.Refresh();
        }

        public static void CloseStatus()
        {
            _statusForm?.Close();
            _statusForm = null;
        }
    }
}
