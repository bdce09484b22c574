/*
 * Two flag enums with identical members for sorting packing and picking lists by stock code or
 * name.
 */
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using DevExpress.ExpressApp.DC;
using System;

namespace PelriNo.BO.Sales
{
    [Flags]
    public enum PackingListSortingItem
    {
        StockCode = 0,
        StockName = 1
    }
    [Flags]
    public enum PickingListSortingItem
    {
        StockCode = 0,
        StockName = 1
    }
}
