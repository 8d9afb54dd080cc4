using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Security;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The security permissions set on a rule definition. Every change raises
	/// <see cref="Modified"/> with the definition as the sender.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SecurityPermissionCollection : Collection<SecurityPermission>
	{
		[NonSerialized]
		private RuleRepositoryDefBase _parent;

		[NonSerialized]
		private SecurityPermissionCollectionModifiedDelegate _modified;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public SecurityPermissionCollection()
		{
		}

		public SecurityPermissionCollection(RuleRepositoryDefBase parent)
		{
			_parent = parent;
		}

		/// <summary>
		/// Raised after a permission is added, removed or replaced, or the collection is cleared.
		/// </summary>
		public event SecurityPermissionCollectionModifiedDelegate Modified
		{
			add { _modified += value; }
			remove { _modified -= value; }
		}

		/// <summary>
		/// Gets or sets the definition the permissions are set on.
		/// </summary>
		[XmlIgnore]
		public RuleRepositoryDefBase Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		public void AddRange(IEnumerable<SecurityPermission> permissions)
		{
			foreach (SecurityPermission permission in permissions)
				Add(permission);
		}

		/// <summary>
		/// Returns the first permission for the role that covers the requested permission, or null.
		/// </summary>
		public SecurityPermission FindPermission(RuleUserRolePermissions permission, string roleName)
		{
			foreach (SecurityPermission item in this)
			{
				if (string.Equals(item.RoleName, roleName, StringComparison.Ordinal) && (item.Permission & permission) == permission)
					return item;
			}
			return null;
		}

		protected override void InsertItem(int index, SecurityPermission item)
		{
			base.InsertItem(index, item);
			OnModified();
		}

		protected override void SetItem(int index, SecurityPermission item)
		{
			base.SetItem(index, item);
			OnModified();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			OnModified();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			OnModified();
		}

		private void OnModified()
		{
			_modified?.Invoke(_parent, EventArgs.Empty);
		}
	}
}
