/*
 * Wraps a mergeable object as a read-only lookup row that shows its code and name, hides the
 * wrapped object from the UI and uses Code as the default display property.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace PelriNo.Common
{
    [DomainComponent, XafDefaultProperty(nameof(Code))]
    public class MergeLookupItem
    {
        public MergeLookupItem(IMergable obj)
        {
            Object = obj; Code = obj.Code; Name = obj.Name;
        }
        [Browsable(false)]
        public object Object { get; }
        [VisibleInLookupListView(true)]
        public string Code { get; }

        [VisibleInLookupListView(true)]
        public string Name { get; }
    }
}
