/*
 * Holds the point management settings as a single row whose key is 1: new objects take Id 1 in
 * AfterConstruction, and both GetInstance overloads fetch by that key. CanComputePoints combines
 * these settings with a document date to decide whether points are computed. It loads the settings
 * once through its ref argument, so callers can reuse them across calls.
 */
using DevExpress.Xpo;
using System;
using System.Linq;
using DevExpress.Persistent.Base;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Validation;
using PelriNo.Sys.Security;

namespace PelriNo.BO.PointManagement
{
    [NavigationItem("PointManagement"), SysaVelModule(ModuleValue.PointManagement), ImageName("Properties"), DefaultPermissions("Read")]
    [Country("PH;MM;VN;TH;LA;KH;ID;US;MY")]
    public class PointSetting : XPBaseObject
    {
        private int _Id;
        private CalculationOption _CalculationOption = CalculationOption.DoNotCalculatePoint;
        private PointsCalculationBy _PointsCalculate = PointsCalculationBy.TotalAvailablePoints;
        private int _PointPrecision;
        private DateTime _PointStartDate;
        public PointSetting(Session session) : base(session) { }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
        }


        public static PointSetting GetInstance(Session session)
        {

            // Returns null when no settings row with Id 1 exists yet.
            PointSetting setting = session.Query<PointSetting>().Where(o => o.Id == 1).FirstOrDefault();
            return setting;
        }

        /// <summary>
        /// Returns false while the session is saving objects. Otherwise it returns true only when
        /// the option is BasedOnItemQuantity, a start date is set (not DateTime.MinValue) and date
        /// is on or after it. A date one day before the start date gives false, and the start date
        /// itself gives true. A null setting is loaded and handed back to the caller.
        /// </summary>
        public static bool CanComputePoints(Session session, DateTime date, ref PointSetting setting)
        {
            if (session.IsObjectsSaving) return false;
            if (setting == null)
                setting = GetInstance(session);
            if (setting != null && setting.PointCalculationOption == CalculationOption.BasedOnItemQuantity && setting.PointStartDate != DateTime.MinValue && date >= setting.PointStartDate)
                return true;
            return false;
        }

        /// <summary>
        /// Key(false) means the database does not generate Id, so the value set in
        /// AfterConstruction is what gets stored.
        /// </summary>
        [VisibleInDetailView(false), Key(false)]
        public int Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }

        public CalculationOption PointCalculationOption
        {
            get { return _CalculationOption; }
            set
            {
                SetPropertyValue(nameof(CalculationOption), ref _CalculationOption, value);
            }
        }

        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public PointsCalculationBy PointsCalculate
        {
            get { return _PointsCalculate; }
            set
            {
                SetPropertyValue(nameof(PointsCalculate), ref _PointsCalculate, value);
            }
        }

        public int PointPrecision
        {
            get { return _PointPrecision; }
            set { SetPropertyValue(nameof(PointPrecision), ref _PointPrecision, value); }
        }
        public DateTime PointStartDate
        {
            get { return _PointStartDate; }
            set
            {
                SetPropertyValue(nameof(PointStartDate), ref _PointStartDate, value);
            }
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // The field is set directly, so no change notification is raised for the initial key.
            _Id = 1;
        }

        public static PointSetting GetInstance(DevExpress.ExpressApp.IObjectSpace objectSpace)
        {

            // ReloadObject refreshes the object from the database, so changes made in other object
            // spaces are seen. A null result means no settings row exists yet.
            PointSetting setting = objectSpace.GetObjectByKey<PointSetting>(1);
            if (setting != null)
                objectSpace.ReloadObject(setting);
            return setting;
        }
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

    }
}
