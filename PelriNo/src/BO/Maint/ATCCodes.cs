/*
 * Persistent lookup that pairs an ATC code with a free-text description and stores each pair under
 * a Guid key generated by XPO.
 */
using DevExpress.Xpo;
using System;
using DevExpress.ExpressApp.DC;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.Sys;

namespace PelriNo.BO.Maint
{
    [XafDisplayName("ATC Codes")]
    public class ATCCodes : XPBaseObject
    {
        public ATCCodes(Session session) : base(session) { }
        private Guid fId;
        /// <summary>
        /// Key(true) has XPO create the Guid when a new object is saved, so callers leave Id unset;
        /// Browsable(false) keeps it out of views.
        /// </summary>
        [Key(true), Browsable(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue<Guid>("Id", ref fId, value); }
        }
        string _ATCCode;
        /// <summary>
        /// The unique index makes the database reject a second row with the same code at commit; no
        /// validation rule is declared on this property, so a duplicate only shows up as a database
        /// error.
        /// </summary>
        [Indexed(Unique = true)]
        [XafDisplayName("ATC Code")]
        public string ATCCode
        {
            get { return _ATCCode; }
            set { SetPropertyValue(nameof(ATCCode), ref _ATCCode, value); }
        }
        private string fDescription;
        
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue<string>("Description", ref fDescription, value); }
        }
    }
}
