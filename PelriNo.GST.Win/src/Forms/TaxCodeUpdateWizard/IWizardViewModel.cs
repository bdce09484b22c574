namespace PelriNo.GST.Win.Forms.TaxCodeUpdateWizard
{
    /// <summary>
    /// State of one wizard page: whether it is complete and whether the user may go back from it.
    /// </summary>
    public interface IWizardPageViewModel
    {
        bool IsComplete { get; }
        bool CanReturn { get; }
    }

    public interface IWizardViewModel
    {
        /// <summary>
        /// Notify ViewModel the Current Page was Completed.
        /// </summary>
        void PageCompleted();
        /// <summary>
        /// Is a return to the Previous Page Allowed
        /// </summary>
        bool CanPrev();
        /// <summary>
        /// Go back to the Previous Page of the Wizard
        /// </summary>
        void Prev();
        /// <summary>
        /// Can We Go To The Next Page
        /// </summary>
        bool CanNext();
        /// <summary>
        /// Go To The Next Page
        /// </summary>
        void Next();

        /// <summary>
        /// The page the wizard is on now, which CanPrev and CanNext are expected to check.
        /// </summary>
        IWizardPageViewModel CurrentPage { get; }

        bool CanClose();
        /// <summary>
        /// isClosing tells the view model whether the window is already closing.
        /// </summary>
        void Close(bool isClosing);

    }
}
