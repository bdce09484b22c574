/*
 * Holds one sales person's twelve monthly budget values in memory as a row with one column per
 * month. It is marked NonPersistent, so XPO stores nothing for it. Values are written through the
 * named properties or by month number through SetValue, and read by number through GetValue. Both
 * methods map 1 to January and 12 to December.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.BO.AR
{
    [NonPersistent]
    public class AgentBudgetDataItem
    {
        /// <summary>
        /// Internal, so code in the same assembly can write these fields directly without going
        /// through the properties.
        /// </summary>
        internal decimal _JanValue, _FebValue, _MarValue, _AprValue, _MayValue, _JunValue, _JulValue, _AugValue, _SepValue, _OctValue, _NovValue, _DecValue;

        /// <summary>
        /// Name is copied once from sp, so later changes to the sales person's name do not show
        /// here; sp must not be null, since its Name is read at once.
        /// </summary>
        public AgentBudgetDataItem(SalesPersons sp)
        {
            Name = sp.Name;
            Agent = sp;
        }

        public SalesPersons Agent { get; private set; }
        public string Name { get; internal set; }

        [DisplayName("Jan")]
        public decimal JanValue { get { return _JanValue; } set { _JanValue = value; } }

        [DisplayName("Feb")]
        public decimal FebValue { get { return _FebValue; } set { _FebValue = value; } }

        [DisplayName("Mar")]
        public decimal MarValue { get { return _MarValue; } set { _MarValue = value; } }

        [DisplayName("Apr")]
        public decimal AprValue { get { return _AprValue; } set { _AprValue = value; } }

        [DisplayName("May")]
        public decimal MayValue { get { return _MayValue; } set { _MayValue = value; } }

        [DisplayName("Jun")]
        public decimal JunValue { get { return _JunValue; } set { _JunValue = value; } }

        [DisplayName("Jul")]
        public decimal JulValue { get { return _JulValue; } set { _JulValue = value; } }

        [DisplayName("Aug")]
        public decimal AugValue { get { return _AugValue; } set { _AugValue = value; } }

        [DisplayName("Sept")]
        public decimal SepValue { get { return _SepValue; } set { _SepValue = value; } }

        [DisplayName("Oct")]
        public decimal OctValue { get { return _OctValue; } set { _OctValue = value; } }

        [DisplayName("Nov")]
        public decimal NovValue { get { return _NovValue; } set { _NovValue = value; } }

        [DisplayName("Dec")]
        public decimal DecValue { get { return _DecValue; } set { _DecValue = value; } }

        /// <summary>
        /// Any i outside 1 to 12, including 0, falls through every branch and returns 0 instead of
        /// throwing; for example, GetValue(3) returns MarValue and GetValue(13) returns 0.
        /// </summary>
        public decimal GetValue(byte i)
        {
            var val = default(decimal);
            if (i == 1) val = JanValue;
            else if (i == 2) val = FebValue;
            else if (i == 3) val = MarValue;
            else if (i == 4) val = AprValue;
            else if (i == 5) val = MayValue;
            else if (i == 6) val = JunValue;
            else if (i == 7) val = JulValue;
            else if (i == 8) val = AugValue;
            else if (i == 9) val = SepValue;
            else if (i == 10) val = OctValue;
            else if (i == 11) val = NovValue;
            else if (i == 12) val = DecValue;
            return val;
        }

        /// <summary>
        /// A month outside 1 to 12 matches no case and the value is silently dropped; being
        /// internal, only this assembly can write by month number.
        /// </summary>
        internal void SetValue(byte month, decimal value)
        {
            switch (month)
            {
                case 1: JanValue = value; break;
                case 2: FebValue = value; break;
                case 3: MarValue = value; break;
                case 4: AprValue = value; break;
                case 5: MayValue = value; break;
                case 6: JunValue = value; break;
                case 7: JulValue = value; break;
                case 8: AugValue = value; break;
                case 9: SepValue = value; break;
                case 10: OctValue = value; break;
                case 11: NovValue = value; break;
                case 12: DecValue = value; break;
            }
        }

    }
}
