/*
 * Renumbers items as "1", "2" and so on in Pos order, clearing Numbering to null for items with no
 * stock, subtotal lines and bundle sub-items. For example, item, subtotal, item gives "1", null,
 * "2".
 */
using PelriNo.BO.Stock;
using PelriNo.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.Helpers
{
    public static class AutoNumberingHelper
    {
        public static void ResetNumbers(IEnumerable<INumbering> items)
        {
            int itemNumber = 1;
            foreach (INumbering item in items.OrderBy(o => o.Pos))
            {
                if (item.Stock == null || item.Stock is SubtotalItems || (item is IStockBundle && (item as IStockBundle).IsSubItem))
                    item.Numbering = null;
                else
                {
                    item.Numbering = itemNumber.ToString();
                    itemNumber++;
                }
            }
        }
    }
}
