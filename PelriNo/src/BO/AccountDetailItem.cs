/*
 * Holds one detail line of an account posting in memory, with its GL account, reference, project,
 * department, cost centre, amounts, currency and posting flags. A line is created with a
 * caller-supplied Guid. LoadValues fills its reference data from a source object, and SetAmount
 * fills its foreign and local amounts. The class carries no persistence attributes, so it stays in
 * memory unless some other code stores it.
 */
using System;
using DevExpress.ExpressApp.DC;
using PelriNo.BO.GL;
using System.ComponentModel;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using DevExpress.Persistent.Base;
using PelriNo.BO.Others;
using PelriNo.Interfaces;

namespace PelriNo.BO
{
    [DomainComponent]
    public class AccountDetailItem : IAccountDetailItem, IGLPostingDetailDescription, IGroupPosting, IMultiCurrency, IPostDatedCheque
    {
        public AccountDetailItem(Guid id)
        {
            Id = id;
        }
        public GLAccount GLAccount { get; set; }
        /// <summary>
        /// The setter is protected, so after construction only this class or a subclass can change
        /// the Id.
        /// </summary>
        public Guid Id { get; protected set; }
        public string Description { get; set; }

        public string ReferenceNo { get; set; }
        public Project Project { get; set; }
        public Department Department { get; set; }
        public CostCentre CostCentre { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountLocal { get; set; }
        public decimal LocalOneCentsDiff { get; set; }
        public int Pos { get; set; }
        public IDocBase Doc { get; set; }
        public string DetailDescription { get; set; }
        /// <summary>
        /// New lines default to group posting; callers must set false explicitly to opt out.
        /// </summary>
        bool _GroupPosting = true;

        public bool GroupPosting
        {
            get { return _GroupPosting; }
            set { _GroupPosting = value; }
        }
        /// <summary>
        /// Lines default to not post-dated.
        /// </summary>
        bool _IsPostDatedCheque = false;
        public bool IsPostDatedCheque
        {
            get { return _IsPostDatedCheque; }
            set { _IsPostDatedCheque=value; }
        }

        /// <summary>
        /// Used when foreign and local amounts coincide, e.g. SetAmount(100m) stores Amount = 100
        /// and AmountLocal = 100.
        /// </summary>
        public void SetAmount(decimal amount)
        {
            SetAmount(amount, amount);
        }

        public void SetAmount(decimal amount, decimal amountLocal)
        {
            Amount = amount;
            AmountLocal = amountLocal;
        }

        /// <summary>
        /// Copies each attribute only when sourceObject implements the matching interface; fields
        /// whose interface is absent keep their current values, and a null sourceObject matches
        /// none, so nothing changes.
        /// </summary>
        public void LoadValues(object sourceObject)
        {
            if (sourceObject is ISupportProject)
                Project = (sourceObject as ISupportProject).Project;

            if (sourceObject is ISupportDepartment)
                this.Department = (sourceObject as ISupportDepartment).Department;
            if (sourceObject is ISupportCostCentre)
                this.CostCentre = (sourceObject as ISupportCostCentre).CostCentre;

            if (sourceObject is IReferenceSimple)
                ReferenceNo = (sourceObject as IReferenceSimple).ReferenceNo;


        }

        public Currencies Currency{ get; set; }
        [SysaVelModule1Member(ModuleValue.HCManagement)]
        public decimal CurrencyRate { get; set; }
    }
}
