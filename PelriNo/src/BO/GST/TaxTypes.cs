/*
 * Persists tax type rows. Each row has a Guid key, a position number, a short code used as the
 * object's caption and a description. The Pos value is what the tax description lookups cast to
 * the Attributes.TaxType enum, so it must follow that enum's numbering. Static key properties give
 * fixed Guids that identify six specific rows.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using System;
using System.ComponentModel;

namespace PelriNo.BO.GST
{
    [FriendlyKeyProperty(nameof(TaxType))]
    [DefaultProperty(nameof(TaxType))]
    [SerializationStrategy(Sys.SerializeStrategy.Deny)]
    [DefaultPermissions("Read")]
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    public class TaxTypes : XPBaseObject, IPosition
    {
        private Guid _Id;
        private int _Pos;
        private String _TaxType;
        private String _Description;

        /// <summary>
        /// Key(true) lets XPO generate the Guid when a new row is saved.
        /// </summary>
        [DevExpress.Xpo.Key(true), VisibleInLookupListView(false), VisibleInDetailView(false), VisibleInListView(false)]
        public Guid Id { get { return _Id; } set { SetPropertyValue(nameof(Id), ref _Id, value); } }
        /// <summary>
        /// This attribute applies to Pos below and hides it from every view, so it is not edited
        /// through the UI.
        /// </summary>
        [VisibleInLookupListView(false), VisibleInDetailView(false), VisibleInListView(false)]

        public int Pos { get => _Pos; set => SetPropertyValue(nameof(Pos), ref _Pos, value); }

        public String TaxType { get { return _TaxType; } set { SetPropertyValue(nameof(TaxType), ref _TaxType, value); } }
        public String Description { get { return _Description; } set { SetPropertyValue(nameof(Description), ref _Description, value); } }

        /// <summary>
        /// Expression-bodied, so the Guid is parsed from its string again on every access; the
        /// value never changes.
        /// </summary>
        public static Guid ZeroRatedKey => new Guid("B8188288-C95F-4F4D-90F0-66377BC5C3E1");
        public static Guid StandardRatedKey => new Guid("12D84B15-035D-48C2-83C8-7A76F28296FA");
        public static Guid ExemptKey => new Guid("FE7CA527-29A0-42D6-AFA7-9E1B9E2A924F");
        public static Guid OutOfscopeKey => new Guid("3B393B59-EAB1-4917-B257-9F12ADD7BF1D");
        public static Guid NonApplicableKey => new Guid("321635F6-4720-4D69-83D1-D460F44BC376");
        public static Guid ConsolidatedKey => new Guid("9D499837-FB50-4F0D-893B-6000256F9BD8");

        public TaxTypes(Session session) : base(session) { }
    }
}
