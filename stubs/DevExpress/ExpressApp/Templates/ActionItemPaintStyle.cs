// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Templates): how an action's
// button is painted, and the template a window shows.
namespace DevExpress.ExpressApp.Templates
{
    public enum ActionItemPaintStyle { Default, Caption, Image, CaptionAndImage }

    public interface IFrameTemplate
    {
        void SetView(View view);
    }
}
