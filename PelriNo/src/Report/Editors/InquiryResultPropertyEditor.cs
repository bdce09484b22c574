using System;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;

namespace PelriNo.Report.Editors
{
    /// <summary>
    /// Shows an inquiry filter's result rows (its InquiryResult member) in a nested list view.
    /// </summary>
    public class InquiryResultPropertyEditor : ListPropertyEditor
    {
        public InquiryResultPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
    }
}
