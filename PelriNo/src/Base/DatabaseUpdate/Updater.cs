using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Common;

namespace PelriNo.Base.DatabaseUpdate
{
    /// <summary>
    /// Writes the reference rows that no screen creates, each where it is missing: the account types
    /// (AccType INC to BOL), the special accounts (SAType ADA to DP), the GST tax types of the fixed keys,
    /// the local currency (MYR) and the company profile row (Id 1, its fields left for the user).
    /// </summary>
    public class Updater : ModuleUpdater
    {
        public Updater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();
            Session session = ((XPObjectSpace)ObjectSpace).Session;

            // Income, liability and equity types are on the credit side, the others on the debit side.
            AccType[] credit = { AccType.INC, AccType.OTI, AccType.EOI, AccType.APP, AccType.BCL, AccType.BLL, AccType.BOL, AccType.BEQ };
            for (AccType accType = AccType.INC; accType <= AccType.BOL; accType++)
                if (ObjectSpace.FindObject<AccountType>(new BinaryOperator("AccountCode", accType.ToString())) == null)
                    // The constructor is protected and DRCR has no setter, so the row is inserted.
                    session.ExecuteNonQuery("INSERT INTO Accounts (Id, AccountCode, Description, ChartSequence, DRCR) VALUES (@Id, @AccountCode, @Description, @ChartSequence, @DRCR)",
                        new[] { "@Id", "@AccountCode", "@Description", "@ChartSequence", "@DRCR" },
                        new object[] { Guid.NewGuid(), accType.ToString(), CaptionHelper.GetDisplayText(accType), (int)accType, credit.Contains(accType) ? "CR" : "DR" });

            // A special account belongs to the first account type (in chart order) that offers it.
            List<AccountType> types = new XPQuery<AccountType>(session).OrderBy(o => o.ChartSequence).ToList();
            for (SAType saType = SAType.ADA; saType <= SAType.DP; saType++)
                if (session.GetObjectByKey<SpecialAccounts>((int)saType) == null)
                {
                    AccountType type = types.FirstOrDefault(t => SpecialAccounts.GetAvailableSpecialAccountCode(session, t).Contains(saType));
                    new SpecialAccounts(session) { Id = (int)saType, SpecialAccountCode = saType.ToString(), Description = CaptionHelper.GetDisplayText(saType), AccountId = type?.Id ?? Guid.Empty, AccountCode = type?.AccountCode };
                }

            // Pos is the TaxType enum value that the GST code casts it to; the names are those the code compares.
            foreach (var (key, pos, name) in new[] { (TaxTypes.StandardRatedKey, Attributes.TaxType.SR, "Standard-rated"), (TaxTypes.ZeroRatedKey, Attributes.TaxType.ZR, "Zero-rated"),
                (TaxTypes.ExemptKey, Attributes.TaxType.EX, "Exempt"), (TaxTypes.OutOfscopeKey, Attributes.TaxType.OS, "Out of scope"),
                (TaxTypes.NonApplicableKey, Attributes.TaxType.NA, "Not applicable"), (TaxTypes.ConsolidatedKey, Attributes.TaxType.CO, "Consolidated") })
                if (ObjectSpace.GetObjectByKey<TaxTypes>(key) == null)
                {
                    TaxTypes taxType = ObjectSpace.CreateObject<TaxTypes>();
                    taxType.Id = key; taxType.Pos = (int)pos; taxType.TaxType = name;
                }

            // A new currency is foreign and the screen cannot change that, so the local one is written here.
            if (Currencies.GetLocalCurrency(ObjectSpace) == null)
            {
                Currencies local = ObjectSpace.CreateObject<Currencies>();
                local.CurrencyCode = local.ISOCurrencyCode = "MYR"; local.Description = "Malaysian Ringgit"; local.IsForeign = false;
                local.DefaultPurchaseRate = local.DefaultSalesRate = 1m;
            }
            if (ObjectSpace.GetObjectByKey<CompanyProfile>(1) == null)
                ObjectSpace.CreateObject<CompanyProfile>().Id = 1;
            ObjectSpace.CommitChanges();
        }
    }
}
