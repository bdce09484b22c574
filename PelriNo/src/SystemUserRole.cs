/*
 * XPO object marked NonPersistent, so it is not mapped to a table, pairing a role id with a
 * display name.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;

[NonPersistent]
public class SystemUserRole : PersistentBase
{
	public SystemUserRole(Session session) : base(session) { }

	private Guid _RoleId;

	[VisibleInLookupListView(false)]
	[Size(100)]
	public Guid RoleId
	{
		get { return _RoleId; }
		// SetPropertyValue stores the value in the backing field and raises the change
		// notification under the given name, which must match the property name.
		set { SetPropertyValue("RoleId", ref _RoleId, value); }
	}

	private string _Name;

	[VisibleInLookupListView(true)]
	[Size(100)]
	public string Name
	{
		get { return _Name; }
		set { SetPropertyValue("Name", ref _Name, value); }
	}
}
