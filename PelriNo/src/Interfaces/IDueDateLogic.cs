/*
 * Supplies domain logic for IDueDate. UpdateDueDate sets DueDate through Terms.GetDueDate from the
 * instance's Term and the given as-of date, overwriting any earlier due date.
 */
using System;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.Persistent.Base.ReportsV2;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using PelriNo.BO.Maint;
using PelriNo.BO.AR;
using PelriNo.BO.AP;
namespace PelriNo.Interfaces
{
    [DomainLogic(typeof(IDueDate))]
    public static class IDueDateLogic
    {
        public static void UpdateDueDate(IDueDate instance, DateTime asOfDate)
        {
            instance.DueDate = PelriNo.BO.Maint.Terms.GetDueDate(instance.Term, asOfDate);
        }
    }
}
