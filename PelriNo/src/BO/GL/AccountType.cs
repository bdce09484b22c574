/*
 * Maps an entry of the Accounts table through XPO and exposes it as an IAccountSimple. Display and
 * lookup go through AccountCode, whose getter returns AccountCodePH when GlobalData.CountryCode is
 * "PH", except while the object is being saved. The debit or credit side is stored as a raw string
 * and read back through a computed enum property.
 */
#region Using Directives

using System;
using System.ComponentModel;

using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;

using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Common;
using PelriNo.Attributes;

#endregion

namespace PelriNo.BO.GL
{

    [DefaultProperty("Description"), FriendlyKeyProperty("AccountCode"), SecondaryFriendlyKeyProperty("AccountCodePH")]
    [SerializationStrategy(SerializeStrategy.None)]
    [Persistent("Accounts")]
    public class AccountType : XPBaseObject, IAccountSimple
    {
        #region fields
        private Guid fId;
        private string fDescription;
        private int fChartSequence;
        private int fChartSequencePH;
        private string fAccountCodePH;
        private string fAccountCode;
        [Persistent("DRCR")]
        protected string fDRCR;
        #endregion

        #region constructor

        /// <summary>
        /// Protected, so only this class and derived classes can call it; other code cannot create
        /// an AccountType with new.
        /// </summary>
        protected AccountType(Session session)
            : base(session)
        {

        }



        public override void AfterConstruction()
        {
            base.AfterConstruction();



        }
        #endregion

        #region Properties
        /// <summary>
        /// Key(true) has XPO generate the Guid key for new objects.
        /// </summary>
        [Browsable(false)]
        [Key(true)]
        public Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue<Guid>("Id", ref fId, value);
            }
        }
        public string Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                SetPropertyValue<string>("Description", ref fDescription, value);
            }
        }
        [ModelDefault("AllowEdit", "False")]
        public int ChartSequence
        {
            get
            {
                return fChartSequence;
            }
            set
            {
                SetPropertyValue<int>("ChartSequence", ref fChartSequence, value);
            }
        }
        [ModelDefault("AllowEdit", "False")]
        public int ChartSequencePH
        {
            get
            {
                return fChartSequencePH;
            }
            set
            {
                SetPropertyValue<int>("ChartSequencePH", ref fChartSequencePH, value);
            }
        }
        [XafDisplayName("Account Code"), ModelDefault("AllowEdit", "False")]
        public string AccountCodePH
        {
            get
            {
                return fAccountCodePH;
            }
            set
            {
                SetPropertyValue<string>("AccountCodePH", ref fAccountCodePH, value);
            }
        }
        [Size(20), ModelDefault("AllowEdit", "False")]
        public string AccountCode
        {
            get
            {
                // Under the "PH" country code callers see AccountCodePH, but while IsSaving is
                // true the getter returns fAccountCode, so a save that reads this property gets
                // the stored code rather than the PH one. The setter always writes fAccountCode,
                // so under "PH" a value just set is not what the getter then returns.
                if (GlobalData.CountryCode == "PH" && !IsSaving)
                {
                    return fAccountCodePH;
                }
                else
                {
                    return fAccountCode;
                }
            }
            set
            {
                SetPropertyValue<string>("AccountCode", ref fAccountCode, value);
            }
        }
        /// <summary>
        /// Only the exact string "DR" yields DR; null, empty or any other text, including lowercase
        /// "dr", yields CR. PersistentAlias lets criteria on DRCR run against the stored fDRCR
        /// column.
        /// </summary>
        [Size(2), PersistentAlias("fDRCR")]
        public DRCR DRCR
        {
            get
            {
                if (fDRCR == "DR")
                    return DRCR.DR;
                else
                    return DRCR.CR;
            }
        }
        #endregion

        /// <summary>
        /// Follows the same country rule as AccountCode, so under "PH" the text shown is the PH
        /// code.
        /// </summary>
        public override string ToString()
        {
            return AccountCode;
        }


        /// <summary>
        /// The account is its own AccountId, has a null ParentId and SAType.NONE as SA code, so
        /// callers using IAccountSimple see an entry with no parent.
        /// </summary>
        Guid IAccountSimple.Id => Id;

        Guid IAccountSimple.AccountId => Id;

        Guid? IAccountSimple.ParentId => default;

        SAType IAccountSimple.SACode => SAType.NONE;

        string IAccountSimple.AccountCode => AccountCode;

        string IAccountSimple.Description => Description;

    }
}
