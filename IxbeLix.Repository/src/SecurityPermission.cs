using System;
using System.Xml.Serialization;
using IxbeLix.Security;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Allows or denies a permission to a role on a rule definition.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SecurityPermission
	{
		private RuleUserRolePermissions _permission;
		private string _roleName;
		private bool _allow;

		public SecurityPermission()
		{
		}

		public SecurityPermission(RuleUserRolePermissions permission, string roleName, bool allow)
		{
			_permission = permission;
			_roleName = roleName;
			_allow = allow;
		}

		[XmlAttribute]
		public RuleUserRolePermissions Permission
		{
			get { return _permission; }
			set { _permission = value; }
		}

		[XmlAttribute]
		public string RoleName
		{
			get { return _roleName; }
			set { _roleName = value; }
		}

		/// <summary>
		/// True to allow the permission to the role, false to deny it.
		/// </summary>
		[XmlAttribute]
		public bool Allow
		{
			get { return _allow; }
			set { _allow = value; }
		}
	}
}
