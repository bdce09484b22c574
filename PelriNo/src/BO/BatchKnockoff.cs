/*
 * Provides a base for batch knock-off screens that list the items of one GL account and how much
 * of each is matched. A subclass supplies the account and four hooks: fetching items, their
 * remarks, their matched amounts and a placeholder item. RefreshData rebuilds the list from these
 * hooks, optionally keeps only unmatched items, and ensures the list is never left empty by adding
 * a placeholder. Listeners learn of each rebuild through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using SYSAVEL.ERP.Sys.Plugin.Base;
using System.Drawing;
using DevExpress.ExpressApp.Security;
using PelriNo.Helper;
using PelriNo.BO.Others;
using DevExpress.Data.Filtering;
using PelriNo.Sys;

namespace PelriNo.BO
{
    [DomainComponent]
    [ImageName("Knockoff")]
    public abstract class BatchKnockoff : INotifyPropertyChanged
    {
        /// <summary>
        /// When this returns null, CompanyName is empty and RefreshData leaves the list empty with
        /// no placeholder.
        /// </summary>
        protected abstract GLAccount GLAccount { get; }

        private List<BatchKnockoffItem> _BatchKnockoffItems = new List<BatchKnockoffItem>();

        protected abstract BatchKnockoffItem CreateFakeKnockoff(FakePayment fakePayment);
        protected abstract BatchKnockoffItem[] GetBatchKnockoffItems(Session session, GLAccount glaccount);
        protected abstract decimal GetMatchedAmount(Session session, Guid paymentId);
        protected abstract string GetPaymentRemark(Session session, Guid paymentId);

        [AppearanceAttribute("CompanyNameBlue", FontColor = "Blue", FontStyle = FontStyle.Bold)]
        public string CompanyName
        {
            get { return GLAccount == null ? string.Empty : GLAccount.Description; }
        }

        /// <summary>
        /// Returns the live internal list, which RefreshData clears and refills in place.
        /// </summary>
        public IList<BatchKnockoffItem> BatchKnockoffItems
        {
            get
            {
                return _BatchKnockoffItems;
            }
        }
        /// <summary>
        /// Static, so the setting is shared by all instances; setting it refreshes only the
        /// instance whose setter was called.
        /// </summary>
        private static bool _ShowOutstandingOnly = true;

        [ImmediatePostData]
        public bool ShowOutstandingOnly
        {
            get
            {
                return _ShowOutstandingOnly;
            }
            set
            {
                if (value != _ShowOutstandingOnly)
                {
                    _ShowOutstandingOnly = value;
                    RaisePropertyChangedEvent("ShowOutstandingOnly");
                    // Runs only on an actual change, so assigning the current value does not
                    // reload.
                    RefreshData();
                }
            }
        }

        /// <summary>
        /// Rebuilds the list: it fetches items in the account's own Session and fills in each
        /// item's remark and matched amount by its payment's KnockoffRefId. It then filters and
        /// orders by DocDate, and adds a placeholder when nothing useful remains.
        /// </summary>
        public void RefreshData()
        {
            _BatchKnockoffItems.Clear();
            if (GLAccount == null) return;

            Session session = GLAccount.Session;
            var an = GetBatchKnockoffItems(session, GLAccount);
            int n = an.Count();

            for (int i = 0; i < n; i++)
            {
                var t = an[i];
                Guid paymentID = t.Pay.KnockoffRefId;
                t.Remark = GetPaymentRemark(session, paymentID);
                // Remarks and matched amounts are filled in on all fetched items before the
                // outstanding-only filter below runs.
                var m = GetMatchedAmount(session, paymentID);
                t.MatchedAmount = m;
            }
            
            if (ShowOutstandingOnly)
                _BatchKnockoffItems.AddRange(an.Where(o => o.UnmatchedAmount > 0).OrderBy(o => o.DocDate));
            else
                _BatchKnockoffItems.AddRange(an.OrderBy(o => o.DocDate));
            
            var empty = _BatchKnockoffItems.Count == 0;
            // Placeholder built on a FakePayment for the account; it is added only if the list
            // turns out empty.
            var dummy = CreateFakeKnockoff(new FakePayment(GLAccount));

            using (IObjectSpace os = GlobalData.Application.CreateObjectSpace())
            {
                // User settings are read through a separate object space, while the project itself
                // is looked up in the account's session.
                var userSettings = UserDefaultValueHelper.GetUserDefaultValueSetting(os, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
                if (userSettings != null)
                    if (userSettings.FilterByProject && userSettings.ProjectId.HasValue && SysaVelModuleHelper.IsModuleEnabled(ModuleValue.Project, ModuleType.QnApp))
                    {
                        var userSettingProject = session.Query<Project>().Where(o => o.Id == userSettings.ProjectId).FirstOrDefault();
                        // With project filtering active, the placeholder is bound to the user's
                        // project. A non-empty list still counts as empty when none of its items
                        // carries that project's Id.
                        dummy = CreateFakeKnockoff(new FakePayment(GLAccount, userSettingProject));
                        if (_BatchKnockoffItems.Count > 0)
                           empty = !BatchKnockoffItems.Where(o => o.ProjectId == userSettings.ProjectId).Any();
                    }
            }

            if (empty)
                _BatchKnockoffItems.Add(dummy);

            // Raised after every rebuild, including the early-return-free paths that add only the
            // placeholder.
            RaisePropertyChangedEvent("BatchKnockoffItems");
        }


        #region Member Variables

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event, indicating the property that has changed.
        /// </summary>
        /// <param name="propertyName">Data field whose value has changed for the current instance.</param>
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    
}
