/*
 * Defines a persistent payment term and turns a start date into a due date. The term adds either a
 * count of days or a count of months, the latter passed through MonthEnd(). The static GetDueDate
 * overloads do the date math, and the id overload loads the term in a session it opens and
 * disposes itself. OnChanged keeps TermType in step with whichever count was last set above zero.
 * IsDefault marks the default term, which GetDefault and GetCurrentDefaultObjects look up.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using Newtonsoft.Json;
using PelriNo.BO.Purchase;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.BO.Maint
{
    [NavigationItem("Maintenance"), RuleObjectNotInUse, System.ComponentModel.DisplayName("Term"), ModelDefault("IsCloneable", "True"), ImageName("BO_Scheduler"), DefaultClassOptions,
    FriendlyKeyProperty("Term"), SalesPermissions("Navigate;Read"), PurchasePermissions("Navigate;Read"), ManagerPermissions("Navigate;Read"), DefaultPermissions("Read"),VisibleInReports]
    public class Terms : XPBaseObject, ISupportDefault, INotifyMessage
    {
        int fId;

        /// <summary>
        /// Key(true) lets the key be generated when the row is saved, so Id is never edited by
        /// users and stays hidden in both views.
        /// </summary>
        [Key(true)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public int Id
        {
            get => fId;
            set => SetPropertyValue(nameof(Id), ref fId, value);
        }

        private string fTerm;
        /// <summary>
        /// Uniqueness is enforced twice: by a validation rule before saving and by a unique
        /// database index. NonCloneable makes a clone start with an empty Term, so the copy fails
        /// the required rule instead of the unique index.
        /// </summary>
        [RuleRequiredField, RuleUniqueValue, NonCloneable]
        [Size(20)]
        [Indexed(Name = "UQ__Terms__8F79FD692121D3D7", Unique = true)]
        public string Term
        {
            get => fTerm;
            set => SetPropertyValue(nameof(Term), ref fTerm, value);
        }


        string fDescription;

        public string Description
        {
            get => fDescription;
            set => SetPropertyValue<string>(nameof(Description), ref fDescription, value);
        }

        private TermType fTermType;
        public TermType TermType
        {
            get => fTermType;
            set => SetPropertyValue(nameof(TermType), ref fTermType, value);
        }

        /// <summary>
        /// Used only when TermType is DueInDays and the value is above zero.
        /// </summary>
        private int fTermDays;

        [VisibleInListView(false)]
        public int TermDays
        {
            get => fTermDays;
            set => SetPropertyValue(nameof(TermDays), ref fTermDays, value);
        }

        /// <summary>
        /// Used only when TermType is DueInMonths; zero months still passes the start date through
        /// MonthEnd().
        /// </summary>
        private int fTermMonths;

        [VisibleInListView(false)]
        public int TermMonths
        {
            get => fTermMonths;
            set => SetPropertyValue<int>(nameof(TermMonths), ref fTermMonths, value);
        }
        private bool fIsDefault;
        [DisplayName("Default")]
        public bool IsDefault
        {
            get => fIsDefault;
            set => SetPropertyValue(nameof(IsDefault), ref fIsDefault, value);
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        public Terms(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns the first term found with IsDefault set, or null if none is; the criteria does
        /// not choose among several flagged terms.
        /// </summary>
        public static Terms GetDefault(Session session)
        {
            return session.FindObject<Terms>(new BinaryOperator(nameof(IsDefault), true));
        }
        /// <summary>
        /// A null term, DueInDays with TermDays of zero or less, or any other TermType all return
        /// the date unchanged. Example: DueInDays with TermDays 30 from 1 March gives 31 March.
        /// DueInMonths with TermMonths 1 from 10 January passes 10 February to MonthEnd().
        /// </summary>
        public static DateTime GetDueDate(Terms term,DateTime date)
        {
            DateTime dueDate = date;
            if (term == null)
                dueDate = date;
            else
            {
                if (term.TermType == TermType.DueInDays && term.TermDays > 0)
                    dueDate = date.AddDays(term.TermDays);
                else if (term.TermType == TermType.DueInMonths)
                {
                    dueDate = date.AddMonths(term.TermMonths).MonthEnd();
                }

            }
            return dueDate;
        }
        public static DateTime GetDueDate(int termId, DateTime date)
        {
            // The session is disposed once the date is computed; only the DateTime value leaves
            // the block.
            using (var session = new Session())
            {
                // An unknown key gives a null term, so the start date comes back unchanged.
                var term = session.GetObjectByKey<Terms>(termId);
                return GetDueDate(term, date);
            }
        }
        /// <summary>
        /// Example: a DueInMonths term whose TermDays is set to 30 becomes DueInDays. Setting a
        /// count to zero never switches the type. The backing field is written directly, so no
        /// separate change notification is raised for TermType and OnChanged is not re-entered.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(TermDays) && TermDays > 0 && this.TermType == TermType.DueInMonths)
            {
                fTermType = TermType.DueInDays;
            }
            else if (propertyName == nameof(TermMonths) && TermMonths > 0 && this.TermType == TermType.DueInDays)
            {
                fTermType = TermType.DueInMonths;
            }
            base.OnChanged(propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Queries this object's session for every term flagged IsDefault and returns them as an
        /// array.
        /// </summary>
        public IList<ISupportDefault> GetCurrentDefaultObjects()
        {
            return new XPQuery<Terms>(this.Session).Where(term => term.IsDefault == true).ToArray();
        }

        /// <summary>
        /// Not stored; a bold red label for messages set on the object at run time.
        /// </summary>
        [NonPersistent, EditorAlias("SysaVelLabelPropertyEditor"), VisibleInDetailView(false), VisibleInListView(false), Appearance("WebNotifyMsg", FontStyle = System.Drawing.FontStyle.Bold, FontColor = "Red")]
        public string Message { get; set; }
    }


}
