/*
 * A named, Guid-identified item that owns a string-dictionary HintTable and offers a
 * ClearLanguageHintTable call.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.Templates
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IHaveHintTable : INamedGuid
	{
		void ClearLanguageHintTable();
		XmlSerializableStringDictionary HintTable { get; }
	}
}
