using System;
using System.Xml;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Contains credentials to pass to the authentication provider of the Catalog.
	/// </summary>
	[Serializable]
	public sealed class CatalogCredentials
	{
		/// <summary>
		/// Username to use to connect to the catalog.
		/// </summary>
		public string Username { get; private set; }

		/// <summary>
		/// Password to use to connect to the catalog.
		/// </summary>
		internal string Password { get; private set; }

		/// <summary>
		/// Instantiates a new CatalogCredentials object, using the supplied username and password.
		/// </summary>
		/// <param name="username">Username to use to connect to the catalog.</param>
		/// <param name="password">Password to use to connect to the catalog.</param>
		public CatalogCredentials(string username, string password)
		{
			Username = username;
			Password = password;
		}

		/// <summary>
		/// Instantiates a new CatalogCredentials object.
		/// </summary>
		public CatalogCredentials()
		{
		}

		/// <summary>
		/// Returns true if this credential object specifies authentication using integrated windows authentication (aka SSO).
		/// </summary>
		internal Boolean UseSSOAuthentication
		{
			// An empty or null username means SSO, whatever the password holds.
			get { return string.IsNullOrEmpty(Username); }
		}

		internal void Validate()
		{
			// Only non-SSO credentials need a password; an empty string counts as missing.
			if (!UseSSOAuthentication && string.IsNullOrEmpty(Password))
				throw IntegrationExceptionFactory.SDKMustSpecifyAPasswordToConnectToTheCatalogIfNotUsingSSO();
		}

		/// <exclude/>
		public override bool Equals(object obj)
		{
			if (!(obj is CatalogCredentials))
				return false;
			return Equals((CatalogCredentials) obj);
		}

		/// <exclude/>
		public override int GetHashCode()
		{
			// Hash includes the password so it stays consistent with Equals, which compares both
			// fields ordinally.
			int hash = 0;

			if (Username != null)
				hash = IxbeLix.Common.Utilities.HashCodeUtility.CombinePersistableHashCode(hash, Username.GetHashCode());
			if (Password != null)
				hash = IxbeLix.Common.Utilities.HashCodeUtility.CombinePersistableHashCode(hash, Password.GetHashCode());

			return hash;
		}

		/// <exclude/>
		public bool Equals(CatalogCredentials other)
		{
			return other != null
				&& String.Compare(Password, other.Password, StringComparison.Ordinal) == 0
					&& String.Compare(Username, other.Username, StringComparison.Ordinal) == 0;
		}

		internal static CatalogCredentials FromXml(XmlReader reader)
		{
			reader.MoveToContent();
			// Any type value other than "sso", or none at all, is read as username plus password
			// element content.
			if (reader.GetAttribute("type") != "sso")
				return new CatalogCredentials(reader.GetAttribute("username"), reader.ReadElementContentAsString());
			return new CatalogCredentials();
		}

		internal void ToXml(XmlWriter writer)
		{
			if (UseSSOAuthentication)
				writer.WriteAttributeString("type", "sso");
			else
			{
				writer.WriteAttributeString("type", "nonsso");
				writer.WriteAttributeString("username", Username);
				// The password is written as the element text in plain form, matching what FromXml
				// reads back.
				writer.WriteString(Password);
			}
		}
	}
}
