/*
 * Models copying between documents. ITransferrableDocument exposes an ITransferInfo, which lists
 * the document types that can feed or receive a transfer and holds row sets of items and documents
 * on both sides. For one source TransferableDocInfo, CreateTransferableObject builds an
 * ITransferableObject. That object carries a single transfer: its target document, the candidate
 * documents and items, filters, collected errors and the items it moved.
 */
using System.Collections.Generic;

namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    public interface ITransferInfo
    {
        IDbSetBase TransferredToItems { get; }
        IDbSetBase TransferredToDocuments { get; }

        IDbSetBase TransferredFromItems { get; }
        IDbSetBase TransferredFromDocuments { get; }

        List<Common.TransferableDocInfo> FromDocumentTypes { get; }
        List<Common.TransferableDocInfo> ToDocumentTypes { get; }

        bool IsDocumentTransferred();
        bool IsItemTransferredFrom(object itemRow);
        bool IsItemTransferred(object itemRow);

        void RefreshTransferData();

        ITransferableObject CreateTransferableObject(Common.TransferableDocInfo sourceDoc);
    }

    public interface ITransferableObject
    {
        Common.TransferableDocInfo TransferDocInfo { get;}

        IDocumentBase TransferTo { get; }
        IDbSetBase Documents { get; }
        IDbSetBase Items { get; }

        List<Common.FieldErrorInfo> Errors { get; }

        List<object> TransferredItems { get; }

        void RefreshData();
        void Transfer(bool isPartialTransfer);

        PelriNo.Common.Filtering.FieldFilterInfoCollection Filters { get; }
    }

    public interface ITransferrableDocument
    {
        ITransferInfo TransferInfo { get; }
    }

    /// <summary>
    /// None is 0, so an unassigned value of this enum reads as None.
    /// </summary>
    public enum InvalidType
    {
        None,
        ZeroTotalDebitOrCredit,
        DebitCreditUnbalance,
        LocalDebitCreditUnbalance,
        ClearedInBankRecon
    }
}
