/*
 * Marks a property for the editor registered under the alias "AdvancedDescriptionPropertyEditor"
 * and carries the name of a second member, stored as given and read back through
 * FutherDescriptionMember.
 */
using DevExpress.Persistent.Base;

namespace PelriNo.Attributes
{
    public class AdvancedDescriptionEditorAttribute : EditorAliasAttribute
    {
        public const string EditorAlias = "AdvancedDescriptionPropertyEditor";

        private string _FurtherDescriptionMember;

        public AdvancedDescriptionEditorAttribute(string furtherDescriptionMember) :
            base(EditorAlias)
        {
            this._FurtherDescriptionMember = furtherDescriptionMember;
        }
        
        public string FutherDescriptionMember
        {
            get
            {
                return this._FurtherDescriptionMember;
            }
        }
    }
}
