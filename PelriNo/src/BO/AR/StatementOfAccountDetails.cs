/*
 * Stores a statement-of-account line under a StatementOfAccountData header, together with a copy
 * of the debtor's details. Because the class derives from XPBaseObject without NonPersistent, XPO
 * maps every public read-write property to a column, so all the auto-properties are saved. Only
 * the StatementOfAccount reference goes through SetPropertyValue; the rest are plain
 * auto-properties that raise no change notification. Each row repeats the document side, the
 * matched-document side and the debtor's address, contact, sales and credit data, so each line
 * carries all its figures itself.
 */
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Attributes;
using PelriNo.Common;
using System;
using System.ComponentModel;

namespace PelriNo.BO.AR
{
    [ProcessCurrentObject(true)]
    public class StatementOfAccountDetails : XPBaseObject
    {
        public StatementOfAccountDetails(Session session) : base(session) { }

        /// <summary>
        /// No constructor or AfterConstruction assigns Id, so it stays Guid.Empty until XPO
        /// generates it on save, as Key(true) asks.
        /// </summary>
        [Key(true)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public System.Guid Id
        {
            get;
            set;
        }

        StatementOfAccountData fStatementOfAccountData;
        /// <summary>
        /// Pairs with the header's detail collection through the named association, and the value
        /// is stored in column StatementOfAccountId. This is the only property here that raises a
        /// change notification.
        /// </summary>
        [Association("StatementOfAccountDetailsReferencesStatementOfAccount"), Persistent("StatementOfAccountId")]
        public StatementOfAccountData StatementOfAccount
        {
            get { return fStatementOfAccountData; }
            set
            {
                SetPropertyValue("StatementOfAccount", ref fStatementOfAccountData, value);
            }
        }

        /// <summary>
        /// VisibleInListView(false) hides the column from list views only; the value still shows in
        /// detail views and is still saved.
        /// </summary>
        [VisibleInListView(false)]
        public string DocType
        {
            get;
            set;
        }

        /// <summary>
        /// Browsable(false) hides the property from generated views altogether, while it stays a
        /// stored column.
        /// </summary>
        [Browsable(false)]
        public System.Guid DocumentId
        {
            get;
            set;
        }

        /// <summary>
        /// DateTime properties here are not nullable, so an unset date holds DateTime.MinValue.
        /// </summary>
        public System.DateTime DocumentDate
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public System.DateTime PostingDate
        {
            get;
            set;
        }

        public string DocumentCode
        {
            get;
            set;
        }

        /// <summary>
        /// Size(250) sets the column length to 250 characters.
        /// </summary>
        [Size(250)]
        public string Description
        {
            get;
            set;
        }

        public string ReferenceNo
        {
            get;
            set;
        }

        /// <summary>
        /// Debit and Credit are stored as given, with DebitLocal and CreditLocal beside them.
        /// Nothing here converts between currencies or checks that only one side is non-zero.
        /// </summary>
        public decimal Debit
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public decimal DebitLocal
        {
            get;
            set;
        }

        public decimal Credit
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public decimal CreditLocal
        {
            get;
            set;
        }

        public string CompanyCode
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string CompanyName
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string Status
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string StaffCode
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string ControlAccountCode
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string AreaCode
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string CategoryCode
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string DefaultTerm
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public System.DateTime DueDate
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string DocStaffCode
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string Term
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string ProjectCode
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string ProjectName
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public Boolean IsBouncedCheque
        {
            get;
            set;
        }

        /// <summary>
        /// Balance and BalanceLocal are stored values. This class does not compute them from Debit
        /// and Credit.
        /// </summary>
        [VisibleInListView(false)]
        public decimal Balance
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public decimal BalanceLocal
        {
            get;
            set;
        }

        [Browsable(false)]
        public System.Guid DebtorId
        {
            get;
            set;
        }

        [Browsable(false)]
        public Boolean IsGroupCompany
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a line can have no group company. IsGroupCompany is a separate flag, and
        /// nothing here keeps the two consistent.
        /// </summary>
        [Browsable(false)]
        public System.Guid? GroupCompanyId
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string CurrencyCode
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string CurrencyName
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string Address1
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string Address2
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string Address3
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string Address4
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string PhoneNo1
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string PhoneNo2
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string FaxNo1
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string FaxNo2
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string ContactPerson
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string RegistrationNo
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string CompanyName2
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string SalesPersonName
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string SalesPersonMobileNo
        {
            get;
            set;
        }
        [VisibleInListView(false)]
        public string SalesPersonEmail
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string BusinessNature
        {
            get;
            set;
        }
        [VisibleInListView(false)]
        public string BranchCode
        {
            get;
            set;
        }
        [VisibleInListView(false)]
        public StatementCycle StatementCycle
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public decimal CreditLimit
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string DebtorBranchCode
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string BusinessStyle
        {
            get;
            set;
        }

        /// <summary>
        /// CurrentBalance is stored alongside Balance and is not derived from it or from any other
        /// field here.
        /// </summary>
        public decimal CurrentBalance
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, unlike the tax amounts below, so a document amount that was never set stays
        /// null instead of reading as 0.
        /// </summary>
        [VisibleInListView(false)]
        public decimal? DocumentAmount
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public decimal DocumentTaxableAmt
        {
            get;
            set;
        }


        [VisibleInListView(false)]
        public decimal DocumentTaxTAmt
        {
            get;
            set;
        }


        [VisibleInListView(false)]
        public decimal DocumentWTaxTAmt
        {
            get;
            set;
        }


        /// <summary>
        /// Nullable, so a line can leave the matched amount null. MatchedDocumentDate is not
        /// nullable and reads DateTime.MinValue when left unset.
        /// </summary>
        [VisibleInListView(false)]
        public decimal? MatchedDocumentAmt
        {
            get;
            set;
        }


        [VisibleInListView(false)]
        public string MatchedDocumentCode
        {
            get;
            set;
        }


        [VisibleInListView(false)]
        public DateTime MatchedDocumentDate
        {
            get;
            set;
        }


        [VisibleInListView(false)]
        public string MatchedDocumentRef
        {
            get;
            set;
        }

        [VisibleInListView(false)]
        public string MatchedDocumentType
        {
            get;
            set;
        }

        /// <summary>
        /// Size(-1) removes the length limit, so this column takes text of any length, unlike
        /// Description's 250.
        /// </summary>
        [VisibleInListView(false), Size(-1)]
        public string DetailDescription { get; set; }
    }
}
