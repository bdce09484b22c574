using System;
using System.Reflection;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Validation;
using PelriNo.BO;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    public class GLAccountJobsTests
    {
        IObjectSpace Start()
        {
            IObjectSpace os = Program.CreateApplication().CreateObjectSpace();
            // Account types are reference rows that no user creates (protected constructor).
            type = (AccountType)Activator.CreateInstance(typeof(AccountType), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { ((XPObjectSpace)os).Session }, null);
            type.AccountCode = "CA"; type.Description = "Current Assets";
            local = os.CreateObject<Currencies>();
            local.CurrencyCode = "MYR"; local.Description = "Ringgit"; local.IsForeign = false;
            local.DefaultPurchaseRate = local.DefaultSalesRate = 1m;
            return os;
        }

        AccountType type;
        Currencies local;

        GLAccount Account(IObjectSpace os, string code, string description = "Account")
        {
            GLAccount account = os.CreateObject<GLAccount>();
            account.Currency = local;
            account.AccountType = type;
            account.GLAccountCode = code;
            account.Description = description;
            return account;
        }

        [Fact]
        public void EditAccountNeedsCodeAndDescriptionAUniqueCodeAndOneAccumulatedProfitAndLoss()
        {
            IObjectSpace os = Start();
            // The special-account roles are reference rows (Id 2 is the accumulated profit and loss).
            SpecialAccounts apl = (SpecialAccounts)Activator.CreateInstance(typeof(SpecialAccounts), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { ((XPObjectSpace)os).Session }, null);
            apl.Id = (int)SAType.APLAC; apl.SpecialAccountCode = nameof(SAType.APLAC);
            os.CommitChanges();
            GLAccount first = Account(os, "300-000");
            first.SACode = SAType.APLAC;
            os.CommitChanges();

            GLAccount edited = Account(os, "", "");
            Assert.Throws<ValidationException>(() => os.CommitChanges());
            edited.GLAccountCode = "300-000"; edited.Description = "Second";
            Assert.Throws<ValidationException>(() => os.CommitChanges());
            edited.GLAccountCode = "310-000";
            os.CommitChanges();
            Assert.True(first.ValidateAPLAC());
            edited.SACode = SAType.APLAC;
            Assert.False(edited.ValidateAPLAC());
        }
    }
}
