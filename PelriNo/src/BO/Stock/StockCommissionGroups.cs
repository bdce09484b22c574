/*
 * Defines a commission group master record that users reach from the Stocks navigation. A group is
 * keyed by a database-generated integer Id and identified to users by its required, unique
 * GroupCode. Each group carries a commission type and a by-date setting. It owns its
 * StockCommissionRate rows through an aggregated association, so the rates belong to the group and
 * go with it. New groups start active.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.ValidationRules;
using System.ComponentModel;

namespace PelriNo.BO.Stock
{
    [DefaultProperty(nameof(GroupCode))]
    [FriendlyKeyProperty(nameof(GroupCode))]
    [RuleObjectNotInUse]
    [ModelDefault("IsCloneable", "True")]
    [DefaultClassOptions]
    [NavigationItem("Stocks"),XafDisplayName("Commission Groups")]
    [SysaVelStarterPackPlusModule("")]
    [SysaVelModuleV2(ModuleValue2.StockModule)]
    [ImageName("BO_ARCN")]
    public class StockCommissionGroups : XPBaseObject
    {
        private int fId;
        private string fGroupCode;
        private string fDescription;
        private bool fIsActive;
        private CommissionType fCommissionType;
        private CommissionByDate fCommissionByDate;

        public StockCommissionGroups(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            // Every newly created group defaults to active before the base initialisation runs.
            IsActive = true;
            base.AfterConstruction();
        }

        /// <summary>
        /// Key(true) makes the database generate the integer Id, so it is never set by hand on new
        /// records.
        /// </summary>
        [Key(true)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Id
        {
            get
            {
                return fId;
            }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        /// <summary>
        /// Limited to 20 characters. Marked NonCloneable, so a copied group starts with no code and
        /// must receive a new one to pass the required and unique rules.
        /// </summary>
        [Size(20)]
        [NonCloneable]
        [ExcelTemplateMember]
        [RuleUniqueValue]
        [RuleRequiredField]
        public string GroupCode
        {
            get
            {
                return fGroupCode;
            }
            set
            {
                SetPropertyValue(nameof(GroupCode), ref fGroupCode, value);
            }
        }

        [ExcelTemplateMember]
        public string Description
        {
            get
            {
                return fDescription;
            }
            set { SetPropertyValue(nameof(Description), ref fDescription, value); }
        }

        [XafDisplayName("Active")]
        public bool IsActive
        {
            get
            {
                return fIsActive;
            }
            set { SetPropertyValue(nameof(IsActive), ref fIsActive, value); }
        }

        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public CommissionType CommissionType
        {
            get
            {
                return fCommissionType;
            }
            set { SetPropertyValue(nameof(CommissionType), ref fCommissionType, value); }
        }

        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public CommissionByDate CommissionByDate
        {
            get
            {
                return fCommissionByDate;
            }
            set { SetPropertyValue(nameof(CommissionByDate), ref fCommissionByDate, value); }
        }

        /// <summary>
        /// The association name must match the one on StockCommissionRate.CommissionGroup for XPO
        /// to pair the two ends.
        /// </summary>
        [Association("CommissionRateReferencesCommissionGroups", typeof(StockCommissionRate)), Aggregated]
        public XPCollection<StockCommissionRate> CommissionRates => GetCollection<StockCommissionRate>(nameof(CommissionRates));

    }
}
