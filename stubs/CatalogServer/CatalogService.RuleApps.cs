// Stand-in for the rule catalog server (see README): rule applications, their revisions and the defs
// in them: create, save, overwrite, promote, delete, and reading them back by name, guid, revision and
// label.
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data;
using IxbeLix.Repository.Service.Data.Requests;
using IxbeLix.Repository.Service.Data.Responses;

namespace IxbeLix.CatalogServer
{
	internal sealed partial class CatalogService
	{
		/// <summary>
		/// A def the catalog keeps revisions of, as it stands in a rule application: the rule
		/// application itself, its schema, and each catalog-managed def in it.
		/// </summary>
		private sealed class ManagedDef
		{
			public Guid Guid;
			public Type Type;
			public string Name;
			public Action<int, int> SetRevisions;
		}

		private static List<ManagedDef> ManagedDefs(RuleApplicationDef ruleApp)
		{
			var defs = new List<ManagedDef>
			{
				new ManagedDef { Guid = ruleApp.SchemaGuid, Type = typeof(RuleApplicationSchemaDef), Name = ruleApp.Name + " schema",
					SetRevisions = (revision, publicRevision) => { ruleApp.SchemaRevision = revision; ruleApp.SchemaPublicRevision = publicRevision; } }
			};
			ruleApp.VisitDefs(def =>
			{
				if(def == ruleApp || RuleRepositoryDefBase.IsCatalogManagedDef(def))
					defs.Add(new ManagedDef { Guid = def.Guid, Type = def.GetType(), Name = def.Name,
						SetRevisions = (revision, publicRevision) => { def.Revision = revision; def.PublicRevision = publicRevision; } });
			});
			return defs;
		}

		private static RuleApplicationDef LoadRuleApp(RuleAppMetadata metadata, Guid appGuid)
		{
			if(metadata == null || metadata.AppXml == null || string.IsNullOrEmpty(metadata.AppXml.Xml))
				throw new InvalidDataException("The request carries no rule application.");

			RuleApplicationDef ruleApp = RuleApplicationDef.LoadXml(metadata.AppXml.Xml);
			if(ruleApp.Guid != appGuid)
				throw new InvalidDataException("The rule application's guid " + ruleApp.Guid + " is not " + appGuid + ".");
			return ruleApp;
		}

		private static DefXml ToDefXml(string xml)
		{
			return xml == null ? DefXml.None : new DefXml(xml, typeof(RuleApplicationDef));
		}

		private StoredRuleApp FindApp(Guid appGuid)
		{
			StoredRuleApp app;
			if(!_store.RuleApps.TryGetValue(appGuid, out app))
				throw new InvalidIdException(appGuid.ToString(), "RuleApplication");
			return app;
		}

		private StoredRuleApp FindApp(string name)
		{
			StoredRuleApp app = _store.FindRuleApp(name);
			if(app == null)
				throw new InvalidIdException(name, "RuleApplication");
			return app;
		}

		/// <summary>
		/// The checked-in revision a caller asks for: the one carrying the label, the one with the
		/// public revision, or the latest.
		/// </summary>
		private static StoredRevision FindRevision(StoredRuleApp app, int? publicRevision, string label)
		{
			if(label != null)
			{
				StoredRevision labelled = app.FindRevision(label);
				if(labelled == null)
					throw new InvalidIdException(label, "Label", string.Format("The label '{0}' is not applied to the rule application '{1}'.", label, app.Name));
				return labelled;
			}
			if(!publicRevision.HasValue)
				return app.Latest;

			StoredRevision revision = app.FindRevision(publicRevision.Value);
			if(revision == null)
				throw new InvalidRevisionException(app.Name, publicRevision.Value);
			return revision;
		}

