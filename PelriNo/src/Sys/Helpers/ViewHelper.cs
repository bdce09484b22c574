using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using PelriNo.Helpers;

namespace PelriNo.Sys.Helpers
{
    /// <summary>
    /// Opens views and forms of the running application (GlobalData.Application) from code that
    /// has no frame of its own.
    /// </summary>
    public static class ViewHelper
    {
        /// <summary>
        /// Shows the object in a detail view that takes over the object space.
        /// </summary>
        public static void ShowDetailView(IObjectSpace objectSpace, object obj)
        {
            XafApplication application = GlobalData.Application;
            DetailView view = application.CreateDetailView(objectSpace, obj, true);
            application.ShowViewStrategy.ShowView(new ShowViewParameters(view), new ShowViewSource(null, null));
        }

        /// <summary>
        /// Shows the first object of type T that meets the criteria; nothing when there is none.
        /// </summary>
        public static void ShowDetailView<T>(CriteriaOperator criteria)
        {
            IObjectSpace objectSpace = GlobalData.Application.CreateObjectSpace();
            T obj = objectSpace.FindObject<T>(criteria);
            if (obj != null)
                ShowDetailView(objectSpace, obj);
            else
                objectSpace.Dispose();
        }

        /// <summary>
        /// Shows the document with this key, whatever its type; nothing when there is none.
        /// </summary>
        public static void ShowDocumentByKey(Guid key)
        {
            Type type = DocumentHelper.GetDocumentTypeByKey(key);
            if (type == null) return;
            IObjectSpace objectSpace = GlobalData.Application.CreateObjectSpace(type);
            object document = objectSpace.GetObjectByKey(type, key);
            if (document != null)
                ShowDetailView(objectSpace, document);
            else
                objectSpace.Dispose();
        }

        /// <summary>
        /// Shows the document with this key, or else with this document code; nothing when there
        /// is none.
        /// </summary>
        public static void ShowDocumentByKeyOrCode(string keyOrCode)
        {
            if (ObjectKeyHelper.ConvertToKey(keyOrCode) is Guid key)
            {
                ShowDocumentByKey(key);
                return;
            }
            Type type = DocumentHelper.GetDocumentTypeByKey(keyOrCode);
            if (type == null) return;
            IObjectSpace objectSpace = GlobalData.Application.CreateObjectSpace(type);
            object document = objectSpace.FindObject(type, new BinaryOperator("DocCode", keyOrCode));
            if (document != null)
                ShowDetailView(objectSpace, document);
            else
                objectSpace.Dispose();
        }

        public static void ShowListView<T>()
        {
            XafApplication application = GlobalData.Application;
            IObjectSpace objectSpace = application.CreateObjectSpace();
            ListView view = application.CreateListView(objectSpace, typeof(T), true);
            application.ShowViewStrategy.ShowView(new ShowViewParameters(view), new ShowViewSource(null, null));
        }

        /// <summary>
        /// Opens the view a navigation shortcut names, as the navigation does.
        /// </summary>
        public static void ProcessShortcut(string viewId, string objectKey)
        {
            XafApplication application = GlobalData.Application;
            View view = application.ProcessShortcut(new ViewShortcut(viewId, objectKey));
            application.ShowViewStrategy.ShowView(new ShowViewParameters(view), new ShowViewSource(null, null));
        }

        public static void ShowForm<TForm>(System.Windows.Forms.IWin32Window owner) where TForm : System.Windows.Forms.Form, new()
        {
            TForm form = new TForm();
            (form as SYSAVEL.ERP.Win.Forms.IApplicationForm)?.Setup(GlobalData.Application);
            form.Show(owner);
        }
    }
}
