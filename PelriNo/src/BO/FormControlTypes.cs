using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using DevExpress.ExpressApp.SystemModule;

namespace PelriNo.BO
{
    public class FormControlTypes : XPBaseObject
    {
        public FormControlTypes(Session session)
          : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private int fId;
        /// <summary>
        /// Plain Key() without AutoGenerate: the caller supplies the Id, and it must be unique
        /// within the table.
        /// </summary>
        [Key()]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        private string fControlCode;
        [Size(5)]
        public string ControlCode
        {
            get { return fControlCode; }
            set { SetPropertyValue<string>("ControlCode", ref fControlCode, value); }
        }

        private string fControlName;
        [Size(50)]
        public string ControlName
        {
            get { return fControlName; }
            set { SetPropertyValue<string>("ControlName", ref fControlName, value); }
        }

    }

}
