/*
 * Thin wrappers that run accounts receivable stored procedures through an XPO Session and return
 * the results in different shapes: raw rows, mapped objects or data views. Parameters are passed
 * positionally as OperandValue, so their order has to match the procedure's parameter order.
 */
using System;
using System.Collections.Generic;

using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;

using PelriNo.Sys;
using PelriNo.BO.GL;
using PelriNo.Interfaces;

namespace PelriNo.BO.AR
{
    public static class SprocHelper
    {
        public static SelectedData ExecSP_ARKnockOffList_Select(Session session, Guid DebtorId)
        {
            // Takes the debtor id as the only parameter and returns the raw result rows.
            return session.ExecuteSproc("QSP_ARKnockOffList_Select", new OperandValue(DebtorId));
        }

        public static SelectedData ExecSP_ARMatchedOutstandingList_Get(Session session, Guid ARTranId, Guid GLAccountId)
        {
            return session.ExecuteSproc("QSP_ARMatchedOutstandingList_Get", new OperandValue(ARTranId), new OperandValue(GLAccountId));
        }

        public static ICollection<AROutstandingObject> ExecSP_ARMatchedOutstandingList_GetIntoObjects(Session session, Guid ARTranId, Guid GLAccountId)
        {
            // Maps each result row onto an AROutstandingObject by matching result columns to the
            // class's members.
            return session.GetObjectsFromSproc<AROutstandingObject>("QSP_ARMatchedOutstandingList_Get", new OperandValue(ARTranId), new OperandValue(GLAccountId));
        }

        public static XPDataView ExecSP_ARMatchedOutstandingList_GetIntoDataView(Session session, Guid ARTranId, Guid GLAccountId)
        {
            // Builds a new view whose columns come from AROutstandingObject's class info and fills
            // it with the raw result rows.
            SelectedData selectedData = session.ExecuteSproc("QSP_ARMatchedOutstandingList_Get", new OperandValue(ARTranId), new OperandValue(GLAccountId));
            return new XPDataView(session.Dictionary, session.GetClassInfo(typeof(AROutstandingObject)), selectedData);
        }

        public static void ExecSP_ARMatchedOutstandingList_GetIntoDataView(XPDataView dataView, Session session, Guid ARTranId, Guid GLAccountId)
        {
            // Refills a caller's existing view: its properties are defined from
            // AROutstandingObject first, so the loaded rows have columns to fill.
            SelectedData selectedData = session.ExecuteSproc("QSP_ARMatchedOutstandingList_Get", new OperandValue(ARTranId), new OperandValue(GLAccountId));
            dataView.PopulateProperties(session.GetClassInfo(typeof(AROutstandingObject)));
            dataView.LoadData(selectedData);
        }
    }
}
