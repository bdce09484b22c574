// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Actions): the kinds of
// action (simple, single choice, popup window, parametrized) and their execute arguments.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;

namespace DevExpress.ExpressApp.Actions
{
    public delegate void SimpleActionExecuteEventHandler(object sender, SimpleActionExecuteEventArgs e);
    public delegate void SingleChoiceActionExecuteEventHandler(object sender, SingleChoiceActionExecuteEventArgs e);
    public delegate void PopupWindowShowActionExecuteEventHandler(object sender, PopupWindowShowActionExecuteEventArgs e);
    public delegate void CustomizePopupWindowParamsEventHandler(object sender, CustomizePopupWindowParamsEventArgs e);
    public delegate void ParametrizedActionExecuteEventHandler(object sender, ParametrizedActionExecuteEventArgs e);

    public class SimpleActionExecuteEventArgs : ActionBaseEventArgs
    {
        public SimpleActionExecuteEventArgs(ActionBase action) : base(action) { }
    }

    public class SimpleAction : ActionBase
    {
        public SimpleAction() : base(null, null, null) { }
        public SimpleAction(Controller owner, string id, object category) : base(owner, id, category) { }

        public event SimpleActionExecuteEventHandler Execute;

        /// <summary>Raises Execute with the selected objects when the action is active and enabled.</summary>
        public bool DoExecute() => ExecuteCore(a => Execute?.Invoke(this, (SimpleActionExecuteEventArgs)a), new SimpleActionExecuteEventArgs(this));
    }

    public enum SingleChoiceActionItemType { ItemIsMode, ItemIsOperation }

    public class ChoiceActionItem
    {
        public ChoiceActionItem() { }
        public ChoiceActionItem(string caption, object data) { Id = caption; Caption = caption; Data = data; }

        public string Id { get; set; }
        public string Caption { get; set; }
        public object Data { get; set; }
        public string ImageName { get; set; }
        public string ToolTip { get; set; }
        public BoolList Active { get; } = new BoolList();
        public BoolList Enabled { get; } = new BoolList();
        public ChoiceActionItemCollection Items { get; } = new ChoiceActionItemCollection();
        public override string ToString() => Caption;
    }

    /// <summary>
    /// A plain list in this stub, so adding or removing items raises no change notification, unlike
    /// XAF, where a change to a choice action's items is reported to the action.
    /// </summary>
    public class ChoiceActionItemCollection : List<ChoiceActionItem>
    {
    }

    public abstract class ChoiceActionBase : ActionBase
    {
        protected ChoiceActionBase(Controller owner, string id, object category) : base(owner, id, category) { }

        public ChoiceActionItemCollection Items { get; } = new ChoiceActionItemCollection();
    }

    public class SingleChoiceActionExecuteEventArgs : ActionBaseEventArgs
    {
        public SingleChoiceActionExecuteEventArgs(ActionBase action, ChoiceActionItem selectedItem) : base(action) { SelectedChoiceActionItem = selectedItem; }
        public ChoiceActionItem SelectedChoiceActionItem { get; }
    }

    public class SingleChoiceAction : ChoiceActionBase
    {
        ChoiceActionItem selectedItem;

        public SingleChoiceAction(Controller owner, string id, object category) : base(owner, id, category) { }

        public SingleChoiceActionItemType ItemType { get; set; }
        public bool ShowItemsOnClick { get; set; }

        public ChoiceActionItem SelectedItem
        {
            get => selectedItem;
            set => selectedItem = value;
        }

        public int SelectedIndex
        {
            get => selectedItem == null ? -1 : Items.IndexOf(selectedItem);
            set => SelectedItem = value >= 0 && value < Items.Count ? Items[value] : null;
        }

        public event SingleChoiceActionExecuteEventHandler Execute;

