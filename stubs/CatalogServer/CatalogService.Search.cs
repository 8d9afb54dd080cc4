// Stand-in for the rule catalog server (see README): searching the managed defs of the rule
// applications' latest revisions by name, guid, XML, comments, attributes, rule expressions and
// entity; Active Directory search, which needs a directory the stand-in does not have, is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data;
using IxbeLix.Repository.Service.Data.Requests;
using IxbeLix.Repository.Service.Data.Responses;
using IxbeLix.Repository.UDFs;

namespace IxbeLix.CatalogServer
{
	internal sealed partial class CatalogService
	{
		private static bool Contains(string text, string part, bool caseSensitive)
		{
			return text != null && text.IndexOf(part, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private static bool PassesFilter(RuleRepositoryDefBase def, ManagedElementFilterType filter)
		{
			switch(filter)
			{
				case ManagedElementFilterType.RuleApplication: return def is RuleApplicationDef;
				case ManagedElementFilterType.RuleSet: return def is RuleSetDef && !(def is RuleFlowDef);
				case ManagedElementFilterType.RuleFlow: return def is RuleFlowDef;
				case ManagedElementFilterType.Schema: return def is EntityDef;
				case ManagedElementFilterType.DataElement: return def is DataElementDef;
				case ManagedElementFilterType.EndPoint: return def is EndPointDef;
				case ManagedElementFilterType.Category: return def is CategoryDef;
				case ManagedElementFilterType.UdfLibrary: return def is UdfLibraryDef;
				default: return true;
			}
		}

		private static bool Matches(RuleRepositoryDefBase def, SearchParameters criterion, bool caseSensitive)
		{
			string text = criterion.Text;
			switch(criterion.SearchType)
			{
				case DefSearchType.DefName:
				case DefSearchType.DisplayName:
					return Contains(def.Name, text, caseSensitive);
				case DefSearchType.DefGuid:
					return def.Guid == criterion.DefGuid;
				case DefSearchType.XmlBlob:
					return Contains(RuleRepositoryDefBase.GetXml(def), text, caseSensitive);
				case DefSearchType.Comments:
					return Contains(def.Comments, text, caseSensitive);
				case DefSearchType.Attributes:
					return def.Attributes.Any(group => group.Collection.Any(a => Contains(a.Key, text, caseSensitive) || Contains(a.Value, text, caseSensitive)));
				case DefSearchType.RuleExpressions:
					return XDocument.Parse(RuleRepositoryDefBase.GetXml(def)).Descendants()
						.Any(e => e.Name.LocalName == "FormulaText" && Contains(e.Value, text, caseSensitive));
				case DefSearchType.EntityName:
					RuleRepositoryDefBase entity = def;
					while(entity != null && !(entity is EntityDef))
						entity = entity.Parent;
					return entity != null && Contains(entity.Name, text, caseSensitive);
				default:
					throw new InvalidDataException("Unknown search type " + criterion.SearchType + ".");
			}
		}

		/// <summary>
		/// Each managed def (the rule application itself included) of the rule applications' latest
		/// revisions that passes the filter and matches all or any of the criteria, with the rule
		/// applications that hold it, up to the result limit; and whether those rule applications
		/// are active.
		/// </summary>
		public SearchResponse Search(SearchRequest request)
		{
			return Serve(request, user =>
			{
				List<SearchParameters> criteria = request.Criteria ?? new List<SearchParameters>();
				var matches = new Dictionary<DefInfo, List<DefInfo>>();
				var activation = new Dictionary<DefInfo, bool>();
				foreach(StoredRuleApp app in _store.RuleApps.Values)
				{
					RuleApplicationDef ruleApp = RuleApplicationDef.LoadXml(app.Latest.Xml);
					DefInfo appInfo = ToDefInfo(app, app.Latest);
					var defs = new List<RuleRepositoryDefBase>();
					ruleApp.VisitDefs(def =>
					{
						if(def == ruleApp || RuleRepositoryDefBase.IsCatalogManagedDef(def))
							defs.Add(def);
					});
					foreach(RuleRepositoryDefBase def in defs.Where(d => PassesFilter(d, request.Filter)))
					{
						Func<SearchParameters, bool> matchesCriterion = c => Matches(def, c, request.CaseSensitive);
						if(!(request.Chaining == SearchChaining.MatchAll ? criteria.All(matchesCriterion) : criteria.Any(matchesCriterion)))
							continue;

						DefInfo key = ToDefInfo(app, app.Defs[def.Guid], app.Latest.DefRevisions[def.Guid]);
						List<DefInfo> holders;
						if(!matches.TryGetValue(key, out holders))
						{
							if(matches.Count >= request.ResultLimit)
								continue;
							matches.Add(key, holders = new List<DefInfo>());
						}
						holders.Add(appInfo);
						activation[appInfo] = app.IsActive;
					}
				}
				return new SearchResponse { Result = new SearchResult(matches, activation, criteria) };
			});
		}

		public ADSearchResponse SearchActiveDirectory(ADSearchRequest request)
		{
			return Serve<ADSearchResponse>(request, user =>
			{
				throw new NotSupportedException("The stand-in catalog cannot search Active Directory: it has no directory to search (none can be had here).");
			});
		}
	}
}
