// Stand-in for the vendor's conditional appearance (DevExpress.ExpressApp.ConditionalAppearance):
// the controller that evaluates the Appearance rules of the view's object type (criteria through
// the object layer's evaluator) and applies them to the view's items (enabled, visibility, and the
// format of their Windows controls) and the frame's actions.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Validation;

namespace DevExpress.ExpressApp.ConditionalAppearance
{
    /// <summary>What the fitting rules set for one item; unset members leave the item as it is.</summary>
    public class AppearanceObject
    {
        public bool? Enabled { get; set; }
        public ViewItemVisibility? Visibility { get; set; }
        public Color? FontColor { get; set; }
        public Color? BackColor { get; set; }
        public FontStyle? FontStyle { get; set; }
        public int? Priority { get; set; }
    }

    public class ApplyAppearanceEventArgs : EventArgs
    {
        public ApplyAppearanceEventArgs(AppearanceItemType itemType, string itemName, object item, AppearanceObject appearanceObject, object contextObject)
        {
            ItemType = itemType;
            ItemName = itemName;
            Item = item;
            AppearanceObject = appearanceObject;
            ContextObject = contextObject;
        }
        public AppearanceItemType ItemType { get; }
        public string ItemName { get; }
        public object Item { get; }
        public AppearanceObject AppearanceObject { get; }
        public object ContextObject { get; }
    }

    public class AppearanceController : ViewController
    {
        private const string AppearanceKey = "Appearance";
        private static readonly ConcurrentDictionary<Type, IList<(AppearanceAttribute, string[])>> rulesByType = new ConcurrentDictionary<Type, IList<(AppearanceAttribute, string[])>>();
        private readonly HashSet<object> changedItems = new HashSet<object>();
        private readonly Dictionary<Control, (Color Fore, Color Back, Font Font)> originalFormats = new Dictionary<Control, (Color, Color, Font)>();

        /// <summary>Raised for each item before its appearance is applied; handlers may change the AppearanceObject.</summary>
        public event EventHandler<ApplyAppearanceEventArgs> CustomApplyAppearance;

        protected override void OnActivated()
        {
            base.OnActivated();
            View.CurrentObjectChanged += View_Changed;
            View.SelectionChanged += View_Changed;
            if (ObjectSpace != null) ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
            Refresh();
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            Refresh();
        }

        protected override void OnDeactivated()
        {
            View.CurrentObjectChanged -= View_Changed;
            View.SelectionChanged -= View_Changed;
            if (ObjectSpace != null) ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
            base.OnDeactivated();
        }

        private void View_Changed(object sender, EventArgs e) => Refresh();
        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e) => Refresh();

