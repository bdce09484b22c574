using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.Common;

namespace PelriNo.GL.BusinessObjects
{
    /// <summary>
    /// The chart of accounts as rows for its tree: the account types as roots and the GL accounts
    /// under their parent (an account type or a GL account), linked by ParentId.
    /// </summary>
    public class ChartOfAccountObjects
    {
        private readonly TableType _tableType;

        public ChartOfAccountObjects(TableType tableType)
        {
            _tableType = tableType;
        }

        public BindingSource Source { get; } = new BindingSource();

        public string ParentId => "ParentId";

        public void RefreshData()
        {
            using (var session = new Session())
                Source.DataSource = CreateTable(session, _tableType.ToString());
        }

        /// <summary>
        /// One row an account type (a root) and a GL account (under its ParentId); GLAccountCode is
        /// empty on account type rows.
        /// </summary>
        public static DataTable CreateTable(Session session, string tableName)
        {
            var table = new DataTable(tableName);
            table.Columns.Add("Id", typeof(Guid));
            table.Columns.Add("ParentId", typeof(Guid));
            table.Columns.Add("AccountId", typeof(Guid));
            table.Columns.Add("AccountCode", typeof(string));
            table.Columns.Add("GLAccountCode", typeof(string));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("SpecialAccountId", typeof(int));
            table.Columns.Add("CurrencyId", typeof(int));
            table.Columns.Add("DRCR", typeof(string));
            foreach (var type in new XPQuery<AccountType>(session).OrderBy(o => o.ChartSequence))
                table.Rows.Add(type.Id, Guid.Empty, Guid.Empty, type.AccountCode, string.Empty, type.Description, DBNull.Value, DBNull.Value, type.DRCR.ToString());
            foreach (var account in new XPQuery<GLAccount>(session).OrderBy(o => o.GLAccountCode))
                table.Rows.Add(account.Id, account.ParentId, account.AccountType?.Id ?? Guid.Empty, account.GLAccountCode, account.GLAccountCode, account.Description,
                    (object)account.SpecialAccount?.Id ?? DBNull.Value, (object)account.Currency?.Id ?? DBNull.Value, account.DRCR.ToString());
            return table;
        }

        public object GetCurrentValue(string columnName)
        {
            return (Source.Current as DataRowView)?.Row[columnName];
        }

        /// <summary>
        /// Takes the current row out of the list, once its account is deleted.
        /// </summary>
        public void DeleteRecord()
        {
            if (Source.Current != null)
                Source.RemoveCurrent();
        }

        /// <summary>
        /// Whether the GL account is used (an account type never is); errorMsg then says where.
        /// </summary>
        public static bool IsGLAccountInUse(Guid id, ref string errorMsg)
        {
            using (var session = new Session())
            {
                var account = session.GetObjectByKey<GLAccount>(id);
                return account != null && GLAccount.IsGLAccountInUse(account, out errorMsg);
            }
        }
    }
}
