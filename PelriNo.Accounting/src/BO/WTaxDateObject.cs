/*
 * Adds a withholding tax date to the document and tax dates. It overrides the change hook so that
 * a new DocDate is copied into both WTaxDate and TaxDate.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using System;
using PelriNo.BO;
using PelriNo.Interfaces;
using PelriNo.Sys;

namespace PelriNo.Accounting.BO
{
    [DomainComponent]
    [XafDisplayName("Doc Date")]
    public class WTaxDateObject : DocDateObject, IWTaxDate
    {
        public WTaxDateObject(DateTime wtaxDate, DateTime docDate, DateTime taxDate) : base(docDate, taxDate)
        {
            _WTaxDate = wtaxDate;
        }



        private DateTime _WTaxDate;
        [ModelDefault("EditMask", "d")]
        [SysaVelMultipleModuleMember((ModuleValue2.WTax | ModuleValue2.Sales), (ModuleValue2.WTax | ModuleValue2.Purchase))]
        public DateTime WTaxDate
        {
            get { return _WTaxDate; }
            set
            {
                _WTaxDate = value;
                RaisePropertyChanged("WTaxDate");
            }
        }

        /// <summary>
        /// Replaces the base hook without calling it, so the TaxDate copy is repeated here; edits
        /// to WTaxDate or TaxDate do not feed back.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == "DocDate")
            {
                WTaxDate = DocDate;
                TaxDate = DocDate;
            }
        }


    }
}
