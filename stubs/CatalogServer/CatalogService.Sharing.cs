// Stand-in for the rule catalog server (see README): defs shared by rule applications: their flags
// (shareable, deprecated, master rule application), the shareable defs of the catalog, reading a def
// or a schema's defs at a revision, and the stale defs of a rule application and updating them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Repository;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data;
using IxbeLix.Repository.Service.Data.Requests;
using IxbeLix.Repository.Service.Data.Responses;

namespace IxbeLix.CatalogServer
{
	internal sealed partial class CatalogService
	{
		private StoredDef FindDef(Guid defGuid)
		{
			StoredDef def = _store.FindDef(defGuid);
			if(def == null)
				throw new InvalidIdException(defGuid.ToString(), "Def");
			return def;
		}

		/// <summary>
		/// A checked-in revision that holds the def at the public revision (the last of the first rule
		/// application found to hold it); a revision above the latest (a checked-out one) stands for
		/// the latest.
		/// </summary>
		private StoredRevision FindRevisionHolding(StoredDef def, int publicRevision, out StoredRuleApp app)
		{
			if(publicRevision > def.PublicRevision)
				publicRevision = def.PublicRevision;
			foreach(StoredRuleApp candidate in _store.RuleApps.Values)
			{
				int held;
				StoredRevision revision = candidate.Revisions.LastOrDefault(r => r.DefRevisions.TryGetValue(def.Guid, out held) && held == publicRevision);
				if(revision != null)
				{
					app = candidate;
					return revision;
				}
			}
			throw new InvalidRevisionException(def.Name, publicRevision);
		}

		private RuleApplicationDef LoadRevisionHolding(StoredDef def, int publicRevision)
		{
			StoredRuleApp app;
			return RuleApplicationDef.LoadXml(FindRevisionHolding(def, publicRevision, out app).Xml);
		}

		/// <summary>
		/// The def as it stands in the checked-in revision that holds it at the public revision.
		/// </summary>
		private DefXml DefXmlAt(Guid defGuid, int publicRevision)
		{
			return DefXml.FromDef(LoadRevisionHolding(FindDef(defGuid), publicRevision).LookupItemReturnNull(defGuid));
		}

		/// <summary>
		/// The defs of the rule application's schema: its entities and schema end points.
		/// </summary>
		private static List<DefXml> SchemaDefXmls(RuleApplicationDef ruleApp)
		{
			return RuleAppSchema.Create(ruleApp).Defs.Select(d => DefXml.FromDef(ruleApp.LookupItemReturnNull(d.Guid))).ToList();
		}

		/// <summary>
		/// The def's info at the public revision, with the master rule application the def has
		/// (none where it has none).
		/// </summary>
		private DefInfo ToSharedDefInfo(StoredDef def, int publicRevision)
		{
			StoredRuleApp app;
			publicRevision = Math.Min(publicRevision, def.PublicRevision);
			FindRevisionHolding(def, publicRevision, out app);
			DefInfo info = ToDefInfo(app, def, publicRevision);
			StoredRuleApp master = null;
			if(def.MasterRuleAppGuid.HasValue)
				_store.RuleApps.TryGetValue(def.MasterRuleAppGuid.Value, out master);
			info.MasterRuleappGuid = def.MasterRuleAppGuid;
			info.MasterRuleappName = master == null ? null : master.Name;
			return info;
		}

		/// <summary>
		/// The schema at its latest revision: its info, defs and the schema permissions of the rule
		/// application that holds it.
		/// </summary>
		private SchemaSharingInfo ToSchemaSharingInfo(StoredDef schema)
		{
			RuleApplicationDef ruleApp = LoadRevisionHolding(schema, schema.PublicRevision);
			var permissions = new System.IO.StringWriter();
			new XmlSerializer(typeof(SecurityPermissionCollection), new XmlRootAttribute("SchemaSecurityPermissions") { Namespace = Constants.Schema.XmlNamespace })
				.Serialize(permissions, ruleApp.SchemaSecurityPermissions);
			return new SchemaSharingInfo { SchemaInfo = ToSharedDefInfo(schema, schema.PublicRevision), SchemaDefXmls = SchemaDefXmls(ruleApp), PermissionXml = permissions.ToString() };
		}

		public UpdateDefResponse UpdateDef(UpdateDefRequest request)
		{
			return Serve(request, user =>
			{
				StoredDef def = FindDef(request.DefGuid);
				switch(request.UpdateType)
				{
					case UpdateDefRequest.DefUpdateType.ShareableFlag:
						def.IsShareable = request.Shareable;
						break;
					case UpdateDefRequest.DefUpdateType.DeprecatedFlag:
						def.IsDeprecated = request.Deprecated;
						break;
					case UpdateDefRequest.DefUpdateType.MasterRuleapp:
						def.MasterRuleAppGuid = request.MasterAppGuid.GetValueOrDefault() == Guid.Empty ? (Guid?)null : FindApp(request.MasterAppGuid.Value).Guid;
						break;
					default:
						throw new InvalidDataException("Unknown def update type " + request.UpdateType + ".");
				}
				return new UpdateDefResponse();
			});
		}

		public UpdateRuleAppResponse UpdateRuleApp(UpdateRuleAppRequest request)
		{
			return Serve(request, user =>
			{
				StoredRuleApp app = FindApp(request.AppGuid);
				switch(request.UpdateType)
				{
					case UpdateRuleAppRequest.RuleAppUpdateType.NewDefsShareableFlag:
						app.NewDefsShareable = request.NewDefsAreShareable;
						break;
					case UpdateRuleAppRequest.RuleAppUpdateType.IsActiveFlag:
						app.IsActive = request.IsActive;
						break;
					default:
						throw new InvalidDataException("Unknown rule application update type " + request.UpdateType + ".");
				}
				return new UpdateRuleAppResponse();
			});
		}

