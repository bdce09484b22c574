/*
 * Tracks edits to system option properties and writes them to the audit trail as changes to the
 * matching SystemData rows. On activation, the root detail view's BaseSystemOptions object is
 * filled from all SystemData records. Each property change is kept in a list that holds the first
 * old value and the latest new value. After a commit, entries whose values differ are matched to
 * SystemData by property name and saved as custom audit data. A reload swaps in a new options
 * object and refills it while change tracking is paused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo.Metadata;
using DevExpress.Persistent.AuditTrail;
using PelriNo.BO.Maint;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Xpo.Metadata.Helpers;

namespace PelriNo.Maintenance.Controllers
{
    public class SystemOptionsViewController : ObjectViewController<DetailView, BaseSystemOptions>
    {
        /// <summary>
        /// Holds one entry per object and property. Later edits overwrite NewValue but keep the
        /// OldValue from the first edit.
        /// </summary>
        readonly List<SystemOptionValue> _systemOptionChanges = new List<SystemOptionValue>();
     
        public SystemOptionsViewController()
        {
            // Only the top-level view is handled, so an embedded options view does not attach a
            // second set of handlers.
            TargetViewNesting = Nesting.Root;
        }

        protected override void OnDeactivated()
        {
            ObjectSpace.Reloaded -= ObjectSpace_Reloaded;
            ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
            base.OnDeactivated();
        }
        protected override void OnActivated()
        {
            LoadData(ObjectSpace);
            ObjectSpace.Reloaded += ObjectSpace_Reloaded;
            ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
            ObjectSpace.Committed += ObjectSpace_Committed;
            base.OnActivated();
        }
        private void ObjectSpace_Committed(object sender, EventArgs e)
        {
            var session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)ObjectSpace).Session;
            // Example: a flag edited from false to true and back to false has OldValue false and
            // NewValue false, so it is filtered out and gets no audit row.
            var changes = _systemOptionChanges.Where(c => !Equals(c.OldValue, c.NewValue)).ToArray();
            if (changes.Length == 0)
                return;
            try
            {
                foreach (var change in changes)
                {
                    // The option's property name is used as the SystemDataCode; options without a
                    // matching row are skipped.
                    var sd = session.FindObject<SystemData>(new DevExpress.Data.Filtering.BinaryOperator("SystemDataCode", change.MemberInfo.Name));
                    if (sd != null)
                    {
                        AuditTrailService.Instance.AddCustomAuditData(session, new AuditDataItem(sd, change.MemberInfo, change.OldValue, change.NewValue, AuditOperationType.ObjectChanged));
                    }
                }
                AuditTrailService.Instance.SaveAuditData(session);
                // The list is cleared only after SaveAuditData returns; if saving throws, the
                // entries remain and are included again on the next commit.
                _systemOptionChanges.Clear();
            }
            finally
            {
                // EndSessionAudit runs even when adding or saving the audit data throws.
                AuditTrailService.Instance.EndSessionAudit(session);
            }
        }
        private void ObjectSpace_Reloaded(object sender, EventArgs e)
        {
            IObjectSpace os = (IObjectSpace)sender;
            // A new options object replaces the reloaded one, and LoadData then fills it from
            // SystemData.
            View.CurrentObject = os.CreateObject(View.ObjectTypeInfo.Type);
            // Tracking is detached during loading so the values written by LoadData are not
            // recorded as user edits; the finally block reattaches it even if loading throws.
            os.ObjectChanged -= ObjectSpace_ObjectChanged;
            try
            {
                LoadData(os);
            }
            finally
            {
                os.ObjectChanged += ObjectSpace_ObjectChanged;
            }
        }

        private void LoadData(IObjectSpace objectSpace)
        {
            BaseSystemOptions systemOptions = (BaseSystemOptions)View.CurrentObject;
            SystemData[] systemData = objectSpace.GetObjects<SystemData>().ToArray();
            systemOptions.LoadData(systemData);
        }
        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            // Changes to null are not recorded, so clearing a value leaves no entry.
            if (e.Object is BaseSystemOptions && e.NewValue != null)
            {
                SystemOptionValue change = _systemOptionChanges.SingleOrDefault(c => c.Object == e.Object && c.MemberInfo.Name == e.PropertyName);
                if (change == null)
                {
                    XPMemberInfo persistentProperty = ((BaseSystemOptions)e.Object).ClassInfo.GetMember(e.PropertyName);
                    change = new SystemOptionValue() { Object = (BaseSystemOptions)e.Object, MemberInfo = persistentProperty, OldValue = e.OldValue };
                    _systemOptionChanges.Add(change);
                }
                change.NewValue = e.NewValue;
                if (e.PropertyName == "UseMPERS" || e.PropertyName == "ActivateAdditionalThemes")
                {
                    // The message stays for 3000 milliseconds at the bottom of the window.
                    Application.ShowViewStrategy.ShowMessage("Please logout and login again to let the option take effect.", InformationType.Info, 3000, InformationPosition.Bottom);
                }
                else if (e.PropertyName == "EnableTwoWayAuthentication" && (bool)e.NewValue)
                {
                    Application.ShowViewStrategy.ShowMessage("2-Way Authentication is ENABLED.\r\n\r\nPlease make sure to define email address for ALL users.", InformationType.Info, 3000, InformationPosition.Bottom);
                }
            }
        }

        private class SystemOptionValue
        {
            public object Object { get; set; }
            public XPMemberInfo MemberInfo { get; set; }
            public object OldValue { get; set; }
            public object NewValue { get; set; }
        }
    }
}
