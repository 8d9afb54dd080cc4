using System.Xml.Serialization;
using IxbeLix.Repository.Serialization.XmlSerializerApi;

namespace IxbeLix.Repository.Regression
{
	[XmlType(Namespace = XmlNamespaceSettings.RegressionSchemaNS)]
	public class RuleNotFiredAssertionInfo : RuleFiredAssertionBase
	{
		/// <summary>
		/// Passing false selects RuleNotFired and the "did not fire" wording.
		/// </summary>
		public RuleNotFiredAssertionInfo() : base(false)
		{ }
	}
}
