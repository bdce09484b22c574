/*
 * Represents one document line in a non-persistent list used to split a matched payment across
 * projects. SetPayForProjectDetail must run first: it stores the matched payment, any existing
 * per-project match record, the parent PayForProject and the amount already paid, all of which the
 * Payment setter reads. Setting Payment, directly or through Matched and AutoMatch, creates,
 * updates or removes an AR or AP per-project match record, and the setter then recomputes the
 * parent's unmatched amount and total from the Payment of each line. Doc must be assigned before
 * the Type, Doc # and Description columns are read.
 */
using System;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using PelriNo.Sys;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp;
using DevExpress.Xpo.Metadata;
using PelriNo;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using System.Linq.Expressions;

namespace PelriNo.Common
{
    #region PayForProjectDetails
    [NonPersistent]
    [DomainComponent]
    [DevExpress.ExpressApp.DefaultListViewOptions(true,NewItemRowPosition.None)]
    [DevExpress.ExpressApp.Model.ModelDefault("IsFooterVisible", "true")]
    [DevExpress.ExpressApp.Model.ModelDefault("HideToolBar", "true")]
    public class PayForProjectDetails : PersistentBase
    {
        private PelriNo.BO.IAccountDoc fDoc;
        /// <summary>
        /// isAR fixes, for the object's lifetime, whether Payment creates AR or AP per-project
        /// match records.
        /// </summary>
        public PayForProjectDetails(Session session, bool isAR)
            : base(session)
        {
            fisAR = isAR;
        }
        public void SetPayForProjectDetail(PelriNo.Interfaces.IMatchedDataByProject matchedProjectData, decimal TotalMatchedAmount, PelriNo.Interfaces.IMatchedData matchedData, PayForProject payForProject)
        {   
            // Null arguments keep the match records already stored, while the parent and the paid
            // total are always replaced.
            if (matchedData != null)
                fMatchedData = matchedData;
            if (matchedProjectData != null)
            {
                fMatchedProjectData = matchedProjectData;           
            }
            
            fPayForProject = payForProject;
            fTotalPaid = TotalMatchedAmount;
        }
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public PelriNo.BO.IAccountDoc Doc
        {
            get { return fDoc; }
            set{fDoc = value;}
        }
        [XafDisplayName("Type")]
        public string PayForType
        {
            get { return fDoc.JournalType; }
        }
        [XafDisplayName("Doc #")]
        public string PayForCode
        {
            get { return fDoc.DocCode; }
        }
        public string Description
        {
            get { return fDoc.Description; }
        }
        
        private  Interfaces.IMatchedDataByProject fMatchedProjectData;
        private Interfaces.IMatchedData fMatchedData;
        private bool fisAR;
        private PayForProject fPayForProject;
        [SysaVelModule1Member(ModuleValue.Project)]
        public PelriNo.BO.Others.Project Project
        {
            get
            {
                return fProject;
            }
            set
            {
                fProject = value;
            }
        }
        
        [VisibleInListView(false)]
        public decimal TotalPaid
        {
            get
            {
                return fTotalPaid;
            }
        }
        public decimal Amount
        {
            get { return fAmount; }
            set { fAmount = value; }
        }
       
