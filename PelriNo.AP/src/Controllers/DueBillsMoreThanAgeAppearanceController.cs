/*
 * Lets the AgeMoreThanValue editor of a due-bills filter be edited only while its AgeMoreThan flag
 * is checked. The editor is locked when controls are created, and each change to AgeMoreThan
 * either lifts or restores that lock.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using SYSAVEL.ERP.Reports.Creditors.Filters;

namespace PelriNo.AP.Controllers
{
    public class DueBillsMoreThanAgeAppearanceController : ObjectViewController<DetailView, DueBillsFilter>
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            // Makes ObjectChanged fire as the user changes the checkbox, so the lock reacts at
            // once.
            View.RaiseObjectChangedOnControlValueChanged = true;
            ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
        }

        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            if (e.PropertyName == "AgeMoreThan")
            {
                var AgeMoreThan = View.FindItem("AgeMoreThan") as PropertyEditor;
                if (AgeMoreThan == null) return;
                var AgeMoreThanValue = View.FindItem("AgeMoreThanValue") as PropertyEditor;
                if (AgeMoreThanValue == null) return;
                if (AgeMoreThan != null && AgeMoreThanValue != null)
                {
                    // Removing the AllowEdit key lifts only this controller's lock; other keys in
                    // the list can still keep the editor read-only. ControlValue must be a
                    // non-null bool here.
                    if ((bool)AgeMoreThan.ControlValue) AgeMoreThanValue.AllowEdit.RemoveItem("AllowEdit");
                    else AgeMoreThanValue.AllowEdit.SetItemValue("AllowEdit", false);
                }
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
        }

        protected override void OnViewControlsCreated()
        {
            var AgeMoreThanValue = View.FindItem("AgeMoreThanValue") as PropertyEditor;
            // Locked whatever the flag's stored value; only a later change to AgeMoreThan unlocks
            // it.
            AgeMoreThanValue.AllowEdit.SetItemValue("AllowEdit", false);
            base.OnViewControlsCreated();
        }
    }
}
