/*
 * Non-persistent wizard object: the user picks a tax code and enters an advised code and
 * description, and UpdateTaxCode copies them onto the chosen code and saves it.
 */
using System.ComponentModel;
using DevExpress.Xpo;
using PelriNo.BO.GST;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// Wizard object that leads the user to the tax code a tax code should have; Finish writes the
    /// advised code and description into it.
    /// </summary>
    [NonPersistent]
    public class TaxCodeAdvisor : XPBaseObject
    {
        public TaxCodeAdvisor(Session session) : base(session) { }

        int fId;
        [Key, Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        TaxCodes fTaxCode;
        public TaxCodes TaxCode
        {
            get { return fTaxCode; }
            set { SetPropertyValue<TaxCodes>(nameof(TaxCode), ref fTaxCode, value); }
        }

        string fAdvisedTaxCode;
        public string AdvisedTaxCode
        {
            get { return fAdvisedTaxCode; }
            set { SetPropertyValue<string>(nameof(AdvisedTaxCode), ref fAdvisedTaxCode, value); }
        }

        string fAdvisedDescription;
        public string AdvisedDescription
        {
            get { return fAdvisedDescription; }
            set { SetPropertyValue<string>(nameof(AdvisedDescription), ref fAdvisedDescription, value); }
        }

        public void UpdateTaxCode()
        {
            // Without a tax code or an advised code nothing happens, so an empty advice never
            // blanks the existing code.
            if (TaxCode == null || string.IsNullOrEmpty(AdvisedTaxCode))
                return;
            TaxCode.TaxCode = AdvisedTaxCode;
            // The code is always replaced, but an empty advised description keeps the current
            // description.
            if (!string.IsNullOrEmpty(AdvisedDescription))
                TaxCode.Description = AdvisedDescription;
            // Save is called on the tax code itself; this wizard object is not persisted.
            TaxCode.Save();
        }
    }
}
