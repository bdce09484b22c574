using DevExpress.ExpressApp.Templates;

namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// The program's application: sizes windows and asks or tells the user.
    /// </summary>
    public interface ISysaVelApplication
    {
        void Resize(IFrameTemplate template, int width, int height, bool center);

        DevExpress.ExpressApp.ConfirmationResult AskConfirmation(string message);

        void ShowInformation(string message);
    }
}
