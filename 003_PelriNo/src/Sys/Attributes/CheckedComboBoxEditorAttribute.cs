using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// Shows the marked string member as a list of check boxes: the items named, the classes given, or the items of the named member.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class CheckedComboBoxEditorAttribute : Attribute
    {
        public string[] Items { get; private set; }

        public Type[] Types { get; private set; }

        public CheckedComboBoxEditorAttribute(params string[] items)
        {
            Items = items;
        }

        public CheckedComboBoxEditorAttribute(params Type[] types)
        {
            Types = types;
        }
    }
}
