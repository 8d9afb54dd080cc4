using System;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using IxbeLix.Repository;

namespace IxbeLix.Common.Exceptions
{
	/// <summary>
	/// Raised when a rule application was upgraded but the upgrade left warnings. It carries the
	/// upgraded rule application, so a caller may log the warnings and go on with it, unless the
	/// issue is essential.
	/// </summary>
	[Serializable]
	public class RuleAppUpgraderException : RuleException
	{
		[NonSerialized]
		private readonly RuleApplicationDef _upgradedRuleApp;
		private readonly string[] _upgraderWarnings;
		private readonly bool _essential;

		public RuleAppUpgraderException(StringCollection upgraderWarnings, RuleApplicationDef upgradedRuleApp)
			: this(upgraderWarnings, upgradedRuleApp, false)
		{
		}

		public RuleAppUpgraderException(StringCollection upgraderWarnings, RuleApplicationDef upgradedRuleApp, bool essential)
			: base(CreateMessage(upgraderWarnings, upgradedRuleApp))
		{
			_upgraderWarnings = upgraderWarnings == null ? new string[0] : upgraderWarnings.Cast<string>().ToArray();
			_upgradedRuleApp = upgradedRuleApp;
			_essential = essential;
		}

		protected RuleAppUpgraderException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// The warnings the upgrade left; never null.
		/// </summary>
		public string[] UpgraderWarnings
		{
			get { return _upgraderWarnings ?? new string[0]; }
		}

		/// <summary>
		/// The rule application as upgraded.
		/// </summary>
		public RuleApplicationDef UpgradedRuleApp
		{
			get { return _upgradedRuleApp; }
		}

		/// <summary>
		/// True when the issue is serious enough that the upgraded rule application must not be
		/// used.
		/// </summary>
		public bool Essential
		{
			get { return _essential; }
		}

		private static string CreateMessage(StringCollection upgraderWarnings, RuleApplicationDef upgradedRuleApp)
		{
			int count = upgraderWarnings == null ? 0 : upgraderWarnings.Count;
			string name = upgradedRuleApp == null ? string.Empty : upgradedRuleApp.Name;
			return string.Format("The rule application '{0}' was upgraded with {1} warning{2}.", name, count, count == 1 ? "" : "s");
		}
	}
}
