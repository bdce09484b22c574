using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.AR;
using PelriNo.Interfaces;
using PelriNo.Attributes;
using PelriNo.Sys;
using System;
using System.ComponentModel;
using PelriNo.Helpers;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{

    /// <summary>
    /// Same rule as for supplier codes: one stock item may hold a given customer code only once for
    /// each customer.
    /// </summary>
    [RuleCombinationOfPropertiesIsUnique("The combination of Debtors and Item code must be unique!", DefaultContexts.Save, "Stock,ItemCode,Debtor")]
    [DefaultListViewOptions(true, NewItemRowPosition.None)]
    [XafDisplayName("Customer Items"), FriendlyKeyProperty(nameof(ItemCode)), SecondaryFriendlyKeyProperty(nameof(Debtor)), SysaVelModuleV2(ModuleValue2.Stocks_EODTransaction), MasterMember(nameof(Stock)), ProcessCurrentObject(false)]
    public class DebtorItems : XPBaseObject, IStockItemCode, IMasterDetailObject
    {
        Guid fId;
        [Key(true), VisibleInDetailView(false), VisibleInListView(false), Browsable(false)]
        public Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue<Guid>(nameof(Id), ref fId, value);
            }
        }
        Stocks fStock;
        /// <summary>
        /// Only stocks with a null or empty ItemTypeCode can be chosen, which leaves out discount
        /// items; the field is read-only and is filled by the master stock.
        /// </summary>
        [Association("DebtorItemsReferencesStocks"), Persistent("StockId"), DisplayName("Stock Code"), DataSourceCriteria("(IsNull(ItemTypeCode) Or ItemTypeCode = '')"), ModelDefault("AllowEdit", "False"), VisibleInDetailView(false), ImmediatePostData]
        public Stocks Stock
        {
            get
            {
                return fStock;
            }
            set
            {
                SetPropertyValue<Stocks>(nameof(Stock), ref fStock, value);
            }
        }
        string fItemCode;
        [RuleRequiredField]
        public string ItemCode
        {
            get
            {
                return fItemCode;
            }
            set
            {
                SetPropertyValue<string>(nameof(ItemCode), ref fItemCode, value);
            }
        }
        string fReference;
        public string Reference
        {
            get
            {
                return fReference;
            }
            set
            {
                SetPropertyValue<string>(nameof(Reference), ref fReference, value);
            }
        }
        /// <summary>
        /// Stored with the customer code; this class only keeps the flag and never reads it itself.
        /// </summary>
        bool fReplaceStockName;
        public bool ReplaceStockName
        {
            get
            {
                return fReplaceStockName;
            }
            set
            {
                SetPropertyValue<bool>(nameof(ReplaceStockName), ref fReplaceStockName, value);
            }
        }
        /// <summary>
        /// ImmediatePostData refreshes DebtorName as soon as the customer changes.
        /// </summary>
        Debtors fDebtor;
        [XafDisplayName("Customer"), ImmediatePostData]
        public Debtors Debtor
        {
            get
            {
                return fDebtor;
            }
            set
            {
                SetPropertyValue<Debtors>(nameof(Debtor), ref fDebtor, value);
            }
        }

        /// <summary>
        /// Returns an empty string rather than null when no customer is set.
        /// </summary>
        [XafDisplayName("Customer Name")]
        public string DebtorName
        {
            get
            {
                if (Debtor != null)
                {
                    return Debtor.CompanyName;
                }
                else
                {
                    return "";
                }
            }
        }

        public DebtorItems(Session session)
            : base(session)
        {
            // This constructor is used when an object is loaded from a persistent storage.
            // Do not place here code that is required for every new object creation within an Application.
            // Place the appropriate code in the loaded event handlers.

        }

        public override void AfterConstruction()
        {
            // Place code that is executed each time a new object is created in this constructor.
            // You cannot place such a code in the constructor of a public persistent class.

            base.AfterConstruction();
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Occurs after a persistent XPO object is changed manually (via code).
            // For example, XPO method XPObject.SetPropertyValue(propertyName, oldValue, newValue) raises this event before performing any other actions.
            // This method applies to objects that are being loaded from persistent storage as well.
            // Do not call the object's Save method or the UnitOfWork's CommitChanges method from the OnChanged method for non-deferred-type (non-deferred) persistent classes.

            base.OnChanged(propertyName, oldValue, newValue);
        }
        protected override void OnLoaded()
        {
            // Occurs after an object is loaded (after its properties are updated with new values) and before it becomes accessible through the UnitOfWork.CollectionChanged event.
            // Occurs after the OnReloaded method.
            // If an object is autoloaded (loaded as a reference to the autoloaded object's property), its OnLoaded method is called after forming the reference to this object.
            // This means that access to the object's reference properties or collections from the OnLoaded method will return references to other persistent objects and collections.

            base.OnLoaded();
        }
        #region IMasterDetailObject
        /// <summary>
        /// The cast sets Stock to null when the master given is not a Stocks instance.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject
        {
            get => Stock;
            set => Stock = value as Stocks;
        }

        #endregion
        
        /// <summary>
        /// Hidden from the UI; it is recomputed on every read, so each access queries the session
        /// again.
        /// </summary>
        [Browsable(false)]
        public bool IsItemCodeInUse => CheckIsItemCodeInUse();

        /// <summary>
        /// True when ValidationHelper returns any non-empty text for this object; no property names
        /// are excluded from the check.
        /// </summary>
        bool CheckIsItemCodeInUse()
        {
            string itemCode = ValidationHelper.ObjectInUseBy(Session, this, Array.Empty<string>());
            if (!string.IsNullOrEmpty(itemCode)) return true;
            return false;
        }

    }
}
