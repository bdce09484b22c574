/*
 * Restricts the Creditors list to the current user's purchaser when that user's default-value
 * setting asks for it. OnActivated loads the setting through UserDefaultValueHelper for the
 * current security user. If a non-blank purchaser name is present and FilterByPurchaser is on, it
 * places a keyed "Supplier" criterion on the list's collection source. Otherwise the list criteria
 * are left as they were.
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
using ListView = DevExpress.ExpressApp.ListView;
using PelriNo.Base;
using DevExpress.ExpressApp.Security;
using PelriNo.Helper;
using PelriNo.Common;

namespace PelriNo.AP.Controllers
{
    public class APUserSettingsListViewController : ViewController<ListView>
    {
        private IContainer components = null;
        public APUserSettingsListViewController()
		{
			// Using TargetViewId limits activation to the view whose id is exactly
			// Creditors_ListView, no matter what its object type is.
			TargetViewId = "Creditors_ListView";
		}

        protected override void OnActivated()
        {
            //adjust the criteria of the creditor list data source

            if (View != null)
            {
                //get user setting
                var setting = UserDefaultValueHelper.GetUserDefaultValueSetting(ObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);

                // A missing setting, a missing purchaser or a blank purchaser name all end the
                // method here, so no criterion is added.
                if (setting == null || setting.Purchaser == null || string.IsNullOrWhiteSpace(setting.Purchaser.Name))
                {
                    return;
                }

                if (setting != null)
                {
                    // When FilterByPurchaser is false, no "Supplier" entry is written, and the
                    // list is governed only by whatever other criteria it has.
                    if (setting.FilterByPurchaser)
                    {//Create Criteria
                        // Writing to the "Supplier" key replaces any earlier entry under that key
                        // instead of adding a second one. The purchaser name is passed as a
                        // parameter to the ? placeholder, so it is not spliced into the criteria
                        // text.
                        View.CollectionSource.Criteria["Supplier"]
                            = CriteriaOperator.Parse("Purchaser.Name == ?", setting.Purchaser.Name);
                    }
                }
            }
                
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
        /// <summary>
        /// The container is disposed only when disposing is true and the field has been assigned.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
