/*
 * Runs a caller's Action on the hint-table holders inside a named, Guid-identified item, without
 * exposing a collection.
 */
using System;
using System.ComponentModel;

namespace IxbeLix.Repository.Templates
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IContainsIHaveHintTables : INamedGuid
	{
		void VisitIHaveHintTables(Action<IHaveHintTable> action);
	}
}
