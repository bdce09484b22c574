/*
 * Defines a persisted preset that pairs a unique Type code with a required general-ledger account
 * for received amounts, and shows it under POS navigation. Each new preset gets a hidden Pos
 * ordering number one above the highest existing one. The object-not-in-use rule applies to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;

using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using PelriNo.Sys;
using PelriNo.BO.GL;
using PelriNo.ValidationRules;


namespace BS.BO.POS
{
	[SysaVelModule(ModuleValue.RetailPOS)]
	[NavigationItem("POS"), DevExpress.ExpressApp.DefaultListViewOptions(true, DevExpress.ExpressApp.NewItemRowPosition.None), ImageName("BO_POSAccountPreset")]
	[RuleObjectNotInUse]
	public class POSAccountPreset : BaseObject
	{
		public POSAccountPreset() { }

		public POSAccountPreset(Session session) : base(session) { }

		public override void AfterConstruction()
		{
			// Casting to Int32? makes Max return null instead of failing when no presets exist, so
			// the first preset gets Pos 1. With existing values 1, 2 and 5, the next preset gets
			// 6.
			var positions = from o in Session.Query<POSAccountPreset>()
					 select (Int32?)o.Pos;
			this.Pos = (positions.Max() ?? 0) + 1;
			base.AfterConstruction();
		}

		private String fType;
		[Size(20), RuleRequiredField, RuleUniqueValue]
		public String Type
		{
			get { return fType; }
			set { SetPropertyValue("Type", ref fType, value); }
		}

		private String fDescription;
		public String Description
		{
			get { return fDescription; }
			set { SetPropertyValue("Description", ref fDescription, value); }
		}

		private GLAccount fReceivedAccount;
        /// <summary>
        /// The lookup list offers only active accounts that are not sub-accounts and whose
        /// special-account Id is 3, 4 or 5.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)")]
        [RuleRequiredField]
		public GLAccount ReceivedAccount
		{
			get { return fReceivedAccount; }
			set { SetPropertyValue("ReceivedAccount", ref fReceivedAccount, value); }
		}

		private Boolean fIsActive = true;
		[XafDisplayName("Active")]
		public Boolean IsActive
		{
			get { return fIsActive; }
			set { SetPropertyValue("IsActive", ref fIsActive, value); }
		}

        private Int32 fPos;
        [VisibleInListView(false), VisibleInDetailView(false)]
		public Int32 Pos
		{
			get { return fPos; }
			set { SetPropertyValue("Pos", ref fPos, value); }
		}
	}
}
