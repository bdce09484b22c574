using System.ComponentModel;

namespace PelriNo.Sys
{
    /// <summary>
    /// A change of one property of an object, passed to the calculators so that they can
    /// work out the values that depend on it. Every calculator is told; one that finds Handled
    /// set leaves the change to the calculator that set it.
    /// </summary>
    public class NotifyEvaluateEventArgs : HandledEventArgs
    {
        public NotifyEvaluateEventArgs(object obj, string propertyName, object oldValue, object newValue)
        {
            Object = obj;
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object Object { get; private set; }

        public string PropertyName { get; private set; }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }
    }
}
