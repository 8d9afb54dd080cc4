using System;
using System.Xml.Serialization;
using System.ComponentModel;
using IxbeLix.Repository;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.Infos;
using System.Windows;
using IxbeLix.Repository.Infos.Builders;
using System.Diagnostics.CodeAnalysis;

namespace IxbeLix.Repository.Designer
{
	/// <summary>
	/// Serialized by name under a fixed XML namespace, so renaming members breaks stored documents.
	/// </summary>
	[Serializable]
	[XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
	public enum ConnectionType
	{
		/// <summary>
		/// Connection type yet to be determined or determined later.
		/// </summary>
		Unspecified,
		Implicit,
		Explicit
	}
}
