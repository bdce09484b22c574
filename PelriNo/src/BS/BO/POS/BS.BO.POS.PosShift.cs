/*
 * Records one POS shift for a location and counter, stamped with the time it was activated and
 * numbered in sequence for each location and counter pair. GetLatestShiftNo assigns the next
 * number by querying existing shifts for the same pair, so Location and Counter must be set before
 * it is called. DeactivationDate takes a shift's end from the activation time of the following
 * shift number, so a shift closes when the next one opens.
 */
using System;
using DevExpress.Xpo;

using PelriNo.BO.GL;
using PelriNo.Common;
using PelriNo.Attributes;
using PelriNo.BO.Stock;
using PelriNo.ValidationRules;

using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.DC;

using DevExpress.Utils;

using System.Xml.Serialization;

using System.Linq;


namespace BS.BO.POS
{
    [FriendlyKeyProperty("ShiftNo")]
    public class PosShift : XPBaseObject
    {
        public PosShift(Session session)
            : base(session) { }

        private Guid _fId;
        [Key(true), VisibleInDetailView(false), VisibleInListView(false)]
        public Guid Id
        {
            get { return _fId; }
            set { SetPropertyValue<Guid>("Id", ref _fId, value); }
        }

        private POSCashier _fCashier;
        [NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public POSCashier Cashier
        {
            get { return _fCashier; }
            set { SetPropertyValue<POSCashier>("Cashier", ref _fCashier, value); }
        }

        private StockLocations _fLocation;
        [NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public StockLocations Location
        {
            get { return _fLocation; }
            set { SetPropertyValue<StockLocations>("Location", ref _fLocation, value); }
        }

        private POSCounter _fCounter;
        [NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public POSCounter Counter
        {
            get { return _fCounter; }
            set { SetPropertyValue<POSCounter>("Counter", ref _fCounter, value); }
        }

        private DateTime _fActivatedTime;
        [NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public DateTime ActivatedTime
        {
            get { return _fActivatedTime; }
            set { SetPropertyValue<DateTime>("ActivatedTime", ref _fActivatedTime, value); }
        }

        private int _fShiftNo;
        [NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public int ShiftNo
        {
            get { return _fShiftNo; }
            set { SetPropertyValue<int>("ShiftNo", ref _fShiftNo, value); }
        }

        /// <summary>
        /// Takes the highest ShiftNo stored for this location and counter and adds one. A maximum
        /// of 0 yields 1, and a maximum of 4 yields 5.
        /// </summary>
        public void GetLatestShiftNo()
        {
            var latesShiftNo = (from o in new XPQuery<PosShift>(Session) where o.Location == this.Location && o.Counter.Id == this.Counter.Id select o.ShiftNo).Max();

            if (latesShiftNo == 0)
            {
                latesShiftNo = 1;
            }
            else
            {
                latesShiftNo++;
            }
            _fShiftNo = latesShiftNo;
        }

        /// <summary>
        /// Returns the activation time of the shift numbered one higher for the same location and
        /// counter. It returns DateTime.MaxValue if no such shift exists yet, meaning this shift is
        /// still open, and DateTime.MinValue if this shift has no number yet.
        /// </summary>
        public DateTime DeactivationDate()
        {
            if (_fShiftNo != 0)
            {
                // SingleOrDefault throws if more than one shift matches, so shift numbers must be
                // unique for each location and counter.
                PosShift shift = (from o in new XPQuery<PosShift>(Session) where o.Location == this.Location && o.Counter.Id == this.Counter.Id && o.ShiftNo == this.ShiftNo + 1 select o).SingleOrDefault<PosShift>();
                if (shift != null)
                {
                    return shift.ActivatedTime;
                }
                else
                {
                    return DateTime.MaxValue;
                }
            }
            else
            {
                return DateTime.MinValue;
            }
        }

    }
}
