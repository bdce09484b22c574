/*
 * Reads the AllowGlobalCompanyProfileHeader system setting once per activation of a Project detail
 * view. It uses that value to set how the layout item named HideLayout appears. The setting is
 * read through a short-lived session that is disconnected at once. The appearance controller's
 * CustomApplyAppearance event then overrides the item's visibility each time appearance is
 * applied.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo;
using PelriNo.BO.Maint;

namespace PelriNo.Maintenance.Controllers
{
    public class HideProjectCompanyProfileViewController:ViewController<DetailView>
    {
        bool shouldAllow;

        private AppearanceController controller = null;  
        public HideProjectCompanyProfileViewController():base()
        {
            TargetObjectType = typeof(BO.Others.Project);
            TargetViewType = ViewType.DetailView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            using (Session objSession = new Session())
            {
                shouldAllow = BO.Maint.SystemData.GetSystemData<bool>(objSession, "AllowGlobalCompanyProfileHeader", false);
                objSession.Disconnect();
            }
            // This is null when the frame has no AppearanceController; then no override is
            // attached, and deactivation skips removal too.
            controller = Frame.GetController<AppearanceController>();
            if (controller != null)
            {
                controller.CustomApplyAppearance += ViewController_CustomApplyAppearance;
            }
        }

        private void Controller_Disposed(object sender, EventArgs e)
        {

        }

        private void ViewController_CustomApplyAppearance(object sender, ApplyAppearanceEventArgs e)
        {
            // A true setting replaces HideLayout with empty space, while false forces it visible.
            // Items with other names keep whatever appearance their rules gave them.
            if (shouldAllow)
            {
                if (e.ItemName == "HideLayout")
                {
                    e.AppearanceObject.Visibility = ViewItemVisibility.ShowEmptySpace;
                }
            }
            else
            {
                if (e.ItemName == "HideLayout")
                {
                    e.AppearanceObject.Visibility = ViewItemVisibility.Show;
                }
            }


        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            if (controller != null)
            {
                controller.CustomApplyAppearance -= ViewController_CustomApplyAppearance;
            }
        }

    }
}
