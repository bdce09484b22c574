// Stand-in for the vendor's Windows message boxes (DevExpress.ExpressApp.Win.Core.Messaging): the
// messaging the program's controllers ask questions through.
using System.Windows.Forms;

namespace DevExpress.ExpressApp.Win.Core
{
    public class Messaging
    {
        public static Messaging DefaultMessaging { get; set; } = new Messaging();

        /// <summary>Shows a message under a caption.</summary>
        public virtual DialogResult Show(string caption, string message) => MessageBox.Show(message, caption);

        /// <summary>Asks a question: the message, its caption, the buttons and icon.</summary>
        public virtual DialogResult Show(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            MessageBox.Show(message, caption, buttons, icon);
    }
}
