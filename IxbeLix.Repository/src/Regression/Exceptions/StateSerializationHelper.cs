using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Regression.Exceptions
{
	/// <summary>
	/// Turns the id lists of the regression exceptions into the strings their state holds, and
	/// back: the ids are written comma-separated, an empty list as an empty string.
	/// </summary>
	internal static class StateSerializationHelper
	{
		public static string ToString(IEnumerable<Guid> ids)
		{
			return string.Join(",", ids.Select(id => id.ToString("D")));
		}

		public static List<Guid> ToGuidList(string value)
		{
			return value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList();
		}
	}
}
