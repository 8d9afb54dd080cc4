/*
 * Builds a RuleActionDef from a TemplateValueDef; the interface is hidden from IntelliSense.
 */
using System.ComponentModel;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Vocabulary
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDynamicActionDef
	{
		RuleActionDef BuildActionDef(TemplateValueDef valueDef);
	}
}
