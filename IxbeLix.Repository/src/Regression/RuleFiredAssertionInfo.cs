/*
 * Concrete rule-fired assertion; passing true selects RuleFired and the "fired" wording.
 */
using System.Xml.Serialization;
using IxbeLix.Repository.Serialization.XmlSerializerApi;

namespace IxbeLix.Repository.Regression
{
	[XmlType(Namespace = XmlNamespaceSettings.RegressionSchemaNS)]
	public class RuleFiredAssertionInfo : RuleFiredAssertionBase
	{
		public RuleFiredAssertionInfo() : base(true)
		{ }
	}
}
