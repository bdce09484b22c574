/*
 * A string property editor, selected by the alias "GLAccountCodePropertyEditor", that applies an
 * edit mask taken from the system setting "AccountCodeFormat". If the setting is absent, it uses
 * "AAA-AAAA". Setup must run before the repository item is configured, and the object space must
 * be an XPObjectSpace.
 */
using System;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.GL;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Xpo;
using DevExpress.XtraEditors.Repository;

namespace PelriNo.GL.Win.Editors
{
    [PropertyEditor(typeof(String), "GLAccountCodePropertyEditor", false)]
    public class GLAccountCodePropertyEditor : StringPropertyEditor, IComplexViewItem
    {
        #region Members
        XafApplication application;
        IObjectSpace objectSpace;
        #endregion Members

        #region Constructors
        public GLAccountCodePropertyEditor(Type objectType, IModelMemberViewItem model)
            : base(objectType, model)
        {
        }
        #endregion Constructors

        #region Public setup object
        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            this.objectSpace = objectSpace;
            this.application = application;
        }
        #endregion Public setup object

        protected override void SetupRepositoryItem(RepositoryItem item)
        {
            base.SetupRepositoryItem(item);
            RepositoryItemTextEdit editItem = (RepositoryItemTextEdit) item;
            // The direct cast throws if Setup has not run or if the object space is not an
            // XPObjectSpace.
            Session session = ((XPObjectSpace)objectSpace).Session;
            // The format is read each time a repository item is set up, so a changed setting
            // applies to editors created afterwards.
            string GLFormat = SystemData.GetSystemData<String>(session,"AccountCodeFormat","AAA-AAAA");
            editItem.Mask.EditMask = GLFormat;
        }
    }
}
