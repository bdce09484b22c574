/*
 * Persistent special-account record that links a code and a description to an account id and a
 * short account code. A static helper lists which SAType values may be offered for a given account
 * type. It reads the type from the account type's AccountCode, maps it through a switch to a fixed
 * set of codes, and for COG also checks GLAccounts to decide whether MAC is included. The
 * constructor is internal, so only code in this assembly can create instances.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo.BO.GL;
using PelriNo.Common;
using PelriNo.Sys.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PelriNo.BO.Others
{
    [PelriNo.Sys.Attributes.SerializationStrategy(PelriNo.Sys.SerializeStrategy.None)]
    [FriendlyKeyProperty("SpecialAccountCode")]
    [DefaultProperty("SpecialAccountCode")]
    public class SpecialAccounts : XPBaseObject
    {
        private int fId;
        private Guid fAccountId;
        [Indexed(Name = "UQ__SpecialA__3013D51E15B0212B", Unique = true)]
        [Size(20)]
        private string fSpecialAccountCode;
        private string fDescription;
        private string fAccountCode;

        /// <summary>
        /// Returns a new list on every call. A null account type, or one whose case adds nothing,
        /// yields an empty list; any non-empty result starts with NONE.
        /// </summary>
        public static List<SAType> GetAvailableSpecialAccountCode(Session session, AccountType accountType)
        {
            List<SAType> result = new List<SAType>();

            if(accountType != null)
            {
                AccType accType;
                // The parse result is discarded. When AccountCode names no AccType member, or is
                // null, accType holds default(AccType) and the switch acts on that value. A
                // numeric string such as "2" also parses, to the member with that value.
                Enum.TryParse<AccType>(accountType.AccountCode, out accType);
                switch(accType)
                {
                
                    case AccType.COG:
                        result.Add(SAType.NONE);
                        result.Add(SAType.OST);
                        result.Add(SAType.CST);
                        // If any GLAccounts row has SpecialAccountId 9, ExecuteScalar returns that
                        // row's Id and MAC is left out; with no such row the result is null and
                        // MAC is added.
                        var meterCount = session.ExecuteScalar(String.Format("SELECT Id FROM GLAccounts WHERE SpecialAccountId = {0}", 9));
                        bool hasMeter = meterCount != null;
                        if(!hasMeter)
                            result.Add(SAType.MAC);
                        break;
                    case AccType.BFA:
                        result.Add(SAType.NONE);
                        result.Add(SAType.ADA);
                        break;
                    case AccType.BCA:
                        result.Add(SAType.NONE);
                        result.Add(SAType.BAC);
                        result.Add(SAType.CAC);
                        result.Add(SAType.DAC);
                        result.Add(SAType.SAC);
                        result.Add(SAType.PT);
                        // DP is offered for both BCA and BCL account types.
                        result.Add(SAType.DP);
                        break;
                    case AccType.BCL:
                        result.Add(SAType.NONE);
                        result.Add(SAType.BOAC);
                        result.Add(SAType.CCAC);
                        result.Add(SAType.ST);
                        result.Add(SAType.DP);
                        break;
                    case AccType.BEQ:
                        result.Add(SAType.NONE);
                        result.Add(SAType.APLAC);
                        break;
                    case AccType.BLL:
                        result.Add(SAType.NONE);
                        result.Add(SAType.BOAC);
                        break;
                    // BIA and BLA have explicit empty cases, so they return the same empty list as
                    // a null account type.
                    case AccType.BIA:
                        break;
                    case AccType.BLA:
                        break;
                }
            }
            
            return result;
        }
        
        internal SpecialAccounts(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// [Key] without AutoGenerate leaves the key unassigned by XPO, so whoever creates the row
        /// must set Id.
        /// </summary>
        [Key]
        public int Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue<int>("Id", ref fId, value);
            }
        }
        public Guid AccountId
        {
            get
            {
                return fAccountId;
            }
            set
            {
                SetPropertyValue<Guid>("AccountId", ref fAccountId, value);
            }
        }
        public string SpecialAccountCode
        {
            get
            {
                return fSpecialAccountCode;
            }
            set
            {
                SetPropertyValue<string>("SpecialAccountCode", ref fSpecialAccountCode, value);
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
        /// <summary>
        /// Size(5) limits the account code column to five characters.
        /// </summary>
        [Size(5)]
        public string AccountCode
        {
            get
            {
                return fAccountCode;
            }
            set
            {
                SetPropertyValue("AccountCode", ref fAccountCode, value);
            }
        }
    }

}
