using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.Interfaces;
using PelriNo.Sys;
using System;
using System.ComponentModel;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{

    /// <summary>
    /// Saving fails when another row has the same Stock, ItemCode and Creditor, so one stock item
    /// may carry the same supplier code once for each supplier but never twice for the same
    /// supplier.
    /// </summary>
    [RuleCombinationOfPropertiesIsUnique("The combination of Creditors and Item code must be unique!", DefaultContexts.Save, "Stock,ItemCode,Creditor")]
    [XafDisplayName("Supplier Items"), FriendlyKeyProperty(nameof(ItemCode)), SecondaryFriendlyKeyProperty(nameof(Creditor)), SysaVelModuleV2(ModuleValue2.Stocks_EODTransaction), MasterMember(nameof(Stock)), ProcessCurrentObject(false)]
    public class CreditorItems : XPBaseObject, IStockItemCode, IMasterDetailObject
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
        /// The lookup offers only stocks with a null or empty ItemTypeCode, so discount items (type
        /// "D") cannot own supplier codes; the field is read-only and is set through the master
        /// stock's collection.
        /// </summary>
        [Association("CreditorItemsReferencesStocks"), Persistent("StockId"), DisplayName("Stock Code"), DataSourceCriteria("(IsNull(ItemTypeCode) Or ItemTypeCode = '')"), ModelDefault("AllowEdit", "False"), VisibleInDetailView(false), ImmediatePostData]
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
        /// <summary>
        /// Required on save; the uniqueness rule above treats an empty code as a missing value,
        /// never as a valid key.
        /// </summary>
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
        /// ImmediatePostData posts the change at once so CreditorName refreshes in the same view.
        /// </summary>
        Creditors fCreditor;
        [XafDisplayName("Supplier"), ImmediatePostData]
        public Creditors Creditor
        {
            get
            {
                return fCreditor;
            }
            set
            {
                SetPropertyValue<Creditors>(nameof(Creditor), ref fCreditor, value);
            }
        }

        /// <summary>
        /// Not persisted: it is read from the linked supplier each time and returns an empty string
        /// when no supplier is set, so list views never see null.
        /// </summary>
        [XafDisplayName("Supplier Name")]
        public string CreditorName
        {
            get
            {
                if (Creditor != null)
                {
                    return Creditor.CompanyName;
                }
                else
                {
                    return "";
                }
            }
        }

        public CreditorItems(Session session)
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
        /// Lets generic master-detail code set the owner; a master that is not a Stocks instance
        /// becomes null through the cast instead of throwing.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject
        {
            get => Stock;
            set => Stock = value as Stocks;
        }

        #endregion

    }
}
