using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// Shows the marked string member as a list of check boxes: the items given (texts or
    /// classes), or the items of the one member named.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class CheckedComboBoxEditorAttribute : Attribute
    {
        public object[] Items { get; private set; }

        public CheckedComboBoxEditorAttribute(params object[] items)
        {
            Items = items;
        }
    }
}
