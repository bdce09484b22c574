/*
 * Persists one record with a generated Guid key, an object type text of up to 50 characters and a
 * rounding flag. Each setter goes through SetPropertyValue, so XPO sees every change.
 */
using System;
using PelriNo.Sys;
using DevExpress.Xpo;
namespace PelriNo.BO.Maint
{
    [NonAuditable]
    public class CashRoudingAdjustmentLog : XPBaseObject
    {
        public CashRoudingAdjustmentLog(Session session)
            : base(session)
        {
        }
        private bool _IsRounding;
        private string _ObjectType;
        private Guid _Id;
        /// <summary>
        /// Key(true) has XPO generate the Guid when the object is created, so callers need not
        /// assign Id before saving.
        /// </summary>
        [Key(true)]
        public Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                SetPropertyValue<Guid>("Id", ref _Id, value);
            }
        }
        /// <summary>
        /// Size(50) limits the mapped column to 50 characters, so longer type names do not fit.
        /// </summary>
        [Size(50)]
        public string ObjectType
        {
            get
            {
                return _ObjectType;
            }
            set
            {
                SetPropertyValue("ObjectType", ref _ObjectType, value);
            }
        }
        public bool IsRounding
        {
            get
            {
                return _IsRounding;
            }
            set
            {
                SetPropertyValue("IsRounding", ref _IsRounding, value);
            }
        }
    }
}
