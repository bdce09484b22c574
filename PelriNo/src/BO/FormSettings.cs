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
    public class FormSettings : XPBaseObject
    {
        public FormSettings(Session session)
          : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private int fId;
        [Key(AutoGenerate = true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        private string fUserId;
        public string UserId
        {
            get { return fUserId; }
            set { SetPropertyValue<string>("UserId", ref fUserId, value); }
        }

        private string fFormName;
        /// <summary>
        /// Unlimited size here, unlike FormLayouts, where FormName keeps the default length.
        /// </summary>
        [Size(SizeAttribute.Unlimited)]
        public string FormName
        {
            get { return fFormName; }
            set { SetPropertyValue<string>("FormName", ref fFormName, value); }
        }

        private bool fIsSingleInstance;
        /// <summary>
        /// Defaults to false on new records, since nothing in AfterConstruction sets it.
        /// </summary>
        public bool IsSingleInstance
        {
            get { return fIsSingleInstance; }
            set { SetPropertyValue<bool>("IsSingleInstance", ref fIsSingleInstance, value); }
        }

    }

}
