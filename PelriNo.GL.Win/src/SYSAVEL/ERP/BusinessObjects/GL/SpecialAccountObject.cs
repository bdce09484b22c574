using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.Others;
using PelriNo.Common;

namespace SYSAVEL.ERP.BusinessObjects.GL
{
    /// <summary>
    /// A special account a GL account can be set to, as the special accounts of the account type's
    /// group offer them (Expense: cost of sales, FixedAssets, Asset, Liability, Equity,
    /// LongTermLiability: the balance sheet groups).
    /// </summary>
    public class SpecialAccountObject
    {
        public static readonly SpecialAccountObject MAC = new SpecialAccountObject { Id = (int)SAType.MAC, Description = "Manufacturing Account" };

        private static readonly Dictionary<AccType, AccType> AccountTypeCodes = new Dictionary<AccType, AccType>
        {
            { AccType.Expense, AccType.COG }, { AccType.FixedAssets, AccType.BFA }, { AccType.Asset, AccType.BCA },
            { AccType.Liability, AccType.BCL }, { AccType.Equity, AccType.BEQ }, { AccType.LongTermLiability, AccType.BLL }
        };

        public int Id { get; set; }

        public string Description { get; set; }

        public static List<SpecialAccountObject> GetAvailableSpecialAccountCode(AccType accType)
        {
            string code = AccountTypeCodes[accType].ToString();
            using (var session = new Session())
            {
                var accountType = new XPQuery<AccountType>(session).FirstOrDefault(o => o.AccountCode == code);
                return SpecialAccounts.GetAvailableSpecialAccountCode(session, accountType)
                    .Select(o => new SpecialAccountObject { Id = (int)o, Description = session.GetObjectByKey<SpecialAccounts>((int)o)?.Description ?? o.ToString() })
                    .ToList();
            }
        }
    }
}
