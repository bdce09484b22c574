/*
 * Persists banking options tied to a GL account: an optional overdraft limit, the account and
 * charges text used for bank charges, and three numbering schemes, for OR documents, PV documents
 * and cheques. Each scheme keeps its own on switch, format id and next number; OR and PV also keep
 * format text and flags for monthly or per-project reset. The class only stores these values
 * through XPO and holds no code that reads or advances the counters.
 */
using System;

using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Base.ReportsV2;

using PelriNo.Sys;
using PelriNo.Attributes;

namespace PelriNo.BO.GL
{
    [SysaVelModule(ModuleValue.INV, ModuleValue.ACC, ModuleValue.PROJ),SysaVelFreeModule]
    public class BankAccountSettings : XPBaseObject
    {
        public BankAccountSettings(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();


        }

        int fId;
        /// <summary>
        /// Key(true) has XPO generate the integer key when a new row is saved.
        /// </summary>
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        GLAccount fGLAccount;
        /// <summary>
        /// Stored in column GLAccountId; no code in this class limits how many settings rows may
        /// point at the same account.
        /// </summary>
        [Persistent("GLAccountId")]
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue<GLAccount>("GLAccount", ref fGLAccount, value); }
        }

        /// <summary>
        /// Nullable so that "no limit" (null) stays distinct from a limit of zero.
        /// </summary>
        Nullable<decimal> fOverDraftLimit;
        public Nullable<decimal> OverDraftLimit
        {
            get { return fOverDraftLimit; }
            set { SetPropertyValue<Nullable<decimal>>("OverDraftLimit", ref fOverDraftLimit, value); }
        }

        GLAccount fBankChargesAccount;
        /// <summary>
        /// The lookup offers only active accounts that are not sub-accounts and either have no
        /// SpecialAccount or one whose Id is in the listed set; BankCharges.GLAccount uses the same
        /// filter.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Persistent("BankChargesAccountId")]
        public GLAccount BankChargesAccount
        {
            get { return fBankChargesAccount; }
            set { SetPropertyValue<GLAccount>("BankChargesAccount", ref fBankChargesAccount, value); }
        }

        string fBankCharges;
        /// <summary>
        /// The regex mask accepts only digits, '.' and '%', in any order, up to the 20 characters
        /// allowed by Size(20), so both a plain figure such as 5.00 and a percentage such as 1.5%
        /// can be typed.
        /// </summary>
        [ModelDefault("EditMask", "[\\%\\.0-9]*"), ModelDefault("EditMaskType", "RegEx"), ExcelTemplateMember, Size(20)]
        public string BankCharges
        {
            get { return fBankCharges; }
            set { SetPropertyValue<string>("BankCharges", ref fBankCharges, value); }
        }

        bool fUseOwnOR;
        public bool UseOwnOR
        {
            get { return fUseOwnOR; }
            set { SetPropertyValue<bool>("UseOwnOR", ref fUseOwnOR, value); }
        }

        string fFormatOR;
        [Size(50)]
        public string FormatOR
        {
            get { return fFormatOR; }
            set { SetPropertyValue<string>("FormatOR", ref fFormatOR, value); }
        }



        /// <summary>
        /// Null means no OR format id has been chosen, which is distinct from an id of 0.
        /// </summary>
        Nullable<int> fFormatORId;
        public Nullable<int> FormatORId
        {
            get { return fFormatORId; }
            set { SetPropertyValue<Nullable<int>>("FormatORId", ref fFormatORId, value); }
        }

        /// <summary>
        /// Plain int counter; AfterConstruction sets nothing, so a new row starts at 0.
        /// </summary>
        int fNextNumberOR;
        public int NextNumberOR
        {
            get { return fNextNumberOR; }
            set { SetPropertyValue<int>("NextNumberOR", ref fNextNumberOR, value); }
        }

        /// <summary>
        /// The monthly and per-project reset flags are independent booleans; nothing in this class
        /// stops both from being true at once.
        /// </summary>
        bool fIsResetMonthlyRunningOR;
        public bool IsResetMonthlyRunningOR
        {
            get { return fIsResetMonthlyRunningOR; }
            set { SetPropertyValue<bool>("IsResetMonthlyRunningOR", ref fIsResetMonthlyRunningOR, value); }
        }

        bool fIsResetPerProjectRunningOR;
        public bool IsResetPerProjectRunningOR
        {
            get { return fIsResetPerProjectRunningOR; }
            set { SetPropertyValue<bool>("IsResetPerProjectRunningOR", ref fIsResetPerProjectRunningOR, value); }
        }

        /// <summary>
        /// The PV fields mirror the OR group above: switch, 50-character format text, nullable
        /// format id, next number and the two reset flags.
        /// </summary>
        bool fUseOwnPV;
        public bool UseOwnPV
        {
            get { return fUseOwnPV; }
            set { SetPropertyValue<bool>("UseOwnPV", ref fUseOwnPV, value); }
        }

        string fFormatPV;
        [Size(50)]
        public string FormatPV
        {
            get { return fFormatPV; }
            set { SetPropertyValue<string>("FormatPV", ref fFormatPV, value); }
        }

        Nullable<int> fFormatPVId;
        public Nullable<int> FormatPVId
        {
            get { return fFormatPVId; }
            set { SetPropertyValue<Nullable<int>>("FormatPVId", ref fFormatPVId, value); }
        }

        int fNextNumberPV;
        public int NextNumberPV
        {
            get { return fNextNumberPV; }
            set { SetPropertyValue<int>("NextNumberPV", ref fNextNumberPV, value); }
        }

        bool fIsResetMonthlyRunningPV;
        public bool IsResetMonthlyRunningPV
        {
            get { return fIsResetMonthlyRunningPV; }
            set { SetPropertyValue<bool>("IsResetMonthlyRunningPV", ref fIsResetMonthlyRunningPV, value); }
        }

        bool fIsResetPerProjectRunningPV;
        public bool IsResetPerProjectRunningPV
        {
            get { return fIsResetPerProjectRunningPV; }
            set { SetPropertyValue<bool>("IsResetPerProjectRunningPV", ref fIsResetPerProjectRunningPV, value); }
        }

        /// <summary>
        /// Cheque numbering has its own switch and an edit flag, plus a 50-character prefix, a next
        /// number and a nullable format id, but no reset flags.
        /// </summary>
        bool fUseChequeAutoNo;
        public bool UseChequeAutoNo
        {
            get { return fUseChequeAutoNo; }
            set { SetPropertyValue<bool>("UseChequeAutoNo", ref fUseChequeAutoNo, value); }
        }

        bool fIsChequeAllowEdit;
        public bool IsChequeAllowEdit
        {
            get { return fIsChequeAllowEdit; }
            set { SetPropertyValue<bool>("IsChequeAllowEdit", ref fIsChequeAllowEdit, value); }
        }

        string fChequePrefix;
        [Size(50)]
        public string ChequePrefix
        {
            get { return fChequePrefix; }
            set { SetPropertyValue<string>("ChequePrefix", ref fChequePrefix, value); }
        }

        /// <summary>
        /// Starts at 0 on a new row, like the OR and PV counters.
        /// </summary>
        int fChequeNextNo;
        public int ChequeNextNo
        {
            get { return fChequeNextNo; }
            set { SetPropertyValue<int>("ChequeNextNo", ref fChequeNextNo, value); }
        }

        Nullable<int> fChequeFormatId;
        public Nullable<int> ChequeFormatId
        {
            get { return fChequeFormatId; }
            set { SetPropertyValue<Nullable<int>>("ChequeFormatId", ref fChequeFormatId, value); }
        }
    }
}
