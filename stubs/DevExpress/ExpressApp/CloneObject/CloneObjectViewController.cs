// Stand-in for the vendor's application framework (DevExpress.ExpressApp.CloneObject): the Clone
// action, copying the current object (with its aggregated collections) into a new object of the chosen type.
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;

namespace DevExpress.ExpressApp.CloneObject
{
    public class CustomCloneObjectEventArgs : HandledEventArgs
    {
        readonly XafApplication application;

        public CustomCloneObjectEventArgs(XafApplication application, object sourceObject, Type targetType)
        {
            this.application = application; SourceObject = sourceObject; TargetType = targetType;
        }
        public object SourceObject { get; }
        public Type TargetType { get; }
        public IObjectSpace TargetObjectSpace { get; set; }
        public object ClonedObject { get; set; }
        public IObjectSpace CreateDefaultTargetObjectSpace() => application.CreateObjectSpace();
    }

    public class CloneObjectViewController : ViewController<ObjectView>
    {
        public CloneObjectViewController()
        {
            CloneObjectAction = new SingleChoiceAction(this, "CloneObject", "RecordEdit") { Caption = "Clone", SelectionDependencyType = SelectionDependencyType.RequireSingleObject };
            CloneObjectAction.Execute += (s, e) => Clone(e);
        }

        public SingleChoiceAction CloneObjectAction { get; }

        public event EventHandler<CustomCloneObjectEventArgs> CustomCloneObject;

        protected override void OnActivated()
        {
            base.OnActivated();
            CloneObjectAction.Items.Clear();
            // Offers only the view's own type, with no check that the class may be cloned, unlike
            // XAF, which lists the types the application model marks as cloneable.
            CloneObjectAction.Items.Add(new ChoiceActionItem(View.ObjectTypeInfo.Name, View.ObjectTypeInfo.Type));
        }

        protected virtual void Clone(SingleChoiceActionExecuteEventArgs e)
        {
            object source = e.CurrentObject;
            if (source == null) return;
            Type targetType = e.SelectedChoiceActionItem?.Data as Type ?? source.GetType();
            var args = new CustomCloneObjectEventArgs(Application, source, targetType);
            CustomCloneObject?.Invoke(this, args);
            IObjectSpace objectSpace = args.TargetObjectSpace ?? Application.CreateObjectSpace();
            object clone = args.ClonedObject ?? new Cloner().CloneTo(objectSpace.GetObject(source), targetType);
            if (clone != null) e.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, clone, true);
        }
    }
}
