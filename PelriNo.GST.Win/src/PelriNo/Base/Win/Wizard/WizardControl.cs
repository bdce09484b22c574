/*
 * Lays out Cancel and Finish at the bottom of a form, right to left. Cancel closes a modal form
 * through its DialogResult. Finish first raises FinishClick, and only if no handler sets Cancel
 * does it set the form's DialogResult to OK, which closes a modal form.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace PelriNo.Base.Win.Wizard
{
    /// <summary>
    /// The button row of a wizard form: Finish (which listeners may cancel) and Cancel.
    /// </summary>
    public class WizardControl : FlowLayoutPanel
    {
        private readonly Button _cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        private readonly Button _finishButton = new Button { Text = "Finish" };

        public WizardControl()
        {
            FlowDirection = FlowDirection.RightToLeft;
            Dock = DockStyle.Bottom;
            Height = 36;
            Controls.Add(_cancelButton);
            Controls.Add(_finishButton);
            _finishButton.Click += (s, e) =>
            {
                var args = new CancelEventArgs();
                FinishClick?.Invoke(this, args);
                // With no handler attached, args.Cancel stays false, so Finish closes the form at
                // once.
                if (!args.Cancel && FindForm() is Form form)
                    form.DialogResult = DialogResult.OK;
            };
        }

        public event CancelEventHandler FinishClick;

        public string CancelText
        {
            get { return _cancelButton.Text; }
            set { _cancelButton.Text = value; }
        }
    }
}
