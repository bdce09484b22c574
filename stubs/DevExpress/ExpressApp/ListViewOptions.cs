// Stand-in for the vendor's application framework (DevExpress.ExpressApp): list-view options that
// business objects declare (master-detail mode, new-item row, collection add/remove).
using System;

namespace DevExpress.ExpressApp
{
    public enum MasterDetailMode { ListViewOnly, ListViewAndDetailView }

    public enum NewItemRowPosition { None, Top, Bottom }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class DefaultListViewOptionsAttribute : Attribute
    {
        public DefaultListViewOptionsAttribute() { }
        public DefaultListViewOptionsAttribute(MasterDetailMode masterDetailMode) { MasterDetailMode = masterDetailMode; }
        public DefaultListViewOptionsAttribute(bool allowEdit, NewItemRowPosition newItemRowPosition) { AllowEdit = allowEdit; NewItemRowPosition = newItemRowPosition; }
        public DefaultListViewOptionsAttribute(MasterDetailMode masterDetailMode, bool allowEdit, NewItemRowPosition newItemRowPosition)
            : this(allowEdit, newItemRowPosition) { MasterDetailMode = masterDetailMode; }
        public MasterDetailMode MasterDetailMode { get; set; }
        public bool AllowEdit { get; set; }
        public NewItemRowPosition NewItemRowPosition { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class CollectionOperationSetAttribute : Attribute
    {
        public bool AllowAdd { get; set; } = true;
        public bool AllowRemove { get; set; } = true;
    }
}