		/// <summary>
		/// Makes a new checked-in revision of the rule application from the given content. The rule
		/// application gets a new revision, and so does each def that is new or that
		/// <paramref name="changed"/> names; the others keep theirs (a def shared from another rule
		/// application keeps its latest). The revisions go into the XML.
		/// </summary>
		private StoredRevision AddRevision(StoredRuleApp app, RuleApplicationDef ruleApp, StoredUser user, string comment, Predicate<Guid> changed)
		{
			var checkin = new CheckinInfo { Id = _store.NextId(), Username = user.Name, Date = DateTime.UtcNow, Comment = comment ?? "" };
			var revision = new StoredRevision { PublicRevision = app.Revisions.Count == 0 ? 1 : app.Latest.PublicRevision + 1, Checkin = checkin };
			foreach(ManagedDef managed in ManagedDefs(ruleApp))
			{
				StoredDef def;
				if(!app.Defs.TryGetValue(managed.Guid, out def))
				{
					// A def another rule application holds is shared, not made anew.
					def = _store.FindDef(managed.Guid) ?? new StoredDef { Id = _store.NextId(), Guid = managed.Guid, Type = managed.Type, IsShareable = app.NewDefsShareable };
					app.Defs.Add(def.Guid, def);
				}
				def.Name = managed.Name;
				if(def.PublicRevision == 0 || def.Guid == app.Guid || changed(def.Guid))
				{
					def.PublicRevision++;
					def.History[def.PublicRevision] = checkin;
				}
				revision.DefRevisions[def.Guid] = def.PublicRevision;
				managed.SetRevisions(def.PublicRevision, def.PublicRevision);
			}
			revision.Xml = ruleApp.GetXml();

			app.Name = ruleApp.Name;
			app.Revisions.Add(revision);
			Touch(app, user);
			return revision;
		}

		/// <summary>
		/// The user's working copy of the rule application, with the revisions of the catalog
		/// written into it: a def the user has checked out carries the revision it gets at check-in.
		/// </summary>
		private string SetWorkingCopy(StoredRuleApp app, RuleApplicationDef ruleApp, StoredUser user)
		{
			foreach(ManagedDef managed in ManagedDefs(ruleApp))
			{
				StoredDef def;
				if(app.Defs.TryGetValue(managed.Guid, out def))
				{
					bool checkedOut = string.Equals(app.CheckedOutTo(def.Guid), user.Name, StringComparison.OrdinalIgnoreCase);
					managed.SetRevisions(def.PublicRevision + (checkedOut ? 1 : 0), def.PublicRevision);
				}
			}
			string xml = ruleApp.GetXml();
			app.WorkingXml[user.Name] = xml;
			Touch(app, user);
			return xml;
		}

		private static void Touch(StoredRuleApp app, StoredUser user)
		{
			app.LastModifiedBy = user.Name;
			app.LastModified = DateTime.UtcNow;
		}

		/// <summary>
		/// Another user's check-out on the rule application stops a change to it.
		/// </summary>
		private static void EnsureNoCheckoutsByOthers(StoredRuleApp app, StoredUser user)
		{
			StoredCheckout other = app.Checkouts.Find(c => !string.Equals(c.Username, user.Name, StringComparison.OrdinalIgnoreCase));
			if(other != null)
				throw new AlreadyCheckedOutException(app.Name, other.Username);
		}

		private static void DropCheckouts(StoredRuleApp app, StoredUser user)
		{
			app.Checkouts.RemoveAll(c => string.Equals(c.Username, user.Name, StringComparison.OrdinalIgnoreCase));
			app.WorkingXml.Remove(user.Name);
		}

		private static DefInfo ToDefInfo(StoredRuleApp app, StoredDef def, int publicRevision)
		{
			return new DefInfo
			{
				Key = Def.Create(def.Guid, publicRevision, def.Type),
				PublicRevision = publicRevision,
				LatestPublicRevision = def.PublicRevision,
				Name = def.Name,
				IsShareable = def.IsShareable,
				IsDeprecated = def.IsDeprecated,
				MasterRuleappName = app.Name,
				MasterRuleappGuid = app.Guid,
				CheckedOutTo = app.CheckedOutTo(def.Guid)
			};
		}

		private static DefInfo ToDefInfo(StoredRuleApp app, StoredRevision revision)
		{
			return ToDefInfo(app, app.Defs[app.Guid], revision.PublicRevision);
		}

