/*
 * Decides whether the LastModifiedDate and LastModifiedUser columns of DocumentInfo list views are
 * shown. Activation works out one flag, isEnabled, and applies it in three places. It replaces the
 * Browsable attribute on both members in the type info, sets the two model columns to index 2 and
 * 3 or to -1, and has the appearance handler show the cells or leave empty space. The handler
 * reads the stored field, so it follows the value from the latest activation.
 */
using System;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using PelriNo.BO;
using PelriNo.Sys;
using SYSAVEL.ERP.Sys.Plugin.Base;
using DevExpress.ExpressApp.Editors;
using System.ComponentModel;
using DevExpress.ExpressApp.ConditionalAppearance;

namespace PelriNo.Accounting.Controllers
{
    public class DocumentUserInfoListViewController : ObjectViewController<ListView, DocumentInfo>
    {
        AppearanceController appearanceController = null;
        bool isEnabled = false;
        public DocumentUserInfoListViewController()
        {
            
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The flag is true when the AccessRight module is off. It is also true when that
            // module is on and the HasAuditTrailFeatureAccess option converts to true. Example:
            // module on with the option false gives false, and module off gives true whatever the
            // option holds.
            isEnabled = ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue3.AccessRight, ModuleType.AllVersion) && Convert.ToBoolean(GlobalData.Instance.SystemOptions["HasAuditTrailFeatureAccess"])) || !SysaVelModuleHelper.IsModuleEnabled(ModuleValue3.AccessRight, ModuleType.AllVersion));

            // XafTypesInfo.Instance is process-wide, so this attribute change reaches every place
            // that reads these members, not only this view.
            var typeInfo = DevExpress.ExpressApp.XafTypesInfo.Instance.PersistentTypes.Where(o => o.Type.Name == "DocumentInfo").FirstOrDefault();
            if (typeInfo != null)
            {
                var members = typeInfo.Members.ToList();
                foreach (var member in members)
                {
                    if (member.Name == "LastModifiedDate" || member.Name == "LastModifiedUser")
                    {
                        // The attribute is matched by type name. If one exists, it is removed
                        // before the new one is added, so only the attribute with the current flag
                        // is left.
                        var attribute = member.Attributes.Where(a => a.GetType().Name == "BrowsableAttribute").FirstOrDefault();
                        if (attribute == null) member.AddAttribute(new BrowsableAttribute(isEnabled));
                        else
                        {
                            var info = member as DevExpress.ExpressApp.DC.BaseInfo;
                            info.RemoveAttribute(attribute);
                            member.AddAttribute(new BrowsableAttribute(isEnabled));
                        }
                    }
                }
            }
            appearanceController = Frame.GetController<AppearanceController>();
            if (appearanceController != null)
            {
                appearanceController.CustomApplyAppearance += appearanceController_CustomApplyAppearance;
            }

            var listView = Frame.View as ListView;
            var editor = listView.Editor as DevExpress.ExpressApp.Editors.ColumnsListEditor;
            if (editor != null)
            {
                // An index of -1 hides the column. Otherwise the two columns are placed third and
                // fourth.
                editor.Model.Columns["LastModifiedDate"].Index = (isEnabled ? 2 : -1);
                editor.Model.Columns["LastModifiedUser"].Index = (isEnabled ? 3 : -1);
            }
        }

        protected override void OnDeactivated()
        {
            if (appearanceController != null)
            {
                appearanceController.CustomApplyAppearance -= appearanceController_CustomApplyAppearance;
            }
            base.OnDeactivated();
        }

        void appearanceController_CustomApplyAppearance(object sender, ApplyAppearanceEventArgs e)
        {
            if (View != null)
            {
                // Only the two audit columns are affected. ShowEmptySpace keeps their space but
                // hides what is in them.
                var column = e.Item as DevExpress.ExpressApp.Editors.ColumnWrapper;
                if (column != null && (column.Id == "LastModifiedUser" || column.Id == "LastModifiedDate"))
                    e.AppearanceObject.Visibility = (isEnabled ? ViewItemVisibility.Show : ViewItemVisibility.ShowEmptySpace);
            }
        }
    }
}
