// Stand-in for the rule catalog server (see README): the in-memory store the stand-in's service keeps
// its catalog in (users, rule applications with their revisions, check-outs and labels).
using System;
using System.Collections.Generic;
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.CatalogServer
{
	/// <summary>
	/// Everything the catalog holds. Callers take <see cref="Sync"/> while they read or change it.
	/// </summary>
	internal sealed partial class CatalogStore
	{
		public readonly object Sync = new object();
		public readonly List<StoredUser> Users = new List<StoredUser>();
		public readonly Dictionary<Guid, StoredRuleApp> RuleApps = new Dictionary<Guid, StoredRuleApp>();
		public readonly List<StoredLabel> Labels = new List<StoredLabel>();
		private int _lastId;

		public CatalogStore(string adminName, string adminPassword)
		{
			Users.Add(new StoredUser { Id = NextId(), Name = adminName, Password = adminPassword, IsActive = true });
		}

		/// <summary>
		/// Ids of users, defs, labels, check-ins and check-out sets come from one sequence.
		/// </summary>
		public int NextId()
		{
			return ++_lastId;
		}

		public StoredUser FindUser(string name)
		{
			return Users.Find(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public StoredRuleApp FindRuleApp(string name)
		{
			foreach(StoredRuleApp app in RuleApps.Values)
			{
				if(string.Equals(app.Name, name, StringComparison.OrdinalIgnoreCase))
					return app;
			}
			return null;
		}

		public StoredLabel FindLabel(string name)
		{
			return Labels.Find(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}

	internal sealed class StoredUser
	{
		public int Id;
		public string Name;
		public string Password;
		public bool IsActive;
		public string EmailAddress;
	}

	/// <summary>
	/// A rule application: its checked-in revisions (oldest first), the defs the catalog manages in
	/// it, the check-out sets on it and each user's working copy (the XML the user last saved or
	/// checked out).
	/// </summary>
	internal sealed class StoredRuleApp
	{
		public Guid Guid;
		public string Name;
		public string Description = "";
		public bool IsActive = true;
		public bool NewDefsShareable;
		public string LastModifiedBy;
		public DateTime LastModified;
		public readonly List<StoredRevision> Revisions = new List<StoredRevision>();
		public readonly Dictionary<Guid, StoredDef> Defs = new Dictionary<Guid, StoredDef>();
		public readonly List<StoredCheckout> Checkouts = new List<StoredCheckout>();
		public readonly Dictionary<string, string> WorkingXml = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public StoredRevision Latest
		{
			get { return Revisions[Revisions.Count - 1]; }
		}

		public StoredRevision FindRevision(int publicRevision)
		{
			return Revisions.Find(r => r.PublicRevision == publicRevision);
		}

		public StoredRevision FindRevision(string label)
		{
			return Revisions.Find(r => r.Labels.Exists(l => string.Equals(l.Name, label, StringComparison.OrdinalIgnoreCase)));
		}

		/// <summary>
		/// The user who has the def checked out, or null.
		/// </summary>
		public string CheckedOutTo(Guid defGuid)
		{
			StoredCheckout checkout = Checkouts.Find(c => c.DefGuids.Contains(defGuid));
			return checkout == null ? null : checkout.Username;
		}
	}

	/// <summary>
	/// One checked-in revision of a rule application: its XML (with the revisions written into it),
	/// the public revision of each managed def in it, the check-in and the labels applied to it.
	/// </summary>
	internal sealed class StoredRevision
	{
		public int PublicRevision;
		public string Xml;
		public CheckinInfo Checkin;
		public readonly Dictionary<Guid, int> DefRevisions = new Dictionary<Guid, int>();
		public readonly List<StoredLabel> Labels = new List<StoredLabel>();
	}

	/// <summary>
	/// A def the catalog manages (the rule application itself, its schema, entities, rule sets ...):
	/// its latest checked-in revision and the check-in that made each of its revisions. A checked-out
	/// def carries the revision it will get at check-in, one above its latest. A def rule applications
	/// share is one StoredDef in each's Defs; it may be shareable, deprecated, and have a master rule
	/// application.
	/// </summary>
	internal sealed class StoredDef
	{
		public int Id;
		public Guid Guid;
		public Type Type;
		public string Name;
		public int PublicRevision;
		public bool IsShareable;
		public bool IsDeprecated;
		public Guid? MasterRuleAppGuid;
		public readonly Dictionary<int, CheckinInfo> History = new Dictionary<int, CheckinInfo>();
	}

	internal sealed class StoredCheckout
	{
		public long Id;
		public string Username;
		public DateTime Date;
		public string Comment;
		public readonly List<Guid> DefGuids = new List<Guid>();
	}

	internal sealed class StoredLabel
	{
		public int Id;
		public string Name;
		public string Comment;
		public string Username;
		public DateTime Date;
	}
}