		public CreateRuleAppResponse CreateRuleApp(CreateRuleAppRequest request)
		{
			return Serve(request, user =>
			{
				RuleApplicationDef ruleApp = LoadRuleApp(request.Metadata, request.AppGuid);
				if(_store.RuleApps.ContainsKey(ruleApp.Guid) || _store.FindRuleApp(ruleApp.Name) != null)
					throw new DuplicateNameException("RuleApplication", ruleApp.Name);

				var app = new StoredRuleApp { Guid = ruleApp.Guid, Name = ruleApp.Name };
				_store.RuleApps.Add(app.Guid, app);
				StoredRevision revision = AddRevision(app, ruleApp, user, request.Comments, _ => false);
				if(request.Checkin)
					return new CreateRuleAppResponse { AppXml = ToDefXml(revision.Xml) };

				// Left checked out to its creator, whole.
				var checkout = new StoredCheckout { Id = _store.NextId(), Username = user.Name, Date = DateTime.UtcNow, Comment = request.Comments };
				checkout.DefGuids.AddRange(app.Defs.Keys);
				app.Checkouts.Add(checkout);
				return new CreateRuleAppResponse { AppXml = ToDefXml(SetWorkingCopy(app, RuleApplicationDef.LoadXml(revision.Xml), user)) };
			});
		}

		/// <summary>
		/// Saves the user's working copy; the user must have something in the rule application
		/// checked out.
		/// </summary>
		public SaveRuleAppResponse SaveRuleApp(SaveRuleAppRequest request)
		{
			return Serve(request, user =>
			{
				StoredRuleApp app = FindApp(request.AppDef.Guid);
				if(!app.Checkouts.Exists(c => string.Equals(c.Username, user.Name, StringComparison.OrdinalIgnoreCase)))
					throw new SaveException(app.Guid, string.Format("The rule application '{0}' is not checked out by '{1}'.", app.Name, user.Name));

				string xml = SetWorkingCopy(app, LoadRuleApp(request.Metadata, app.Guid), user);
				return new SaveRuleAppResponse { RuleAppXml = ToDefXml(xml) };
			});
		}

		/// <summary>
		/// Replaces the rule application's content: as a new checked-in revision, or as the user's
		/// working copy with the whole rule application checked out to the user.
		/// </summary>
		public OverwriteRuleAppResponse OverwriteRuleApp(OverwriteRuleAppRequest request)
		{
			return Serve(request, user =>
			{
				StoredRuleApp app = FindApp(request.TargetAppGuid);
				EnsureNoCheckoutsByOthers(app, user);
				RuleApplicationDef ruleApp = LoadRuleApp(request.Metadata, app.Guid);
				if(request.Checkin)
				{
					DropCheckouts(app, user);
					return new OverwriteRuleAppResponse { AppXml = ToDefXml(AddRevision(app, ruleApp, user, request.Comment, _ => true).Xml) };
				}

				DropCheckouts(app, user);
				var checkout = new StoredCheckout { Id = _store.NextId(), Username = user.Name, Date = DateTime.UtcNow, Comment = request.Comment ?? "" };
				checkout.DefGuids.AddRange(ManagedDefs(ruleApp).Select(d => d.Guid).Where(app.Defs.ContainsKey));
				app.Checkouts.Add(checkout);
				return new OverwriteRuleAppResponse { AppXml = ToDefXml(SetWorkingCopy(app, ruleApp, user)) };
			});
		}

		/// <summary>
		/// Makes the given content (often an older revision) the latest revision.
		/// </summary>
		public PromoteRuleAppResponse PromoteRuleApp(PromoteRuleAppRequest request)
		{
			return Serve(request, user =>
			{
				StoredRuleApp app = FindApp(request.AppDef.Guid);
				EnsureNoCheckoutsByOthers(app, user);
				StoredRevision revision = AddRevision(app, LoadRuleApp(request.Metadata, app.Guid), user, request.Comment, _ => true);
				if(!string.IsNullOrEmpty(request.Description))
					app.Description = request.Description;
				return new PromoteRuleAppResponse { AppXml = ToDefXml(revision.Xml) };
			});
		}

