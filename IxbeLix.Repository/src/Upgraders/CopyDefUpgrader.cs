/*
 * Produces a rule application by copying the definition given at construction with its guids kept,
 * then running the after-deserialize initialization on the copy with null.
 */
namespace IxbeLix.Repository.Upgraders
{
	/// <summary>Copies a ruleapp immediately, keeping the same guids.</summary>
	internal sealed class CopyDefUpgrader : RuleApplicationUpgrader
	{
		private readonly RuleApplicationDef _ruleApplicationDef;

		public CopyDefUpgrader(RuleApplicationDef ruleApplicationDef)
		{
			_ruleApplicationDef = ruleApplicationDef;
		}

		public override RuleApplicationDef Load()
		{
			var copy = (RuleApplicationDef)_ruleApplicationDef.CopyWithSameGuids();
			copy.InitAfterDeSerialize(null);
			return copy;
		}
	}
}
