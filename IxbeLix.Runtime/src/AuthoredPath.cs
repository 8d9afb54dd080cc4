using System;
using System.Linq;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// A path to an authored element in the rule application's metadata, such as
	/// "{Type1}.{Type2}.{RuleSet}". It names the element for every instance of the type, not one
	/// instance in the session.
	/// </summary>
	internal sealed class AuthoredPath
	{
		private readonly string _path;

		public AuthoredPath(string path)
		{
			_path = path;
		}

		/// <summary>
		/// Finds the authored element whose authoring element path equals this path, compared
		/// ordinally; throws when no element has it.
		/// </summary>
		public IExecutableInfo Resolve(IRuleApplicationInfo ruleAppInfo)
		{
			var element = ruleAppInfo.DataTypes.OfType<IContainerInfo>()
				.SelectMany(containerInfo => containerInfo.RuleSets)
				.FirstOrDefault(ruleSetInfo => string.Equals(ruleSetInfo.AuthoringElementPath, _path, StringComparison.Ordinal));

			if (element == null)
				throw IntegrationExceptionFactory.SDKUnableToResolvePath();

			return element;
		}
	}
}