        /// <summary>Chooses an item and raises Execute with it.</summary>
        public bool DoExecute(ChoiceActionItem item)
        {
            if (ItemType == SingleChoiceActionItemType.ItemIsMode) SelectedItem = item;
            return ExecuteCore(a => Execute?.Invoke(this, (SingleChoiceActionExecuteEventArgs)a), new SingleChoiceActionExecuteEventArgs(this, item));
        }
    }

    public class ParametrizedActionExecuteEventArgs : ActionBaseEventArgs
    {
        public ParametrizedActionExecuteEventArgs(ActionBase action, object value) : base(action) { ParameterCurrentValue = value; }
        public object ParameterCurrentValue { get; }
    }

    public class ParametrizedAction : ActionBase
    {
        public ParametrizedAction(Controller owner, string id, object category, Type valueType) : base(owner, id, category) { ValueType = valueType; }

        public Type ValueType { get; set; }
        public object Value { get; set; }

        public event ParametrizedActionExecuteEventHandler Execute;

        public bool DoExecute(object value)
        {
            Value = value;
            return ExecuteCore(a => Execute?.Invoke(this, (ParametrizedActionExecuteEventArgs)a), new ParametrizedActionExecuteEventArgs(this, value));
        }
    }

    public class CustomizePopupWindowParamsEventArgs : EventArgs
    {
        public CustomizePopupWindowParamsEventArgs(XafApplication application, DialogController dialogController)
        {
            Application = application;
            DialogController = dialogController;
        }
        public XafApplication Application { get; }
        public View View { get; set; }
        public DialogController DialogController { get; set; }
        public TemplateContext Context { get; set; } = TemplateContext.PopupWindow;
    }

    public class PopupWindowShowActionExecuteEventArgs : SimpleActionExecuteEventArgs
    {
        public PopupWindowShowActionExecuteEventArgs(ActionBase action, Window popupWindow) : base(action) { PopupWindow = popupWindow; }
        public Window PopupWindow { get; }
        public View PopupWindowView => PopupWindow?.View;
        public object PopupWindowViewCurrentObject => PopupWindowView?.CurrentObject;
        public System.Collections.IList PopupWindowViewSelectedObjects => PopupWindowView?.SelectedObjects;
    }

    /// <summary>Shows a view in a modal window with OK and Cancel: OK raises Execute, Cancel raises Cancel.</summary>
    public class PopupWindowShowAction : ActionBase
    {
        public PopupWindowShowAction(Controller owner, string id, object category) : base(owner, id, category) { }

        public event CustomizePopupWindowParamsEventHandler CustomizePopupWindowParams;
        public event PopupWindowShowActionExecuteEventHandler Execute;
        public event EventHandler Cancel;

        /// <summary>The popup window shown last, until it is closed.</summary>
        public Window PopupWindow { get; private set; }

        public bool DoExecute()
        {
            UpdateState();
            if (!Active || !Enabled) return false;
            XafApplication application = Application;
            var dialog = new DialogController { SaveOnAccept = false };
            var args = new CustomizePopupWindowParamsEventArgs(application, dialog);
            CustomizePopupWindowParams?.Invoke(this, args);
            if (args.View == null) return false;
            dialog = args.DialogController ?? dialog;
            dialog.Accepted += () =>
            {
                var executeArgs = new PopupWindowShowActionExecuteEventArgs(this, dialog.Window);
                Execute?.Invoke(this, executeArgs);
                application.ShowViewStrategy.ShowView(executeArgs.ShowViewParameters, new ShowViewSource(Controller?.Frame, this));
            };
            dialog.Cancelled += () => Cancel?.Invoke(this, EventArgs.Empty);
            var parameters = new ShowViewParameters(args.View) { TargetWindow = TargetWindow.NewModalWindow, Context = args.Context };
            parameters.Controllers.Add(dialog);
            application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(Controller?.Frame, this));
            PopupWindow = dialog.Window;
            if (PopupWindow != null) PopupWindow.Closed += (s, e) => PopupWindow = null;
            return true;
        }
    }
}