		/// <summary>
		/// Deletes the latest revision (and answers the one before, or none), the revisions between
		/// MaxRevisionToKeep and the latest, or the whole rule application. No one may have it
		/// checked out.
		/// </summary>
		public DeleteRuleAppResponse DeleteRuleApp(DeleteRuleAppRequest request)
		{
			return Serve(request, user =>
			{
				StoredRuleApp app = FindApp(request.AppGuid);
				if(app.Checkouts.Count > 0)
					throw new AlreadyCheckedOutException(app.Name, app.Checkouts[0].Username);

				var removed = new List<StoredRevision>();
				switch(request.RequestType)
				{
					case DeleteRuleAppRequest.DeleteRuleAppType.Latest:
						removed.Add(app.Latest);
						break;
					case DeleteRuleAppRequest.DeleteRuleAppType.PreviousRevisions:
						removed.AddRange(app.Revisions.Where(r => r != app.Latest && r.PublicRevision > request.MaxRevisionToKeep));
						break;
					case DeleteRuleAppRequest.DeleteRuleAppType.All:
						removed.AddRange(app.Revisions);
						break;
					default:
						throw new InvalidDataException("Unknown delete request type " + request.RequestType + ".");
				}

				app.Revisions.RemoveAll(removed.Contains);
				if(app.Revisions.Count == 0)
				{
					_store.RuleApps.Remove(app.Guid);
					return new DeleteRuleAppResponse();
				}

				// Each def goes back to its revision in the latest revision left, and forgets the
				// check-ins of the revisions deleted.
				foreach(StoredDef def in app.Defs.Values.ToList())
				{
					int publicRevision;
					if(!app.Latest.DefRevisions.TryGetValue(def.Guid, out publicRevision))
					{
						app.Defs.Remove(def.Guid);
						continue;
					}
					def.PublicRevision = publicRevision;
					foreach(int key in def.History.Keys.ToList())
					{
						if(key > publicRevision || removed.Exists(r => r.Checkin == def.History[key]))
							def.History.Remove(key);
					}
				}
				Touch(app, user);
				return new DeleteRuleAppResponse { RuleAppXml = ToDefXml(app.Latest.Xml) };
			});
		}

		/// <summary>
		/// The latest rule application is the user's working copy where the user has one, else the
		/// latest checked-in revision.
		/// </summary>
		public GetRuleAppResponse GetRuleApp(GetRuleAppRequest request)
		{
			return Serve(request, user =>
			{
				StoredRuleApp app;
				string workingXml;
				switch(request.RequestType)
				{
					case GetRuleAppRequest.GetRuleAppType.LatestByGuid:
					case GetRuleAppRequest.GetRuleAppType.LatestByName:
						app = request.RequestType == GetRuleAppRequest.GetRuleAppType.LatestByGuid ? FindApp(request.AppGuid) : FindApp(request.RuleappName);
						if(app.WorkingXml.TryGetValue(user.Name, out workingXml))
							return new GetRuleAppResponse { RuleAppXml = ToDefXml(workingXml) };
						return new GetRuleAppResponse { RuleAppXml = ToDefXml(app.Latest.Xml) };
					case GetRuleAppRequest.GetRuleAppType.Exact:
						app = FindApp(request.AppDef.Guid);
						return new GetRuleAppResponse { RuleAppXml = ToDefXml(FindRevision(app, request.AppDef.Revision, null).Xml) };
					case GetRuleAppRequest.GetRuleAppType.ByExternalRevision:
						app = FindApp(request.AppGuid);
						return new GetRuleAppResponse { RuleAppXml = ToDefXml(FindRevision(app, request.PublicRevision, null).Xml) };
					case GetRuleAppRequest.GetRuleAppType.ByLabel:
						app = FindApp(request.AppGuid);
						return new GetRuleAppResponse { RuleAppXml = ToDefXml(FindRevision(app, null, request.Label).Xml) };
					default:
						throw new InvalidDataException("Unknown rule application request type " + request.RequestType + ".");
				}
			});
		}

