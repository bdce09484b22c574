/*
 * Abstract XPO base for a stock line: a Guid-keyed item that points to a Stocks record and carries
 * a description, a unit of measure and a quantity. Picking a Stock in the UI posts immediately and
 * resets UOM through the overridable GetDefaultUOM. The Stock lookup offers only active,
 * non-bundled stocks, and the UOM lookup only active units of the chosen stock.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;
using System.Linq;
using PelriNo.BO;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Sys.Attributes;
using Xpand.Persistent.Base.Xpo;

namespace PelriNo.Base
{
    [NonPersistent]
    [AutoWidth(false)]
    public abstract class StockItemBase : XPBaseObject
    {

        public StockItemBase(Session session) : base(session) { }

        private Guid fId;
        [Key(true)]
        public Guid Id { get => fId;
            set => SetPropertyValue("Id", ref fId, value); }


     
        private Stocks _Stock;
        [Persistent("StockId"), ImmediatePostData, DataSourceCriteria("IsActive And IsBundled = False")]
        public Stocks Stock
        {
            get => _Stock; set
            {
                SetPropertyValue("Stock", ref _Stock, value);
                // Skipped while XPO loads or saves, so a stored UOM is not replaced by the default
                // on reload; only user or code changes reset it.
                if (!IsLoading && !IsSaving) UOM = GetDefaultUOM();
            }
        }
        private string fDescription;
        public string Description
        {
            get => fDescription;
            set => SetPropertyValue("Description", ref fDescription, value);
        }

        private UOMs fUOM;
        [Persistent("UOMId"), DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        public UOMs UOM
        {
            get => fUOM;
            set => SetPropertyValue("UOM", ref fUOM, value);
        }

        private decimal fQty;
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(QtyRounding))]
        public decimal Qty
        {
            get => fQty;
            set => SetPropertyValue("Qty", ref fQty, value);
        }

        public virtual UOMs GetDefaultUOM()
        {
            if (Stock == null)
                return null;
            // Returns null when no unit of the stock is flagged as base; if several are flagged,
            // the first in collection order wins.
            return Stock.UOMsCollection.FirstOrDefault(o => o.IsBaseUOM);
        }


    }
}
