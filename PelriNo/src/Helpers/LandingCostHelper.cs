/*
 * Refreshes the local-currency landing cost fields on stock detail rows from the stored landing
 * cost settings. For each detail that implements ILandingCost, each of four cost members is copied
 * into the member of the same name ending in "Local". The value is converted by the detail's
 * currency rate when the setting is marked foreign currency. It is set to zero when no enabled
 * setting exists.
 */
using DevExpress.Xpo;
using PelriNo.BO.Purchase;
using PelriNo.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PelriNo.BO;
using PelriNo.Common;

namespace PelriNo.Helpers {
    public static class LandingCostHelper {
        public static void RecalculateLandingCost(Session session, IEnumerable<IStockItemBase> details) {
            // All settings are loaded once before the loop, so a single query serves every detail.
            IList<LandingCostSettings> settings = session.Query<LandingCostSettings>().ToList();

            foreach (IStockItemBase detail in details) {
                if (detail is ILandingCost) {
                    string[] types = new string[] { "CostA", "CostB", "CostC", "CostD" };
                    foreach (string type in types) {
                        XPBaseObject obj = detail as XPBaseObject;
                        // Only the first setting whose ApplyTo equals the member name is used; any
                        // later duplicates are ignored.
                        LandingCostSettings setting = settings.Where(o => o.ApplyTo == type).FirstOrDefault();
                        if (setting != null && setting.IsEnabled) {
                            object val = obj.GetMemberValue(type);
                            if (setting.IsInForeignCurrency)
                                val = AdjustmentHelper.RoundUp((decimal)val * (detail as ILandingCost).CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            obj.SetMemberValue(type + "Local", val);
                        } else
                            obj.SetMemberValue(type + "Local", (decimal)0);
                    }
                }
            }
        }
    }
}
