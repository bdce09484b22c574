/*
 * Stores one row of monthly values for each stock and year: twelve decimal fields, January through
 * December, each stored as decimal(28,8) and edited with the price editor. Rows are identified by
 * an integer key that the database generates, while the Year and Stock pair must be unique when
 * saving, so a second row for the same stock in the same year fails validation. The three-argument
 * constructor sets Year and Stock, so a new row is tied to its year and stock from the start. The
 * session-only constructor is the one XPO needs to load saved rows.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// New, Delete, Link and Unlink are hidden, so rows cannot be added or removed by hand in views
    /// of this type. The Year and Stock uniqueness rule runs only in the Save context.
    /// </summary>
    [SysaVelModuleV3(ModuleValue3.IsStock)]
    [Appearance("HideUnusableActions", AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide, TargetItems = "New,Delete,Link,Unlink")]
    [RuleCombinationOfPropertiesIsUnique("Year;Stock", TargetContextIDs = "Save")]
    public class ProductionRateDetails:XPBaseObject
    {
        /// <summary>
        /// Each backing field is written only through SetPropertyValue, so XPO sees every change
        /// and marks the object as modified.
        /// </summary>
        private int _Id;
        private int _Year;
        private Stocks _Stock;
        private decimal _January;
        private decimal _February;
        private decimal _March;
        private decimal _April;
        private decimal _May;
        private decimal _June;
        private decimal _July;
        private decimal _August;
        private decimal _September;
        private decimal _October;
        private decimal _November;
        private decimal _December;
        public ProductionRateDetails(Session session) : base(session) { }
        /// <summary>
        /// Sets Year and Stock through their properties, not their fields, so the new object starts
        /// with both values already recorded as changes.
        /// </summary>
        public ProductionRateDetails(Session session, int yearInputted, Stocks stock) : base(session) 
        {
            this.Year = yearInputted;
            this.Stock = stock;
        }

        /// <summary>
        /// Key(true) lets the database generate the id on first save, so it stays 0 until then. It
        /// is hidden because no one edits it.
        /// </summary>
        [Key(true)][Browsable(false)]
        public int Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }

        /// <summary>
        /// Year must be between 1900 and 9999 and is shown and masked as four digits. It is
        /// required by validation but hidden, because the rows are listed under one chosen year.
        /// </summary>
        [ValueRange(1900, 9999)]
        [ModelDefault("DisplayFormat", "####")]
        [ModelDefault("EditMask", "####")]
        [RuleRequiredField()][Browsable(false)]
        public int Year
        {
            get { return _Year; }
            set { SetPropertyValue(nameof(Year), ref _Year, value); }
        }

        /// <summary>
        /// The Stock reference is saved in the column StockId and cannot be edited in the UI, so it
        /// can only be set in code, such as the three-argument constructor.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [RuleRequiredField()][Persistent("StockId")]
        public Stocks Stock
        {
            get { return _Stock; }
            set { SetPropertyValue<Stocks>(nameof(Stock), ref _Stock, value); }
        }

        /// <summary>
        /// decimal(28,8) keeps 20 digits before the decimal point and 8 after it, so 12.5 is stored
        /// as 12.50000000. Every month property below uses the same attributes and setter.
        /// </summary>
        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal January
        {
            get { return _January; }
            // The setter writes through SetPropertyValue, so assigning a value equal to the
            // current one changes nothing.
            set { SetPropertyValue(nameof(January), ref _January, value); }
        }

        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal February
        {
            get { return _February; }
            set { SetPropertyValue(nameof(February), ref _February, value); }
        }

        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal March
        {
            get { return _March; }
            set { SetPropertyValue(nameof(March), ref _March, value); }
        }

        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal April
        {
            get { return _April; }
            set { SetPropertyValue(nameof(April), ref _April, value); }
        }

        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal May
        {
            get { return _May; }
            set { SetPropertyValue(nameof(May), ref _May, value); }
        }

        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal June
        {
            get { return _June; }
            set { SetPropertyValue(nameof(June), ref _June, value); }
        }

        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal July
        {
            get { return _July; }
            set { SetPropertyValue(nameof(July), ref _July, value); }
        }
        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal August
        {
            get { return _August; }
            set { SetPropertyValue(nameof(August), ref _August, value); }
        }

        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal September
        {
            get { return _September; }
            set { SetPropertyValue(nameof(September), ref _September, value); }
        }

        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal October
        {
            get { return _October; }
            set { SetPropertyValue(nameof(October), ref _October, value); }
        }

        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal November
        {
            get { return _November; }
            set { SetPropertyValue(nameof(November), ref _November, value); }
        }

        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember()]
        public decimal December
        {
            get { return _December; }
            set { SetPropertyValue(nameof(December), ref _December, value); }
        }      
      
        
    }
}
