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
    public class GeoLocations : XPBaseObject
    {
        public GeoLocations(Session session)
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

        private string fMasterId;
        /// <summary>
        /// A string rather than a typed reference, so it can hold any record's id but is not
        /// enforced by the database.
        /// </summary>
        [Size(255)]
        public string MasterId
        {
            get { return fMasterId; }
            set { SetPropertyValue<string>("MasterId", ref fMasterId, value); }
        }

        private double fLatitude;
        /// <summary>
        /// Accepted as given; values outside -90..90 or -180..180 are not rejected here.
        /// </summary>
        public double Latitude
        {
            get { return fLatitude; }
            set { SetPropertyValue<double>("Latitude", ref fLatitude, value); }
        }

        private double fLongitude;
        public double Longitude
        {
            get { return fLongitude; }
            set { SetPropertyValue<double>("Longitude", ref fLongitude, value); }
        }

        private string fAddress;
        [Size(255)]
        public string Address
        {
            get { return fAddress; }
            set { SetPropertyValue<string>("Address", ref fAddress, value); }
        }

        private byte[] fMapImage;
        /// <summary>
        /// Unlimited size so an image of any size can be stored.
        /// </summary>
        [Size(SizeAttribute.Unlimited)]
        public byte[] MapImage
        {
            get { return fMapImage; }
            set { SetPropertyValue<byte[]>("MapImage", ref fMapImage, value); }
        }

    }

}