        /// <summary>
        /// Includes the current Payment: Amount 100, paid 30 and Payment 20 leave 50 outstanding.
        /// </summary>
        public decimal Outstanding
        {
            get { return Amount - fTotalPaid - Payment; }
        }
        /// <summary>
        /// Checking allocates as much as possible and unchecking clears the payment.
        /// ImmediatePostData posts the change at once, so the new Payment shows.
        /// </summary>
        [ImmediatePostData]
        public bool Matched
        {
            get { return Payment > 0; }
            set
            {
                if (value)
                    MatchAll();
                else ClearMatch();
            }
        }
        void ClearMatch()
        {
            Payment = 0;
        }
        void MatchAll()
        {
            // With Amount 100, paid 30 and Payment 0, Outstanding is 70; if the parent has 50
            // unmatched, Payment becomes 50.
            Payment = Math.Min(this.Outstanding, fPayForProject.UnmatchedAmount);
        }
        /// <summary>
        /// Returns false when nothing could be allocated, for example when the parent has no
        /// unmatched amount left.
        /// </summary>
        internal bool AutoMatch()
        {
            MatchAll();
            return Payment > 0;
        }
        /// <summary>
        /// The parent payment's amount minus the Payment of every line, this one included: 500 with
        /// lines at 200 and 100 leaves 200.
        /// </summary>
        public decimal GetUnmatchedAmount()
        {
            decimal matched = fPayForProject.Payment.Amount;
            decimal allocated =
            (from c in this.fPayForProject.PayForProjectDetails
            select c.Payment).Sum();
            return matched - allocated;       
        }
        [ImmediatePostData]
        public decimal Payment
        {
            // The value is stored in the per-project match record, so a line without one reads as
            // 0.
            get 
            {
                if (fMatchedProjectData != null)
                    return fMatchedProjectData.Payment;
                else return 0;
            }
            set
            {
                // An existing record is zeroed first. A negative value, or a missing matched
                // payment, then leaves it at 0 rather than at the old amount.
                if (fMatchedProjectData != null)
                    fMatchedProjectData.Payment = fMatchedProjectData.PaymentLocal = fMatchedProjectData.PayForAmountLocal = 0;
                // b is what remains payable on the document, and a larger value is capped to it:
                // Amount 100 with 30 paid caps 90 to 70.
                decimal p = value, b = Amount - fTotalPaid;                
                if (p > 0)
                {
                    if (fMatchedData != null)  
                    {  
                        if (fMatchedProjectData == null)
                        {
                            Session session = this.Session;
                            if (fisAR)
                            {
                                fMatchedProjectData = new BO.AR.ARMatchedDataByProject(session);
                                if (p > b)
                                    value = b;
                                (fMatchedProjectData as BO.AR.ARMatchedDataByProject).ARMatchedData = fMatchedData as BO.AR.ARMatchedData; 
                                fMatchedProjectData.Payment = value;
                                // The local amounts multiply the capped value by the currency rate
                                // of the payment's document and of this document, rounded with
                                // AdjustmentHelper.RoundUp to 2 decimals, midpoint away from zero;
                                // for example, 70 at rate 1.5 gives 105.00.
                                fMatchedProjectData.PaymentLocal = AdjustmentHelper.RoundUp(value * fMatchedData.GetPaymentObject().Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                                fMatchedProjectData.PayForAmountLocal = AdjustmentHelper.RoundUp(value * fDoc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                                // The new record is linked to this line's Project and added to the
                                // matched payment's per-project collection.
                                fMatchedProjectData.PayForProject = this.Project;
                                (fMatchedData as BO.AR.ARMatchedData).ARMatchedDataByProject.Add(fMatchedProjectData as BO.AR.ARMatchedDataByProject);
                              
                            }
                            else
                            {
                                // Same steps as the AR branch, using the AP record and collection
                                // types.
                                fMatchedProjectData = new BO.AP.APMatchedDataByProject(session); 
                                if (p > b)
                                    value = b;

                                (fMatchedProjectData as BO.AP.APMatchedDataByProject).APMatchedData = fMatchedData as BO.AP.APMatchedData; 
                                fMatchedProjectData.Payment = value;
                                fMatchedProjectData.PaymentLocal = AdjustmentHelper.RoundUp(value * fMatchedData.GetPaymentObject().Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                                fMatchedProjectData.PayForAmountLocal = AdjustmentHelper.RoundUp(value * fDoc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                                fMatchedProjectData.PayForProject = this.Project;
                                (fMatchedData as BO.AP.APMatchedData).APMatchedDataByProject.Add(fMatchedProjectData as BO.AP.APMatchedDataByProject); 
                            }
                        }
                        else
                        {
                            // On an existing record Payment, PaymentLocal and PayForAmountLocal
                            // are set again from the new value.
                            if (p > b)
                                value = b;
                         
                            fMatchedProjectData.Payment = value;
                            fMatchedProjectData.PaymentLocal = AdjustmentHelper.RoundUp(value * fMatchedData.GetPaymentObject().Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            fMatchedProjectData.PayForAmountLocal = AdjustmentHelper.RoundUp(value * fDoc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                        }
                    }
                }
                else
                {
                    // A zero payment removes the record from the matched payment's collection with
                    // DeleteObjectOnRemove set, so XPO deletes it. The reference is cleared, so a
                    // later positive value creates a new record.
                    if (p == 0)
                    {
                        if (fisAR)
                        {   
                            if (fMatchedData != null)
                            {
                                (fMatchedData as BO.AR.ARMatchedData).ARMatchedDataByProject.DeleteObjectOnRemove = true;
                                (fMatchedData as BO.AR.ARMatchedData).ARMatchedDataByProject.BaseRemove(fMatchedProjectData as BO.AR.ARMatchedDataByProject); 
                                fMatchedProjectData = null;
                            }
                        }
                        else
                        {
                            if (fMatchedData != null)
                            {
                                (fMatchedData as BO.AP.APMatchedData).APMatchedDataByProject.DeleteObjectOnRemove = true;
                                (fMatchedData as BO.AP.APMatchedData).APMatchedDataByProject.BaseRemove(fMatchedProjectData as BO.AP.APMatchedDataByProject); 
                                fMatchedProjectData = null;
                            }
                        }
                    }
                }
                // Totals are recomputed from all lines after every change, so they match the lines
                // whichever line was edited.
                fPayForProject.UnmatchedAmount = GetUnmatchedAmount();
                Interfaces.IMatchedData matchedData = fMatchedData;
                decimal totalPayment =
                  (from d in this.fPayForProject.PayForProjectDetails
                  select d.Payment).Sum();
                fPayForProject.TotalPayment = totalPayment;
                matchedData.PayForProjectTotalAmount = totalPayment;
                // Notifies bound views that Payment changed so they can show the new value.
                this.RaisePropertyChangedEvent("Payment");
            }

        }
        private decimal fTotalPaid;
        private decimal fAmount;
        private PelriNo.BO.Others.Project fProject;
    }
    #endregion
}
