/*
 * A lightweight persistent lookup row for a state, holding a code of up to 50 characters and a
 * name of up to 100. The class carries a Country attribute with the value IN.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using PelriNo.Sys;
using PelriNo.Attributes;
using PelriNo.Sys.Attributes;


namespace PelriNo.BO.Others
{
    [Country("IN")]
    public class State : XPLiteObject


    {
        public State(Session session) : base(session) { }

        /// <summary>
        /// Key(true) makes the database generate Id on insert; the key is hidden from views.
        /// </summary>
        [Key(true), Browsable(false)]
        public int Id
        {
            get { return GetPropertyValue<int>("Id"); }
            set { SetPropertyValue<int>("Id", value); }
        }

        [Size(50)]
        public string Code
        {
            get { return GetPropertyValue<string>("Code"); }
            set { SetPropertyValue<string>("Code", value); }
        }

        [Size(100)]
        public string Name
        {
            get { return GetPropertyValue<string>("Name"); }
            set { SetPropertyValue<string>("Name", value); }
        }
    }
}
