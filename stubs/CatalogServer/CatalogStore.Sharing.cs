// Stand-in for the rule catalog server (see README): finding a def in the store, which a def shared
// by several rule applications is one StoredDef in each's Defs.
using System;

namespace IxbeLix.CatalogServer
{
	internal sealed partial class CatalogStore
	{
		/// <summary>
		/// The def with the guid, whichever rule application holds it, or null.
		/// </summary>
		public StoredDef FindDef(Guid guid)
		{
			foreach(StoredRuleApp app in RuleApps.Values)
			{
				StoredDef def;
				if(app.Defs.TryGetValue(guid, out def))
					return def;
			}
			return null;
		}
	}
}
