/*
 * Stores default texts keyed by an owner code and copies them into properties of other persistent
 * objects. The owner code has the form TableName.PropertyName, built from the target's class info,
 * and a row counts as the default when IsDefault is true. SetDefaultDescription derives that code,
 * looks up the text through GetDefaultDescription and writes it into the named property.
 */
using System;
using System.Linq;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Others
{
    public class Descriptions : XPBaseObject
    {
        public Descriptions(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        #region fields
        int fId;
        string fOwnerCode;
        string fDescription;
        bool fIsDefault;
        #endregion

        /// <summary>
        /// Returns the text of the first matching default row, or null when there is none. The
        /// query has no ordering, so when several rows for one code are marked default, which one
        /// is returned is not fixed.
        /// </summary>
        public static string GetDefaultDescription(Session session, string ownerCode)
        {
            string result = session.Query<Descriptions>().Where(
                o => o.OwnerCode == ownerCode && o.IsDefault == true).Select(o => o.Description).FirstOrDefault();
            return result;
        }


        /// <summary>
        /// Example: a target stored in table Orders with the property Note gives the owner code
        /// Orders.Note. The property is overwritten even when the lookup returns null.
        /// </summary>
        internal static void SetDefaultDescription(IXPSimpleObject target, string propertyName)
        {
            string ownerCode = String.Format("{0}.{1}", target.ClassInfo.TableName, propertyName);
            var member = target.ClassInfo.FindMember(propertyName);

            string description = GetDefaultDescription(target.Session, ownerCode);

            member.SetValue(target, description);
        }

        [Key(true)]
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
        /// <summary>
        /// Size(-1) maps the column to unlimited length.
        /// </summary>
        [Size(-1)]
        public string OwnerCode
        {
            get
            {
                return fOwnerCode;
            }
            set
            {
                SetPropertyValue<string>("OwnerCode", ref fOwnerCode, value);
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
        public bool IsDefault
        {
            get
            {
                return fIsDefault;
            }
            set
            {
                SetPropertyValue<bool>("IsDefault", ref fIsDefault, value);
            }
        }
    }
}
