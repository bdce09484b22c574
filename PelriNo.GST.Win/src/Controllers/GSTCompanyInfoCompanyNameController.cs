/*
 * Attaches to detail views of GSTDbItem and, once the view's controls exist, subscribes to value
 * changes of the view's ConnectionString property editor.
 */
using DevExpress.ExpressApp;
using PelriNo.BO.GST;
using System;

namespace PelriNo.GST.Win.Controllers {
    public class GSTCompanyInfoCompanyNameController : ViewController<DetailView> {
        public GSTCompanyInfoCompanyNameController() {
            this.TargetObjectType = typeof(GSTDbItem);
        }
        protected override void OnViewControlsCreated() {
            base.OnViewControlsCreated();
            // Editors have controls only from OnViewControlsCreated on, so the editor is looked up
            // here; the view must contain a ConnectionString property editor, because its result
            // is used without a null check.
            var connStrEditor = View.FindItem(nameof(GSTDbItem.ConnectionString)) as DevExpress.ExpressApp.Editors.PropertyEditor;
            connStrEditor.ControlValueChanged += connStrEditor_ControlValueChanged;
        }

        private void connStrEditor_ControlValueChanged(Object sender, EventArgs e) {
            var connStrEditor = View.FindItem(nameof(GSTDbItem.ConnectionString)) as DevExpress.ExpressApp.Editors.PropertyEditor;
        }
    }
}
