/*
 * Persistent settings row that holds a priority number and an enabled flag under an integer key
 * chosen by the caller. The static helper does not read the stored rows: it filters the DPSCode
 * enum by member name and gives callers the codes that contain a given text.
 */
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using PelriNo.Sys;
using Newtonsoft.Json;
using System.Linq;

namespace PelriNo.BO.Maint
{
    [NavigationItem("GST")]
    [ImageName("Action_OrganizeDashboard")]
    [System.ComponentModel.DisplayName("Default Priority Settings")]
    [SysaVelModule(ModuleValue.GSTManage)]
    [SysaVelStarterPackModule("")]
    [Persistent("DefaultPrioritySettings")]
    public class DefaultPrioritySettings : XPBaseObject
    {
        public DefaultPrioritySettings(Session session) : base(session) { }

        private bool _IsEnabled;
        private int _Priority;
        private int _Id;

        /// <summary>
        /// AutoGenerate = false means XPO assigns no Id, so each new row needs a distinct Id set
        /// before saving.
        /// </summary>
        [Key(AutoGenerate = false)]
        public int Id
        {
            get => _Id;
            set => SetPropertyValue(nameof(Id), ref _Id, value);
        }

        public int Priority
        {
            get => _Priority;
            set => SetPropertyValue(nameof(Priority), ref _Priority, value);
        }

        public bool IsEnabled
        {
            get => _IsEnabled;
            set => SetPropertyValue(nameof(IsEnabled), ref _IsEnabled, value);
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            
        }
        /// <summary>
        /// Uses Contains rather than StartsWith, so the text may appear anywhere in a member name,
        /// and an empty prefix returns every member. The query is deferred and runs again on each
        /// enumeration; a null prefix throws only when the result is enumerated.
        /// </summary>
        public static IEnumerable<DPSCode> GetDefaultPriorityCode(string prefix)
        {
            Array array = Enum.GetValues(typeof(DPSCode));
            var result = array.Cast<DPSCode>().Where(code => code.ToString().Contains(prefix));
            return result;
        }
    }
}
