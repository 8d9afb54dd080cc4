/*
 * Internal activation defaults; ActiveByDefault is 0 and so the default value.
 */
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Infos
{
	internal enum ActivationSetting
	{
		ActiveByDefault,
		InActiveByDefault,
		AlwaysActive
	}
}