		/// <summary>
		/// A def at the revision its Def names, or at a public revision.
		/// </summary>
		public GetDefResponse GetDef(GetDefRequest request)
		{
			return Serve(request, user =>
			{
				switch(request.RequestType)
				{
					case GetDefRequest.GetDefType.Exact:
						return new GetDefResponse { DefXmls = new List<DefXml> { DefXmlAt(request.Def.Guid, request.Def.InternalRevision) } };
					case GetDefRequest.GetDefType.ByExternalRevision:
						return new GetDefResponse { DefXmls = new List<DefXml> { DefXmlAt(request.DefGuids[0], request.PublicRevision) } };
					default:
						throw new InvalidDataException("Unknown def request type " + request.RequestType + ".");
				}
			});
		}

		/// <summary>
		/// The infos of the defs the catalog holds; the others are left out.
		/// </summary>
		public GetDefInfosResponse GetDefInfos(GetDefInfosRequest request)
		{
			return Serve(request, user => new GetDefInfosResponse
			{
				Defs = (request.Defs ?? new List<Def>())
					.Select(d => new { Def = d, Stored = _store.FindDef(d.Guid) })
					.Where(d => d.Stored != null)
					.Select(d => ToSharedDefInfo(d.Stored, d.Def.InternalRevision)).ToList()
			});
		}

		public GetDefsForSchemaResponse GetDefsForSchema(GetDefsForSchemaRequest request)
		{
			return Serve(request, user => new GetDefsForSchemaResponse { Defs = SchemaDefXmls(LoadRevisionHolding(FindDef(request.Schema.Guid), request.Schema.InternalRevision)) });
		}

		/// <summary>
		/// The schema at its latest revision, to bind a rule application to.
		/// </summary>
		public GetSchemaSharingInfoResponse GetSchemaSharingInfo(GetSchemaSharingInfoRequest request)
		{
			return Serve(request, user => new GetSchemaSharingInfoResponse { Info = ToSchemaSharingInfo(FindDef(request.Schema.Guid)) });
		}

		/// <summary>
		/// Each shareable def that is not deprecated, with the rule applications whose latest
		/// revision holds it.
		/// </summary>
		public GetShareableDefsResponse GetAllShareableDefs(GetShareableDefsRequest request)
		{
			return Serve(request, user =>
			{
				var response = new GetShareableDefsResponse();
				foreach(StoredDef def in _store.RuleApps.Values.SelectMany(app => app.Defs.Values).Distinct().Where(d => d.IsShareable && !d.IsDeprecated))
				{
					List<StoredRuleApp> holders = _store.RuleApps.Values.Where(app => app.Latest.DefRevisions.ContainsKey(def.Guid)).ToList();
					if(holders.Count > 0)
						response.Defs.Add(ToSharedDefInfo(def, def.PublicRevision), holders.Select(app => ToDefInfo(app, app.Latest)).ToList());
				}
				return response;
			});
		}

		/// <summary>
		/// The defs the client holds at a revision below their latest in the catalog (changed since
		/// in a rule application that shares them), with the check-in that made their latest.
		/// </summary>
		public GetStaleDefsForRuleAppResponse GetStaleDefsForRuleApp(GetStaleDefsForRuleAppRequest request)
		{
			return Serve(request, user =>
			{
				var stale = new StaleDefInfo();
				foreach(Def candidate in request.CandidateDefs ?? new List<Def>())
				{
					StoredDef def = _store.FindDef(candidate.Guid);
					if(def != null && def.Guid != request.AppDef.Guid && candidate.InternalRevision < def.PublicRevision)
						stale.Add(ToSharedDefInfo(def, def.PublicRevision), def.History[def.PublicRevision], true);
				}
				return new GetStaleDefsForRuleAppResponse { StaleDefs = stale };
			});
		}

		private static void ReplaceDef(RuleRepositoryDefBase local, RuleRepositoryDefBase replacement)
		{
			RuleRepositoryDefCollection collection = local.ParentCollection;
			int index = collection.IndexOf(local);
			collection.Remove(local);
			collection.Insert(index, replacement);
		}

		/// <summary>
		/// The rule application with the def replaced by its latest revision (a schema by the latest
		/// of the schema it shares), loaded again: its guid lookup still finds the def replaced;
		/// loaded again, it finds the new one.
		/// </summary>
		private RuleApplicationDef ReplaceByLatest(RuleApplicationDef ruleApp, StoredDef def)
		{
			if(def.Type == typeof(RuleApplicationSchemaDef))
				RuleAppSchema.ReplaceSchema(ruleApp, ToSchemaSharingInfo(def));
			else if(def.Guid != ruleApp.Guid)
				ReplaceDef(ruleApp.LookupItemReturnNull(def.Guid), DefXml.ToDef(DefXmlAt(def.Guid, def.PublicRevision)));
			return RuleApplicationDef.LoadXml(ruleApp.GetXml());
		}

		/// <summary>
		/// Answers the rule application the client sends with the given defs replaced by their latest
		/// revisions (a schema by the latest of the schema it shares).
		/// </summary>
		public UpdateStaleDefsResponse UpdateStaleDefs(UpdateStaleDefsRequest request)
		{
			return Serve(request, user =>
			{
				RuleApplicationDef ruleApp = LoadRuleApp(request.Metadata, request.AppDef.Guid);
				foreach(Def stale in request.StaleDefs ?? new List<Def>())
					ruleApp = ReplaceByLatest(ruleApp, FindDef(stale.Guid));
				return new UpdateStaleDefsResponse { AppXml = ToDefXml(ruleApp.GetXml()) };
			});
		}
	}
}
