/*
 * Declares the interfaces that business object classes implement so that shared code can handle
 * them by capability instead of by concrete type. The capabilities covered are recalculation,
 * merging, serial numbers, default flags, monthly amounts, transfer links, status text and
 * per-user entry settings. Interfaces in the merge family all extend IMergable, so every mergeable
 * object exposes Code and Name whatever optional hooks it adds. The file holds only declarations
 * and no shared state, so any order of calls comes from the implementing classes.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.Others;
using PelriNo.BO.Posting;
using PelriNo.BO.Stock;
using DevExpress.Persistent.Base.General;
using PelriNo.BO.GL;
using DevExpress.ExpressApp.Model;

namespace PelriNo.Common
{
    /// <summary>
    /// Pairs a yes/no check with the XPO objects to process; nothing here links the two, so a
    /// caller decides whether to consult CanRecalculate before enumerating.
    /// </summary>
    public interface ICalculatable
    {
        bool CanRecalculate();
        IEnumerable<IXPSimpleObject> GetObjectsToCalculate();
    }
    public interface ICancelledSerialNumber
    {
        string SerialNumber { get; set; }
        string CancelledSerialNumber { get; set; }
        decimal CancelledQty { get; set; }
    }
    /// <summary>
    /// GetObjectStatus has the same signature as IObjectStatus.GetObjectStatus, so a class
    /// implementing both can satisfy them with one public method.
    /// </summary>
    public interface ICopyPaste
    {
        string GetObjectStatus();
    }
    public interface IDocPosting
    {
        IList<GLTransaction> GLTransactions { get; }
    }
    public interface IForfeitAccount
    {
        DateTime ForfeitDate { get; set; }
    }
    public interface IImportedGoods
    {
        decimal ImportedTaxRate { get; }
        decimal ImportGoodsAmount { get; }
    }
    public interface IIsChecked
    {
        bool Checked { get; set; }
    }
    /// <summary>
    /// Code and Name carry the DevExpress VisibleInLookupListView attribute, which marks them for
    /// display in lookup list views of mergeable objects.
    /// </summary>
    public interface IMergable
    {
        [VisibleInLookupListView(true)]
        string Code { get; }
        [VisibleInLookupListView(true)]
        string Name { get; }
    }
    /// <summary>
    /// The five interfaces below each add one optional merge hook on top of IMergable. A class can
    /// implement any combination and still be passed wherever IMergable is expected.
    /// </summary>
    public interface IMergableLinkObject : IMergable
    {
        IMergable LinkObject { get; }
    }
    public interface IMergableShouldSkip : IMergable
    {
        bool ShouldSkip(string tableName);
    }
    public interface IMergableUpdateBalance : IMergable
    {
        void UpdateCurrentBalance(IMergable targetObject);
    }
    public interface IMergableValidation : IMergable
    {
        void ValidateMerge(IMergable mergeTo);
    }
    public interface IMergableWithDetails : IMergable
    {
        IList<IMergable> GetMergeDetails();
    }
    /// <summary>
    /// Holds one decimal per calendar month, so a yearly figure has to be assembled from the twelve
    /// separate properties.
    /// </summary>
    public interface IMonthlyValue
    {
        decimal January { get; set; }
        decimal February { get; set; }
        decimal March { get; set; }
        decimal April { get; set; }
        decimal May { get; set; }
        decimal June { get; set; }
        decimal July { get; set; }
        decimal August { get; set; }
        decimal September { get; set; }
        decimal October { get; set; }
        decimal November { get; set; }
        decimal December { get; set; }
    }
    public interface IObjectStatus
    {
        string GetObjectStatus();
    }
    public interface IRefundAccount
    {
        DateTime RefundDate { get; set; }
        string RefundCode { get; set; }
    }
    /// <summary>
    /// DomainComponent is the DevExpress XAF attribute that registers this interface as a domain
    /// component type.
    /// </summary>
    [DomainComponent]
    public interface ISerialNumber
    {
        IDocBase Doc { get; }
        StockInOutSerialNoType StockType { get; set; }
        string SerialNumber { get; set; }
        string SerialNumberRef1 { get; set; }
        string SerialNumberRef2 { get; set; }

        string SerialNoCol { get; }

        string SerialNumberRange { get; }
    }
    public interface ISerialNumberBase
    {
        Stocks Stock { get; }
    }
    public interface ISerialNumberDocBase
    {
        IList<ISerialNumber> SerialNumbers { get; }
    }
    /// <summary>
    /// Both ISetDefault and ISupportDefault declare IsDefault. A class implementing both shares one
    /// property, but the two interfaces expose different operations for handling defaults.
    /// </summary>
    public interface ISetDefault
    {
        bool IsDefault { get; set; }
        void SetDefault();
    }
    public interface ISupportDefault
    {
        bool IsDefault { get; set; }
        IList<ISupportDefault> GetCurrentDefaultObjects();
    }
    [DomainComponent]
    public interface ISystemUser
    {
        string UserName { get; }
        string Email { get; }
    }
    public interface ITransferFromInfo
    {
        string TransferFromInfo { get; set; }
    }
    public interface ITransferFromSalesInfo
    {
        string TransferFromSOInfo { get; set; }
    }
    public interface ITransferToInfo
    {
        string TransferToInfo { get; set; }
    }
    /// <summary>
    /// ITransferToPOInfo and ITransferToPurchaseInfo declare the same property name and type, so
    /// one public TransferToPOInfo property implements both.
    /// </summary>
    public interface ITransferToPOInfo
    {
        string TransferToPOInfo { get; set; }
    }
    public interface ITransferToPurchaseInfo
    {
        string TransferToPOInfo { get; set; }
    }

    public interface IUserDefineField
    {
        TableType[] TableTypes();
    }
    /// <summary>
    /// Settings come in groups, each holding a value plus Allow, Filter and Compulsory flags. Only
    /// Location and Project add a detail-level compulsory flag, and DepositTo has no compulsory
    /// flag at all.
    /// </summary>
    public interface IUserSettings
    {
        StockLocations Location { get; }
        bool AllowChangeLocation { get; }
        bool FilterByLocation { get; }
        bool CompulsorySelectLocation { get; }
        bool CompulsorySelectDetailLocation { get; }

        Project Project { get; }
        bool AllowChangeProject { get; }
        bool FilterByProject { get; }
        bool CompulsorySelectProject { get; }
        bool CompulsorySelectDetailProject { get; }

        CostCentre CostCentre { get; }
        bool AllowChangeCostCentre { get; }
        bool FilterByCostCentre { get; }
        bool CompulsorySelectCostCentre { get; }

        BO.AR.SalesPersons SalesPerson { get; }
        bool AllowChangeSalesPerson { get; }
        bool FilterBySalesPerson { get; }
        bool CompulsorySelectSalesPerson { get; }

        BO.AP.Purchasers Purchaser { get; }
        bool AllowChangePurchaser { get; }
        bool FilterByPurchaser { get; }
        bool CompulsorySelectPurchaser { get; }

        GLAccount DepositTo { get; }
        bool AllowChangeDepositTo { get; }
        bool FilterByDepositTo { get; }

        BO.AR.DebtorCategory DebtorCategory { get; }
        bool AllowChangeDebtorCategory { get; }
        bool FilterByDebtorCategory { get; }
        bool CompulsorySelectDebtorCategory { get; }

        BO.AP.CreditorCategory CreditorCategory { get; }
        bool AllowChangeCreditorCategory { get; }
        bool FilterByCreditorCategory { get; }
        bool CompulsorySelectCreditorCategory { get; }
    }

}
