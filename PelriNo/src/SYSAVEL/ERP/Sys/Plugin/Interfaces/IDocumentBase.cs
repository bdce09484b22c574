/*
 * Adds document-level members to the row set: id, master-detail relation and details, date field
 * name, transaction type, reposting by filter string, and separate header and detail error lists.
 */
using System.Collections.Generic;
using PelriNo.Common;

namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    public interface IDocumentBase : IDbSetBase
    {
        object Id { get; }

        Common.MasterDetailRelation Relation { get; }
        IDocumentDetailBase Details { get; }

        string DocumentDateFieldName { get; }

        TranxType TransactionType { get; }

        bool IsOpeningBalance { get; }

        void RepostGLT(string filter);
        void RepostST(string filter);

        List<Common.FieldErrorInfo> GetHeaderErrors();
        List<Common.FieldErrorInfo> GetDetailErrors();
    }
}
