/*
 * Configures a supplier-setting object when its view opens, based on the current user's
 * default-value setting. OnActivated reads that setting through UserDefaultValueHelper for the
 * current security user. If the setting names a purchaser and has filtering turned on, it sets
 * IsUserSettingPurchaserName and copies the purchaser name into CreditorDataSourceCriteria.
 * Otherwise it clears the flag. The remaining overrides only call the base implementation or
 * dispose the component container.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using PelriNo.Interfaces;
using PelriNo.Sys.Helpers;
using System.Windows.Forms;
using PelriNo.Base;
using PelriNo.Attributes;
using DevExpress.ExpressApp.Security;
using PelriNo.Helper;
using PelriNo.Common;

namespace PelriNo.AP.Controllers
{
    public class APUserSettingByISupplierUserSettingViewController : ViewController
    {
        private IContainer components = null;
        public APUserSettingByISupplierUserSettingViewController()
		{
            // Setting TargetObjectType means XAF activates this controller only for views whose
            // object type is ISupplierUserSetting.
            TargetObjectType = typeof(ISupplierUserSetting);
		}
        protected override void OnActivated()
        {
            // The as cast gives null when there is no current object or it does not implement
            // ISupplierUserSetting, and in that case the object is left untouched.
            var sourceItem = View.CurrentObject as ISupplierUserSetting;
            if (sourceItem != null)
            {
                //get user setting
                var setting = UserDefaultValueHelper.GetUserDefaultValueSetting(ObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);

                // The flag ends up false in three cases: there is no setting, the setting has no
                // purchaser, or the purchaser name is null or whitespace.
                if (setting != null && setting.Purchaser != null && !string.IsNullOrWhiteSpace(setting.Purchaser.Name))
                {
                    if (setting.FilterByPurchaser)
                    {//enable enable valid to creditor , and assign filter string to criteria
                        sourceItem.IsUserSettingPurchaserName = true;
                        // Only the purchaser name is stored here. Any filtering it drives happens
                        // in the object's own members.
                        sourceItem.CreditorDataSourceCriteria = setting.Purchaser.Name;
                    }
                    else
                    {//Disable valid to creditor member , => can select any creditor member in combo box
                        sourceItem.IsUserSettingPurchaserName = false;
                    }
                }
                else
                {//disable valid to creditor memember
                    sourceItem.IsUserSettingPurchaserName = false;
                }
            }
            // The base activation runs only after the flags are set, so the object already carries
            // its final values by then.
            base.OnActivated();

        }
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only when disposing is true and the field has been
            // assigned.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