		/// <summary>
		/// Finds the checked-in revision a GetRuleAppRef or DoesRuleAppExist request names.
		/// </summary>
		private StoredRevision FindRevision(bool byGuid, Guid appGuid, string name, int? publicRevision, string label, out StoredRuleApp app)
		{
			app = byGuid ? FindApp(appGuid) : FindApp(name);
			return FindRevision(app, publicRevision, label);
		}

		public GetRuleAppRefResponse GetRuleAppRef(GetRuleAppRefRequest request)
		{
			return Serve(request, user =>
			{
				bool byGuid = request.RequestType <= GetRuleAppRefRequest.GetRefType.ByGuidAndLabel;
				StoredRuleApp app;
				StoredRevision revision = FindRevision(byGuid, request.AppGuid, request.RuleappName, request.PublicRevision, request.Label, out app);
				return new GetRuleAppRefResponse { AppRef = RuleAppRef.Create(app.Guid, revision.PublicRevision, app.Name, app.IsActive, revision.Labels.Select(l => l.Name).ToList()) };
			});
		}

		public DoesRuleAppExistResponse DoesRuleAppExist(DoesRuleAppExistRequest request)
		{
			return Serve(request, user =>
			{
				bool byGuid = request.RequestType <= DoesRuleAppExistRequest.GetRefType.ByGuidAndLabel;
				try
				{
					StoredRuleApp app;
					FindRevision(byGuid, request.AppGuid, request.RuleappName, request.PublicRevision, request.Label, out app);
					return new DoesRuleAppExistResponse { Exist = true };
				}
				catch(RepositoryServiceException)
				{
					return new DoesRuleAppExistResponse { Exist = false };
				}
			});
		}

		public GetAllRuleappsResponse GetAllRuleapps(GetAllRuleappsRequest request)
		{
			return Serve(request, user => new GetAllRuleappsResponse { RuleApps = _store.RuleApps.Values.Select(app => ToDefInfo(app, app.Latest)).ToList() });
		}

		public GetRuleAppSummaryResponse GetRuleAppSummary(GetRuleAppSummaryRequest request)
		{
			return Serve(request, user => new GetRuleAppSummaryResponse
			{
				RuleApps = _store.RuleApps.Values.Select(app =>
				{
					StoredCheckout checkout = app.Checkouts.Find(c => request.IncludeCheckoutsForAllUsers || string.Equals(c.Username, user.Name, StringComparison.OrdinalIgnoreCase));
					StoredRevision labelled = app.Revisions.LastOrDefault(r => r.Labels.Count > 0);
					return new RuleAppInfo
					{
						AppGuid = app.Guid,
						Name = app.Name,
						Description = app.Description,
						IsActive = app.IsActive,
						LastCheckedInPublicRevision = app.Latest.PublicRevision,
						LastCheckedInBy = app.Latest.Checkin.Username,
						LastCheckedIn = app.Latest.Checkin.Date,
						LastModifiedBy = app.LastModifiedBy,
						LastModified = app.LastModified,
						CheckedOutBy = checkout == null ? null : checkout.Username,
						CheckedOut = checkout == null ? (DateTime?)null : checkout.Date,
						LastLabelName = labelled == null ? null : labelled.Labels[labelled.Labels.Count - 1].Name,
						LastLabelAppRevision = labelled == null ? (int?)null : labelled.PublicRevision,
						LastLabelDefPublicRevision = labelled == null ? (int?)null : labelled.PublicRevision,
						LabelCount = app.Revisions.Sum(r => r.Labels.Count),
						Revisions = app.Revisions.Count
					};
				}).ToList()
			});
		}

		/// <summary>
		/// The managed defs of the rule application's given revision (the latest where it has no
		/// such revision).
		/// </summary>
		public GetDefsForRuleAppResponse GetDefsForRuleApp(GetDefsForRuleAppRequest request)
		{
			return Serve(request, user =>
			{
				StoredRuleApp app = FindApp(request.AppDef.Guid);
				StoredRevision revision = app.FindRevision(request.AppDef.Revision) ?? app.Latest;
				return new GetDefsForRuleAppResponse { Defs = new RuleApplicationDefInfo(revision.DefRevisions.Select(d => ToDefInfo(app, app.Defs[d.Key], d.Value))) };
			});
		}
	}
}
