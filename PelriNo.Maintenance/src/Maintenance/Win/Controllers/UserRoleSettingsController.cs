/*
 * Adds a Tools action to the SysaVelUserRole_ListView view that opens the UserRoleSettings list in
 * its own object space. On each activation the action is shown or hidden according to whether the
 * UserManagement module is enabled, tracked under the UserRoleSetting key of its Active list.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.UserSetting;
using PelriNo.Sys;
using DevExpress.Persistent.BaseImpl;
using SYSAVEL.ERP.Sys.Plugin.Base;

namespace PelriNo.Maintenance.Win.Controllers
{
    public class UserRoleSettingsController : ViewController
    {
        private SimpleAction _ActionUserRoleSetting;

        #region Constructor and Initialization
        public UserRoleSettingsController()
        {
            TargetViewId = "SysaVelUserRole_ListView";

            _ActionUserRoleSetting = new SimpleAction(this, "User Role Setting", PredefinedCategory.Tools);
            _ActionUserRoleSetting.ImageName = "BO_Role";
            _ActionUserRoleSetting.Caption = "User Role Default Settings";
            _ActionUserRoleSetting.Execute += new SimpleActionExecuteEventHandler(_ActionUserRoleSetting_Execute);
        }

        private void _ActionUserRoleSetting_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // A new object space keeps edits in the opened list separate from the current view's
            // object space.
            IObjectSpace os = Application.CreateObjectSpace();

            string listViewId = Application.FindListViewId(typeof(UserRoleSettings));
            CollectionSourceBase cs = Application.CreateCollectionSource(os, typeof(UserRoleSettings), listViewId);
            // The list view is created as a root view over that object space and assigned to
            // ShowViewParameters, and the framework displays it once the action completes.
            e.ShowViewParameters.CreatedView = Application.CreateListView(listViewId, cs, true);

        }

        protected override void OnActivated()
        {
            UpdateActionState();
            base.OnActivated();
        }

        private void UpdateActionState()
        {

            bool IsModuleEnabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.UserManagement, ModuleType.ModuleValue2);
            ActionUserRoleSetting.Active.SetItemValue("UserRoleSetting", IsModuleEnabled);
        }

        #endregion

        #region InterfaceImplementation
        public SimpleAction ActionUserRoleSetting
        {
            get { return _ActionUserRoleSetting; }
        }
        #endregion
    }
}
