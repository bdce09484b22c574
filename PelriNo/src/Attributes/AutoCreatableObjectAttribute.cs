/*
 * Class- or interface-level setting, applied once per type and inherited by subclasses, that says
 * whether objects of the type may be created automatically and in which view edit mode they open.
 * With no arguments, the type is creatable and opens in Edit mode.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using System;
using Xpand.Persistent.Base.General;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true, AllowMultiple = false)]
    public class AutoCreatableObjectAttribute : System.Attribute
    {
        private bool autoCreatable = true;
        private ViewEditMode viewEditMode = ViewEditMode.Edit;
        public AutoCreatableObjectAttribute() { }
        /// <summary>
        /// The parameterless constructor leaves AutoCreatable true, so this overload is the only
        /// way to turn it off.
        /// </summary>
        public AutoCreatableObjectAttribute(bool autoCreatable) { this.autoCreatable = autoCreatable; }
        public bool AutoCreatable { get { return autoCreatable; } }
        /// <summary>
        /// Set as a named argument in the usage, for example ViewEditMode = ViewEditMode.View.
        /// </summary>
        public ViewEditMode ViewEditMode { get { return viewEditMode; } set { viewEditMode = value; } }
    }
}
