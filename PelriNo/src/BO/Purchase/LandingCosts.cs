/*
 * Provides a non-persistent navigation entry under Purchases, secured with the LandingCostSettings
 * permissions, which exposes one LandingCostMatrix for editing the landing cost settings.
 */
using DevExpress.Xpo;
using PelriNo.Sys;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using PelriNo.Sys.Security;
using System.ComponentModel;

namespace PelriNo.BO.Purchase
{
    [SysaVelModuleV2(ModuleValue2.Commercial)]
    [NavigationItem("Purchases")]
    [System.ComponentModel.DisplayName("Landing Costs")]
    [ImageName("BO_Budget")]
    [SecurityType(typeof(LandingCostSettings))]
    [NonPersistent]
    [DomainComponent]
    public class LandingCosts : PersistentBase
    {
        public LandingCosts(Session session) : base(session)
        {
        }

        private LandingCostMatrix _LandingCostMatrix;
        public LandingCostMatrix LandingCostMatrix
        {
            get
            {
                // Created on first access and reused afterwards, so every read and write through
                // this object shares one matrix and its settings list.
                if (_LandingCostMatrix == null)
                    _LandingCostMatrix = new LandingCostMatrix(Session);

                return _LandingCostMatrix;
            }
        }
    }
}
