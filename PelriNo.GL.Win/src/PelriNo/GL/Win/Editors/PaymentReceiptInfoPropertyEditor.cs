/*
 * Binds a string property to a PaymentReceiptInfoEdit on forms and to a plain 250-character text
 * edit in grids. Setup must run before CreateControlCore, because the object space and application
 * it stores are handed to the new control.
 */
using System;
using DevExpress.XtraEditors.Repository;
using DevExpress.ExpressApp.Win.Editors;
using PelriNo.GL.Win.Controls;
using DevExpress.XtraEditors;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;

namespace PelriNo.GL.Win.Editors
{
    [PropertyEditor(typeof(String), "PaymentReceiptInfoPropertyEditor", false)]
    public class PaymentReceiptInfoPropertyEditor : StringPropertyEditor, IComplexViewItem
    {
        private IObjectSpace objectSpace;
        private XafApplication application;

        public PaymentReceiptInfoPropertyEditor(Type objectType, IModelMemberViewItem model)
            : base(objectType, model)
        {
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            RepositoryItemStringEdit edit = new RepositoryItemStringEdit();
            edit.MaxLength = 250;
            return edit;
        }

        protected override object CreateControlCore()
        {
            var edit = new PaymentReceiptInfoEdit(objectSpace, application);
            // The bound object goes to the control only when it is an XPO simple object whose
            // class has this editor's member. Otherwise the control's CurrentObject stays null.
            if (CurrentObject is IXPSimpleObject)
            {
                IXPSimpleObject currentObject = CurrentObject as IXPSimpleObject;
                XPMemberInfo mi = currentObject.ClassInfo.FindMember(MemberInfo.Name);
                if (mi != null)
                {
                    edit.CurrentObject = currentObject;
                }
            }
            // The current property value seeds the editor's text.
            edit.EditValue = PropertyValue;
            return edit;
        }

        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            this.application = application;
            this.objectSpace = objectSpace;
        }
    }
}
