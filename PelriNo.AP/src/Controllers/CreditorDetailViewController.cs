/*
 * Adjusts the visibility of the PostingAccountGroup item in Creditors views through the appearance
 * controller. It subscribes to CustomApplyAppearance only when the view's object type is exactly
 * Creditors, and unsubscribes on deactivation through the stored controller reference.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.Sys;
using SYSAVEL.ERP.Sys.Plugin.Base;
using System;
using System.ComponentModel;

namespace PelriNo.AP.Controllers {

    public class CreditorDetailViewController : ViewController {
        /// <summary>
        /// Kept so OnDeactivated detaches the handler from the same AppearanceController it was
        /// attached to; stays null when no subscription was made.
        /// </summary>
        AppearanceController controller = null;
        private IContainer components;

        public CreditorDetailViewController() {
            TargetObjectType = typeof(Creditors);
        }

        protected override void OnActivated() {
            base.OnActivated();
            // Exact type match: views of types derived from Creditors are skipped even though
            // TargetObjectType lets the controller activate for them.
            if (View.ObjectTypeInfo != null && TargetObjectType == View.ObjectTypeInfo.Type) {
                controller = Frame.GetController<AppearanceController>();
                if (controller != null) {
                    controller.CustomApplyAppearance += ViewController_CustomApplyAppearance;
                }
            }
        }

        private void ViewController_CustomApplyAppearance(object sender, ApplyAppearanceEventArgs e) {
            if (e.ItemName == nameof(Creditors.PostingAccountGroup)) {
                // When the license manager reports the GL module as not enabled, the item is
                // forced visible, overriding the state the appearance rules set.
                if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue.GL, ModuleType.LicenseManager)) {
                    e.AppearanceObject.Visibility = ViewItemVisibility.Show;
                } else if (e.AppearanceObject.Visibility == ViewItemVisibility.ShowEmptySpace) {
                    e.AppearanceObject.Visibility = ViewItemVisibility.ShowEmptySpace;
                }
            }
        }

        protected override void OnDeactivated() {
            base.OnDeactivated();
            if (controller != null) {
                controller.CustomApplyAppearance -= ViewController_CustomApplyAppearance;
            }

        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }
    }
}
