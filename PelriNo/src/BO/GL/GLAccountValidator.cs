using DevExpress.ExpressApp;
using DevExpress.Xpo;
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;

namespace PelriNo.BO.GL
{
    public class GLAccountValidator
    {
        IObjectSpace _objectSpace;

        public GLAccountValidator(IObjectSpace objectSpace)
        {
            _objectSpace = objectSpace;
        }

        /// <summary>
        /// Returns true when the child account may sit under the parent. A root parent has a
        /// ParentId that is null or Guid.Empty.
        /// </summary>
        public bool IsAccountTypeMatch(IAccountSimple childAccount, IAccountSimple parentAccount)
        {
            var isParentRoot = parentAccount.ParentId == null || parentAccount.ParentId == Guid.Empty;

            // Under a root, a NONE-coded child is always accepted, and so is an account placed
            // under its own AccountId.
            if (isParentRoot && (childAccount.SACode == Common.SAType.NONE || childAccount.AccountId == parentAccount.AccountId))
                return true;

            // A NONE, OST or CST child under a non-root NONE parent is accepted only when the
            // grandparent is MAC-coded.
            if (!isParentRoot && parentAccount.SACode == Common.SAType.NONE && (!(childAccount.SACode != Common.SAType.NONE && childAccount.SACode != Common.SAType.OST) || childAccount.SACode == Common.SAType.CST))
            {
                var grandParentAccount = _objectSpace.GetObjectByKey<GLAccount>(parentAccount.ParentId);

                if (grandParentAccount != null && grandParentAccount.SACode == Common.SAType.MAC)
                    return true;
            }

            var isMatch = childAccount.SACode == parentAccount.SACode;

            // Income and Expenditure may nest under each other in either direction.
            if (childAccount.SACode.Equals(Common.SAType.Income) && parentAccount.SACode.Equals(Common.SAType.Expenditure) || childAccount.SACode.Equals(Common.SAType.Expenditure) && parentAccount.SACode.Equals(Common.SAType.Income))
                isMatch = true;

            // IGST and SST can be Assets, Liabilities or CST

            if (childAccount.AccountId == new Guid("1E20F94B-4DF1-493E-89F7-C7963B09CA14"))
            {
                // For this one fixed account, the match also holds when it sits under itself,
                // whatever the SA codes say.
                if (isParentRoot && childAccount.AccountId == parentAccount.Id || childAccount.AccountId == parentAccount.AccountId)
                    isMatch = true;
            }

            return isMatch;
        }
    }
}
