/*
 * A non-persistent domain component shown under the caption Favorites that carries a single view
 * name, labelled Name, which the constructor requires up front.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using System;

namespace PelriNo.BO.Others
{
    [DomainComponent, XafDisplayName("Favorites")]
    public class FavoriteParameters
    {
        public FavoriteParameters(String name)
        {
            ViewName = name;
        }

        string _ViewName;

        [XafDisplayName("Name")]
        public string ViewName
        {
            get { return _ViewName; }
            set { _ViewName = value; }
        }
    }

}
