/*
 * Two internal enums for import attributes and rule write targets. The blank lines only group
 * members, so numbering runs unbroken from Import 0 to RuleWriteAll 9.
 */
using IxbeLix.Repository.RuleElements;
using System.Reflection;

namespace IxbeLix.Repository.Import.Control
{
	[Obfuscation]
	internal enum IxbeLixImportAttributeType
	{
		Import,
		Serializer,
		Available,

		Include,
		IncludeMethods,
		IncludeProperties,
		IncludeFields,
		IncludeBaseMethods,

		RuleWrite,
		RuleWriteAll
	}

	[Obfuscation]
	internal enum IxbeLixImportRuleWriteTarget
	{
		This,
		Parameter
	}
}
