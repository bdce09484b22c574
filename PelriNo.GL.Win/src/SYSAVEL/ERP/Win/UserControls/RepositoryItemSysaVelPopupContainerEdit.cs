using System;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace SYSAVEL.ERP.Win.UserControls
{
    /// <summary>
    /// Settings of a lookup editor: its rows, the value and display fields, the value standing for
    /// none, and how the list is searched and refreshed.
    /// </summary>
    public class RepositoryItemSysaVelPopupContainerEdit : RepositoryItemLookUpEditBase
    {
        public bool AllowFreeText { get; set; }
        public bool CaseSensitiveSearch { get; set; }
        public object DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public object NullValue { get; set; }
        public string LayoutName { get; set; }
        public string PopupFilterString { get; set; }
        public string PrimarySearchField { get; set; }
        public EventHandler MaintenanceHandler { get; set; }
        public EventHandler RefreshDataHandler { get; set; }
        public ShowDropDown ShowDropDown { get; set; }

        public void CreateDefaultButton()
        {
            Buttons.Add(new EditorButton());
        }
    }
}
