/*
 * Internal contract for a document raised against a creditor: read-only id, code, date and
 * creditor, settable description, goods-removed flag and record, tax and net totals in both
 * document and local amounts, and its taxable detail lines.
 */
using System;
using System.Collections.Generic;
using PelriNo.BO;
using PelriNo.BO.AP;
using PelriNo.BO.GL;

namespace PelriNo.Interfaces
{
    internal interface IK1ByForwarder
    {
        Guid Id { get; }
        string DocCode { get; }
        DateTime DocDate { get; }
        Creditors Creditor { get; }
        string Description { get; set; }
        bool IsK1GoodsRemoved { get; set; }
        K1GoodsRemoved K1GoodsRemoved { get; set; }
        decimal TaxTotalAmount { get; set; }
        decimal TaxTotalAmountLocal { get; set; }
        decimal NetTotalAmount { get; set; }
        decimal NetTotalAmountLocal { get; set; }
        IList<ITaxableAccountDetailItem> DetailItems { get; }
    }
}
