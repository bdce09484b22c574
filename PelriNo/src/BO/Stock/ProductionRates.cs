/*
 * Builds an in-memory screen of production rates for one year that is never saved itself.
 * RefreshData rebuilds its list from the object space given to the constructor. The list holds the
 * saved detail rows for Year, plus one new unsaved row for each active stock that is not bundled,
 * has no item type code and has no row yet. Year changes raise PropertyChanged through the private
 * SetPropertyValue helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Only Save-style actions stay visible. New, navigation and list actions are hidden because
    /// there is exactly one object per screen.
    /// </summary>
    [SysaVelModuleV3(ModuleValue3.IsStock)]
    [NonPersistent()]
    [NavigationItem("Stocks")]
    [XafDisplayName("Production Rates")]
    [ImageName("BO_Price_Item")]
    [Appearance("HideUnusableActions", AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide, TargetItems = "New,SaveAndNew,Delete,PreviousObject,NextObject,ShowListView")]
    public class ProductionRates:INotifyPropertyChanged
    {
        private IObjectSpace objectSpace;
        private int _Year;
        private readonly List<ProductionRateDetails> _ProductionRateDataItems = new List<ProductionRateDetails>();

        public ProductionRates(IObjectSpace objectSpace)
        {
            this.objectSpace = objectSpace;
        }
        [Browsable(false)]
        public IObjectSpace ObjectSpace
        {
            get { return objectSpace; }
        }

        [ValueRange(1900, 9999)]     
        [ModelDefault("DisplayFormat", "####")]
        [ModelDefault("EditMask", "####")]
        [ImmediatePostData()]
        
        public int Year
        {
            get { return _Year; }
            set { SetPropertyValue(nameof(Year), ref _Year, value); }
        }

        
        public List<ProductionRateDetails> ProductionRateDataItems { get { return _ProductionRateDataItems; } }

        /// <summary>
        /// Any unsaved changes in the session are dropped before the list is refilled. For example,
        /// if the filtered stocks are A, B and C and 2024 has saved rows for A and for a now
        /// inactive stock X, the list becomes the X and A rows plus new rows for B and C.
        /// </summary>
        public void RefreshData()
        {
            foreach (var item in objectSpace.ModifiedObjects)
            {
                if (item is ProductionRateDetails)
                {
                    objectSpace.RemoveFromModifiedObjects(item);
                }
            };
            _ProductionRateDataItems.Clear();
            // This cast assumes an XPO object space. Any other kind throws InvalidCastException.
            var session = ((XPObjectSpace)objectSpace).Session;
            // Drops all pending changes in the session, so edits and unsaved new rows from the
            // last refresh are discarded.
            session.DropChanges();
            var stocks = session.Query<Stocks>().Where(o => o.IsActive && string.IsNullOrEmpty(o.ItemTypeCode)&&o.IsBundled==false).ToArray();
            // Loads every saved row for the year, even rows whose stock no longer passes the
            // filter above.
            if (session.Query<ProductionRateDetails>().Where(o => o.Year == Year).Any())
            {
                _ProductionRateDataItems.AddRange(session.Query<ProductionRateDetails>().Where(o => o.Year == Year));
                foreach (var stock in stocks)
                {
                   // Searches the list once for each stock, so only stocks without a row get a new
                   // blank one.
                   if(_ProductionRateDataItems.Where(o => o.Stock == stock).FirstOrDefault()==null)_ProductionRateDataItems.Add(new ProductionRateDetails(session,Year,stock));
                }
            }
            else
            {
                foreach (var stock in stocks)
                {
                    var data = new ProductionRateDetails(session,Year,stock);                   
                    _ProductionRateDataItems.Add(data);
                }
            }
        }

   

        /// <summary>
        /// Raises PropertyChanged only when the value really changes, so setting Year to its
        /// current value notifies no one.
        /// </summary>
        private void SetPropertyValue<T>(string propertyName, ref T property, T newValue)
        {
            if (!Equals(property, newValue))
            {
                property = newValue;
                RaisePropertyChangedEvent(propertyName);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
