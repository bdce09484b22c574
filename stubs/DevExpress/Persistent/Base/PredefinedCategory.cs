// Stand-in for the vendor's action categories (DevExpress.Persistent.Base): the toolbar groups an
// action is placed in.
namespace DevExpress.Persistent.Base
{
    public enum PredefinedCategory
    {
        Edit,
        OpenObject,
        PopupActions,
        RecordEdit,
        RecordsNavigation,
        Reports,
        Search,
        Tools,
        View,
        ViewsToolBar,
    }
}
