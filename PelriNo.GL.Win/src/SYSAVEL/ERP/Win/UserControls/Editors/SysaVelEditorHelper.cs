/*
 * Copies the settings of an ILookUpField onto editors. The popup container edit receives every
 * setting, including search, default-value, free-text and the refresh and maintenance handlers.
 * The lookup edit and its repository item receive only the data source, the value and display
 * members and the null text.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace SYSAVEL.ERP.Win.UserControls.Editors
{
    /// <summary>
    /// Sets up lookup editors from a lookup field: its rows, value and display fields, null value
    /// and search settings.
    /// </summary>
    public static class SysaVelEditorHelper
    {
        public static void GetSysaVelPopupContainerEdit(ILookUpField field, SysaVelPopupContainerEdit edit)
        {
            var properties = edit.Properties;
            properties.DataSource = field.LookUpSource;
            properties.ValueMember = field.ValueField;
            properties.DisplayMember = field.DisplayField;
            properties.NullValue = field.NullValue;
            properties.NullText = field.NullText;
            properties.PopupFilterString = field.PopupFilterString;
            properties.PrimarySearchField = field.PrimarySearchField;
            properties.LayoutName = field.LayoutName;
            properties.RefreshDataHandler = field.RefreshDataHandler;
            properties.MaintenanceHandler = field.MaintainFormHandler;
            properties.UseDefaultValue = field.UseDefaultValue;
            properties.AllowFreeText = field.AllowFreeText;
        }

        /// <summary>
        /// Updates the editor's own Properties in place through the repository method.
        /// </summary>
        public static void GetLookUpEdit(ILookUpField field, LookUpEdit edit)
        {
            GetLookUpRepository(field, edit.Properties);
        }

        /// <summary>
        /// Given null, it creates a new item with one default editor button. A passed item keeps
        /// its existing buttons and has only its data settings overwritten. Either way that same
        /// item is returned, so the result can be assigned back.
        /// </summary>
        public static RepositoryItemLookUpEdit GetLookUpRepository(ILookUpField field, RepositoryItemLookUpEdit item)
        {
            if (item == null)
            {
                item = new RepositoryItemLookUpEdit();
                item.Buttons.Add(new EditorButton());
            }
            // These four settings are the only ones a lookup repository item receives; the field's
            // other settings are left unset here.
            item.DataSource = field.LookUpSource;
            item.ValueMember = field.ValueField;
            item.DisplayMember = field.DisplayField;
            item.NullText = field.NullText;
            return item;
        }
    }
}
