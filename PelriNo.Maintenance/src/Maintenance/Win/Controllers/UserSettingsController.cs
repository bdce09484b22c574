/*
 * Adds a Tools action to the SysaVelUser_ListView view that opens the UserSettings list in a
 * separate object space. Each activation sets the action's Active state according to whether the
 * UserManagement module is enabled.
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
    public class UserSettingsController : ViewController
    {
        private SimpleAction _ActionUserSetting;

        #region Constructor and Initialization
        public UserSettingsController()
        {
            TargetViewId = "SysaVelUser_ListView";

            _ActionUserSetting = new SimpleAction(this, "User Setting", PredefinedCategory.Tools);
            _ActionUserSetting.ImageName = "BO_Terms";
            _ActionUserSetting.Caption = "User Default Settings";
            _ActionUserSetting.Execute += new SimpleActionExecuteEventHandler(_ActionUserSetting_Execute);
        }

        protected override void OnActivated()
        {
            UpdateActionState();
            base.OnActivated();
        }

        private void UpdateActionState()
        {

            // The check runs on every activation, so a change to the module's state takes effect
            // the next time the view is activated.
            bool IsModuleEnabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.UserManagement, ModuleType.ModuleValue2);
            ActionUserSetting.Active.SetItemValue("UserRoleSetting", IsModuleEnabled);
        }

        private void _ActionUserSetting_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // A separate object space keeps edits in the settings list apart from the user list's
            // object space.
            IObjectSpace os = Application.CreateObjectSpace();

            string listViewId = Application.FindListViewId(typeof(UserSettings));
            CollectionSourceBase cs = Application.CreateCollectionSource(os, typeof(UserSettings), listViewId);
            // The handler only sets CreatedView; the framework shows the view using the other
            // ShowViewParameters values.
            e.ShowViewParameters.CreatedView = Application.CreateListView(listViewId, cs, true);
           
        }

        #endregion

        #region InterfaceImplementation
        public SimpleAction ActionUserSetting
        {
            get { return _ActionUserSetting; }
        }
        #endregion
    }
}
