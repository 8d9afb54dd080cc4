/*
 * Names connection end symbols; XmlType places the enum in a fixed XML namespace, and
 * XmlSerializer writes enum values by member name, so renaming a member changes the XML.
 */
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
	[Serializable]
	[XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
	public enum AnchorSymbol
	{
		None,
		Arrow
	}
}
