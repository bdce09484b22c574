// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Utils): a key-value list of
// reasons whose result is true only while every reason is true (actions' Active/Enabled, AllowEdit).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.ExpressApp.Utils
{
    public class BoolList
    {
        readonly Dictionary<string, bool> items = new Dictionary<string, bool>();

        public event EventHandler<EventArgs> ResultValueChanged;

        public bool ResultValue => items.Values.All(v => v);

        public bool this[string key]
        {
            get => !items.TryGetValue(key, out bool value) || value;
            set => SetItemValue(key, value);
        }

        public void SetItemValue(string key, bool value)
        {
            bool before = ResultValue;
            items[key] = value;
            if (before != ResultValue) ResultValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveItem(string key)
        {
            bool before = ResultValue;
            items.Remove(key);
            if (before != ResultValue) ResultValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public static implicit operator bool(BoolList list) => list != null && list.ResultValue;

        public override string ToString() => ResultValue.ToString();
    }
}
