// TEMPORARY: belongs to h-core (003 PelriNo.Report.Editors; 005 uses it too)
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;

namespace PelriNo.Report.Editors
{
    /// <summary>
    /// The editor of an inquiry's result: Frame holds the list of result rows once one is shown.
    /// </summary>
    public class InquiryResultPropertyEditor : PropertyEditor
    {
        public InquiryResultPropertyEditor(Type objectType, IModelMemberViewItem model)
            : base(objectType, model)
        {
        }

        public Frame Frame { get; protected set; }
    }
}
