using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace IxbeLix.Repository.RuleFlow
{
	/// <summary>
	/// The guids of the flow shapes whose outgoing port is still open, to be connected to the
	/// next shape of the flow.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TrailingPortCollection : Collection<Guid>
	{
	}
}