        /// <summary>The Appearance rules of a type: its class rules and its members' rules (a member rule targets the member unless it names items).</summary>
        internal static IList<(AppearanceAttribute Rule, string[] Targets)> GetRules(Type type) => rulesByType.GetOrAdd(type, t =>
        {
            var rules = new List<(AppearanceAttribute, string[])>();
            foreach (AppearanceAttribute rule in t.GetCustomAttributes(typeof(AppearanceAttribute), true))
                rules.Add((rule, SplitTargets(rule.TargetItems, null)));
            // Only attributes on the class and its properties are read here; rules declared in the
            // Application Model are not, unlike XAF, where the model's appearance rules apply as
            // well.
            foreach (PropertyInfo property in t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                foreach (AppearanceAttribute rule in property.GetCustomAttributes(typeof(AppearanceAttribute), true))
                    rules.Add((rule, SplitTargets(rule.TargetItems, property.Name)));
            return rules;
        });

        private static string[] SplitTargets(string targetItems, string memberName) =>
            string.IsNullOrWhiteSpace(targetItems) ? (memberName == null ? new string[0] : new[] { memberName })
                : targetItems.Split(';', ',').Select(t => t.Trim()).Where(t => t.Length > 0).ToArray();

        private bool FitsContext(AppearanceAttribute rule)
        {
            foreach (string context in (rule.Context ?? "Any").Split(';', ',').Select(c => c.Trim()))
                if (context == "Any" || context == "DetailView" && View is DetailView || context == "ListView" && View is ListView || context == View.Id)
                    return true;
            return false;
        }

        private static bool FitsCriteria(AppearanceAttribute rule, object target)
        {
            if (string.IsNullOrWhiteSpace(rule.Criteria)) return true;
            return target != null && RuleCriteriaHelper.Fit(target, rule.Criteria);
        }

        /// <summary>The combined appearance of the fitting rules that target the item, in ascending Priority.</summary>
        private static AppearanceObject Combine(IEnumerable<AppearanceAttribute> fitting)
        {
            var appearance = new AppearanceObject();
            foreach (AppearanceAttribute rule in fitting.OrderBy(r => r.Priority))
            {
                if (rule.EnabledValue.HasValue) appearance.Enabled = rule.EnabledValue;
                if (rule.VisibilityValue.HasValue) appearance.Visibility = rule.VisibilityValue;
                if (rule.FontStyleValue.HasValue) appearance.FontStyle = rule.FontStyleValue;
                if (!string.IsNullOrEmpty(rule.FontColor)) appearance.FontColor = Color.FromName(rule.FontColor);
                if (!string.IsNullOrEmpty(rule.BackColor)) appearance.BackColor = Color.FromName(rule.BackColor);
                appearance.Priority = rule.Priority;
            }
            return appearance;
        }

        /// <summary>Evaluates the rules for the view's current object and applies them to items and actions.</summary>
        public void Refresh()
        {
            if (!(View is ObjectView objectView) || objectView.ObjectTypeInfo == null) return;
            // Criteria are checked against the current object only, and list view rules go to
            // columns through Apply, where no format is set; XAF checks each row's own object and
            // colours that row's cells, so this stub shows no row or cell formatting.
            object target = View.CurrentObject;
            var fitting = GetRules(objectView.ObjectTypeInfo.Type).Where(r => FitsContext(r.Rule) && FitsCriteria(r.Rule, target)).ToList();

            AppearanceObject For(AppearanceItemType type, string id) => Combine(fitting
                .Where(r => string.Equals(r.Rule.AppearanceItemType, type.ToString(), StringComparison.OrdinalIgnoreCase)
                    && (r.Targets.Contains("*") || r.Targets.Contains(id)))
                .Select(r => r.Rule));

            if (View is CompositeView compositeView)
                foreach (ViewItem item in compositeView.Items.ToList())
                {
                    AppearanceObject appearance = For(AppearanceItemType.ViewItem, item.Id);
                    // LayoutItem rules reach only items whose id is also a view item's id, and
                    // only their Visibility, which is merged into that view item; XAF applies them
                    // to the layout items themselves, including groups and tabs that hold no view
                    // item.
                    AppearanceObject layout = For(AppearanceItemType.LayoutItem, item.Id);
                    appearance.Visibility = layout.Visibility ?? appearance.Visibility;
                    Apply(AppearanceItemType.ViewItem, item.Id, item, appearance, target);
                }
            else if (View is ListView listView && listView.Editor is ColumnsListEditor columnsEditor)
                foreach (ColumnWrapper column in columnsEditor.Columns)
                    Apply(AppearanceItemType.ViewItem, column.Id, column, For(AppearanceItemType.ViewItem, column.Id), target);

            if (Frame != null)
                foreach (ActionBase action in Frame.Controllers.SelectMany(c => c.Actions).ToList())
                {
                    AppearanceObject appearance = For(AppearanceItemType.Action, action.Id);
                    if (appearance.Priority.HasValue || changedItems.Contains(action))
                        Apply(AppearanceItemType.Action, action.Id, action, appearance, target);
                }
        }

        private void Apply(AppearanceItemType itemType, string itemName, object item, AppearanceObject appearance, object target)
        {
            CustomApplyAppearance?.Invoke(this, new ApplyAppearanceEventArgs(itemType, itemName, item, appearance, target));
            if ((item as ViewItem)?.Control is Control control) ApplyFormat(control, appearance);
            bool changes = appearance.Enabled.HasValue || appearance.Visibility.HasValue;
            if (!changes && !changedItems.Contains(item)) return;
            // An item that a rule changed before and none changes now gets its plain state back.
            switch (item)
            {
                case ActionBase action:
                    action.Enabled.SetItemValue(AppearanceKey, appearance.Enabled ?? true);
                    action.Active.SetItemValue(AppearanceKey, (appearance.Visibility ?? ViewItemVisibility.Show) == ViewItemVisibility.Show);
                    break;
                default:
                    if (item is IAppearanceEnabled enabledItem) enabledItem.Enabled = appearance.Enabled ?? true;
                    if (item is IAppearanceVisibility visibilityItem) visibilityItem.Visibility = appearance.Visibility ?? ViewItemVisibility.Show;
                    break;
            }
            if (changes) changedItems.Add(item); else changedItems.Remove(item);
        }

        /// <summary>Shows the font color, back color and font style on the item's Windows control (its own format back when no rule sets them).</summary>
        private void ApplyFormat(Control control, AppearanceObject appearance)
        {
            bool formatted = appearance.FontColor.HasValue || appearance.BackColor.HasValue || appearance.FontStyle.HasValue;
            if (!originalFormats.TryGetValue(control, out var original))
            {
                if (!formatted) return;
                originalFormats[control] = original = (control.ForeColor, control.BackColor, control.Font);
            }
            control.ForeColor = appearance.FontColor ?? original.Fore;
            control.BackColor = appearance.BackColor ?? original.Back;
            control.Font = appearance.FontStyle.HasValue ? new Font(original.Font, appearance.FontStyle.Value) : original.Font;
            if (!formatted) originalFormats.Remove(control);
        }
    }
}
