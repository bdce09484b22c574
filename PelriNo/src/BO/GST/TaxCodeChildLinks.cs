/*
 * Links a child tax code to a parent tax code and keeps the parent's rate equal to the sum of its
 * children's rates. Each parent and child pair may occur only once. The child picker offers only
 * active, non-consolidated codes of the parent's direction. On load the link checks whether the
 * parent tax code is in use, and if it is, the New, Delete and SaveAndNew actions are hidden and
 * every field is disabled. The parent's rate is recomputed when a link's TaxCode changes and again
 * after a link is deleted.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys;
using System;
using System.ComponentModel;
using PelriNo.Helpers;
using System.Linq;

namespace PelriNo.BO.GST
{
    [SysaVelModule(ModuleValue.ACCRCVBLE | ModuleValue.ACCPYBL | ModuleValue.PRCHSE | ModuleValue.SLS | ModuleValue.CNTRCT)]
    [Country("LK")]
    [RuleCombinationOfPropertiesIsUnique("ParentTaxCode;TaxCode")]
    [Appearance("TaxCodeChildLinks_HiddenActions", AppearanceItemType = "Action", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide, TargetItems = "New;Delete;SaveAndNew", Criteria = "IsTaxCodeInUse")]
    [Appearance("TaxCodeChildLinks_Disabled", TargetItems = "*", Enabled = false, Criteria = "IsTaxCodeInUse")]
    public class TaxCodeChildLinks : XPBaseObject, IPosition
    {
        private Guid _Id;
        private int _Pos;
        private TaxCodes _ParentTaxCode;
        private TaxCodes _TaxCode;
        private bool _IsTaxCodeInUse;

        public TaxCodeChildLinks(Session session) : base(session) { }

        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get { return _Pos; }
            set { SetPropertyValue(nameof(Pos), ref _Pos, value); }
        }

        /// <summary>
        /// One end of the association that fills the parent's TaxCodeChildLinksCollection, which
        /// OnChanged and OnDeleted sum over.
        /// </summary>
        [Association("TaxCodeChildLinksReferencesTaxCodes"), VisibleInListView(false), VisibleInDetailView(false)]
        [XafDisplayName("Parent Tax Code"), Persistent("ParentTaxCodeId"), RuleRequiredField]
        public TaxCodes ParentTaxCode
        {
            get { return _ParentTaxCode; }
            set { SetPropertyValue(nameof(ParentTaxCode), ref _ParentTaxCode, value); }
        }

        [XafDisplayName("Tax Code"), Persistent("TaxCodeId"), RuleRequiredField]
        [DataSourceCriteriaProperty("TaxCriteria")]
        public TaxCodes TaxCode
        {
            get { return _TaxCode; }
            set { SetPropertyValue(nameof(TaxCode), ref _TaxCode, value); }
        }

        /// <summary>
        /// An output parent offers output codes, a non-output parent offers non-output codes, and a
        /// link with no parent yet offers codes of either direction. Consolidated tax types are
        /// excluded in every case.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public CriteriaOperator TaxCriteria
        {
            get
            {
                if (ParentTaxCode != null && ParentTaxCode.IsOutputTax)
                    return CriteriaOperator.Parse("IsActive = True And IsOutputTax = True And TaxType.TaxType != 'Consolidated'");
                else if (ParentTaxCode != null && !ParentTaxCode.IsOutputTax)
                    return CriteriaOperator.Parse("IsActive = True And IsOutputTax = False And TaxType.TaxType != 'Consolidated'");
                else return CriteriaOperator.Parse("IsActive = True And TaxType.TaxType != 'Consolidated'");
            }
        }

        /// <summary>
        /// Set only in OnLoaded, so it stays false for a link created in this session and is not
        /// refreshed by later changes.
        /// </summary>
        [Browsable(false)]
        public bool IsTaxCodeInUse => _IsTaxCodeInUse;

        bool CheckIsTaxCodeInUse()
        {
            // The parent counts as in use when ObjectInUseBy returns any non-empty text for it.
            string objectInUseBy = ValidationHelper.ObjectInUseBy(Session, this.ParentTaxCode, "TaxCodeChildLinks");
            if (!string.IsNullOrEmpty(objectInUseBy))
                return true;
            else return false;
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            this._IsTaxCodeInUse = CheckIsTaxCodeInUse();
        }

        /// <summary>
        /// After any change of child, the parent's rate is reset to the sum of all its children's
        /// rates. For example, children at 8 and 2.5 give 10.5. Nothing is done while loading or
        /// before ParentTaxCode is set, and a child without a TaxCode counts as zero.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(TaxCode) && !IsLoading && ParentTaxCode != null)
            {
                ParentTaxCode.TaxRate = ParentTaxCode.TaxCodeChildLinksCollection.Sum(o => o.TaxCode?.TaxRate ?? 0);
            }
        }

        /// <summary>
        /// Recorded in OnDeleting so that OnDeleted still knows which parent to recompute after
        /// this link is removed.
        /// </summary>
        private TaxCodes deletedTaxParent;
        protected override void OnDeleting()
        {
            deletedTaxParent = ParentTaxCode;
            base.OnDeleting();
        }

        protected override void OnDeleted()
        {
            base.OnDeleted();
            // QueryInTransaction also sees this session's uncommitted changes. The rate is summed
            // over the children still in the parent's collection, so children at 8 and 2.5 leave a
            // rate of 8 once the 2.5 link is deleted.
            var tax = Session.QueryInTransaction<TaxCodes>().Where(o => o.Id == deletedTaxParent.Id).FirstOrDefault();
            tax.TaxRate = tax.TaxCodeChildLinksCollection.Sum(o => o.TaxCode?.TaxRate ?? 0);
        }
    }
}
