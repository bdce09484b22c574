/*
 * Stores one database entry of a group: its connection string, company name and a cached version
 * string. It also owns an optional XPO session opened on that connection string. CreateSession
 * first tears down any earlier session, then builds a new data layer that assumes the schema
 * already exists. Dispose releases the session, then its data layer, and clears the field. Dispose
 * also runs when the session that loaded this object is disposed, so the extra connection never
 * outlives it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Sys.Helpers;

namespace PelriNo.BO.GST
{
    [ImageName("AddNewDataSource"), XafDisplayName("Group Database")]
    public class GSTDbItem : XPBaseObject,IDisposable
    {
        private GSTGroupProfile _GSTGroup;
        private string _DbVersion;
        private string _ConnectionString;
        private string _CompanyName;
        private Guid _Id;

        public GSTDbItem(Session session) : base(session)
        {
            // Without this subscription, an opened DbSession and its data layer would stay open
            // after the owning session closes.
            session.Disposed += session_Disposed;
        }

        private void session_Disposed(object sender, EventArgs e)
        {
            this.Dispose();
        }

        [Browsable(false), Key(true)]
        public Guid Id
        {
            get => _Id;
            set => SetPropertyValue(nameof(Id), ref _Id, value);
        }
        [Size(1000)]
        public string ConnectionString
        {
            get => _ConnectionString;
            set => SetPropertyValue(nameof(ConnectionString), ref _ConnectionString, value);
        }

        public string CompanyName
        {
            get => _CompanyName;
            set => SetPropertyValue(nameof(CompanyName), ref _CompanyName, value);
        }
        [VisibleInDetailView(false),
         ModelDefault("AllowEdit", "False")]
        public string DbVersion
        {
            get => _DbVersion;
            set => SetPropertyValue(nameof(DbVersion), ref _DbVersion, value);
        }
        [Association("GSTGroupProfile-Companies")]
        public GSTGroupProfile GSTGroup
        {
            get => _GSTGroup;
            set => SetPropertyValue(nameof(GSTGroup), ref _GSTGroup, value);
        }

        public void UpdateDbVersion()
        {
            // ConnectionString is passed as is; the group profile skips blank strings before
            // calling this.
            string dbVersion = DbVersionHelper.GetDbVersion(ConnectionString);
            this.DbVersion = dbVersion;
        }

        private Session _DbSession;
        [NonPersistent, Browsable(false)]
        public Session DbSession => _DbSession;

        public void CreateSession()
        {
            // Releasing the previous session first means repeated calls never leave an earlier
            // connection open.
            Dispose();
            // SchemaAlreadyExists tells XPO not to create or alter tables in the target database.
            var dataLayer = XpoDefault.GetDataLayer(ConnectionString, AutoCreateOption.SchemaAlreadyExists);
            _DbSession = new Session(dataLayer);
        }

        public void Dispose()
        {
            if (_DbSession == null) return;
            // The layer is read before the session is disposed because it is reached through the
            // session; the cast gives null for a non-disposable layer, hence the ?. call.
            var dataLayer = _DbSession.DataLayer as IDisposable;
            _DbSession.Dispose();
            dataLayer?.Dispose();
            // Clearing the field makes Dispose repeatable: a later call returns at the null check.
            _DbSession = null;
        }
    }
}
