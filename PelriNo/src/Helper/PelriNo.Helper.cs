/*
 * Holds default values and restrictions per dimension as a plain data bag: location, project, cost
 * centre, sales person, purchaser, deposit account, stock category, group and class, and debtor
 * and creditor category. Every setter is internal, so only code in the same assembly fills it and
 * other code only reads it. Most groups pair a single default Id and Code with a Multi array and
 * AllowChange, FilterBy and CompulsorySelect flags, while the stock groups use From and To ids
 * instead. Nothing here checks that the values agree with each other.
 */
using System;
using System.Security.Cryptography;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using PelriNo.BO.GL;
using PelriNo.Sys;
using PelriNo.Common;
namespace PelriNo.Helper
{
    public class UserDefaultValues
    {
        /// <summary>
        /// Ids are nullable, so null stands for no default. Location and deposit ids are Guids,
        /// while project, cost centre, sales person, purchaser and category ids are ints.
        /// </summary>
        public Guid? LocationId { get; internal set; }
        public string LocationCode { get; internal set; }
        /// <summary>
        /// Multi arrays are not initialised and stay null until set, so readers must handle null as
        /// well as an empty array.
        /// </summary>
        public string[] MultiLocations { get; internal set; }
        /// <summary>
        /// Every bool reads false until it is set, so a fresh instance has all AllowChange,
        /// FilterBy and CompulsorySelect flags off.
        /// </summary>
        public bool AllowChangeLocation { get; internal set; }
        public bool FilterByLocation { get; internal set; }
        public bool CompulsorySelectLocation { get; internal set; }
        public bool CompulsorySelectDetailLocation { get; internal set; }

        public int? ProjectId { get; internal set; }
        public string ProjectCode { get; internal set; }
        public string[] MultiProjects { get; internal set; }
        public bool AllowChangeProject { get; internal set; }
        public bool FilterByProject { get; internal set; }
        public bool CompulsorySelectProject { get; internal set; }
        public bool CompulsorySelectDetailProject { get; internal set; }

        public int? CostCentreId { get; internal set; }
        public string CostCentreCode { get; internal set; }
        public string[] MultiCostCentres { get; internal set; }
        public bool AllowChangeCostCentre { get; internal set; }
        public bool FilterByCostCentre { get; internal set; }
        public bool CompulsorySelectCostCentre { get; internal set; }

        public int? SalesPersonId { get; internal set; }
        public string SalesPersonCode { get; internal set; }
        public string[] MultiSalesPersons { get; internal set; }
        public bool AllowChangeSalesPerson { get; internal set; }
        public bool FilterBySalesPerson { get; internal set; }
        public bool CompulsorySelectSalesPerson { get; internal set; }

        public int? PurchaserId { get; internal set; }
        public string PurchaserCode { get; internal set; }
        /// <summary>
        /// Purchaser is the only group that carries the business object alongside its Id and Code,
        /// and nothing keeps the three in step.
        /// </summary>
        public BO.AP.Purchasers Purchaser { get; internal set; }
        public string[] MultiPurchasers { get; internal set; }
        public bool AllowChangePurchaser { get; internal set; }
        public bool FilterByPurchaser { get; internal set; }
        public bool CompulsorySelectPurchaser { get; internal set; }

        public Guid? DepositToId { get; internal set; }
        public string DepositToCode { get; internal set; }
        public string[] MultiDeposits { get; internal set; }
        public bool AllowChangeDepositTo { get; internal set; }
        public bool FilterByDepositTo { get; internal set; }

        /// <summary>
        /// Stock category, group and class defaults are a From and To id pair rather than a single
        /// id with a Multi list, and they have no AllowChange flag.
        /// </summary>
        public Guid? StockCategoryIdFrom { get; internal set; }
        public Guid? StockCategoryIdTo { get; internal set; }
        public bool FilterByStockCategory { get; internal set; }
        public bool CompulsorySelectCategory { get; internal set; }
        
        public Guid? StockGroupIdFrom { get; internal set; }
        public Guid? StockGroupIdTo { get; internal set; }
        public bool FilterByStockGroup { get; internal set; }
        public bool CompulsorySelectGroup { get; internal set; }

        public Guid? StockClassIdFrom { get; internal set; }
        public Guid? StockClassIdTo { get; internal set; }
        public bool FilterByStockClass { get; internal set; }
        public bool CompulsorySelectClass { get; internal set; }
        
        public int? DebtorCategoryId { get; internal set; }
        public string DebtorCategoryCode { get; internal set; }
        public string[] MultiDebtorCategories { get; internal set; }
        public bool AllowChangeDebtorCategory { get; internal set; }
        public bool FilterByDebtorCategory { get; internal set; }
        public bool CompulsorySelectDebtorCategory { get; internal set; }

        public int? CreditorCategoryId { get; internal set; }
        public string CreditorCategoryCode { get; internal set; }
        public string[] MultiCreditorCategories { get; internal set; }
        public bool AllowChangeCreditorCategory { get; internal set; }
        public bool FilterByCreditorCategory { get; internal set; }
        public bool CompulsorySelectCreditorCategory { get; internal set; }
    }
}
