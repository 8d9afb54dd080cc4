// Stand-in for the rule catalog server (see README): labels, which the catalog holds by name and
// applies to checked-in revisions of rule applications, one revision of a rule application at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data;
using IxbeLix.Repository.Service.Data.Requests;
using IxbeLix.Repository.Service.Data.Responses;

namespace IxbeLix.CatalogServer
{
	internal sealed partial class CatalogService
	{
		private StoredLabel FindLabel(string name)
		{
			StoredLabel label = _store.FindLabel(name);
			if(label == null)
				throw new InvalidIdException(name, "Label");
			return label;
		}

		private static LabelInfo ToLabelInfo(StoredLabel label)
		{
			return new LabelInfo { Id = label.Id, Label = label.Name, Comment = label.Comment, Username = label.Username, Date = label.Date };
		}

		/// <summary>
		/// The revisions of rule applications that carry the label.
		/// </summary>
		private List<DefInfo> LabelledRuleApps(StoredLabel label)
		{
			return _store.RuleApps.Values
				.SelectMany(app => app.Revisions.Where(r => r.Labels.Contains(label)).Select(r => ToDefInfo(app, r)))
				.ToList();
		}

		public CreateLabelResponse CreateLabel(CreateLabelRequest request)
		{
			return Serve(request, user =>
			{
				if(_store.FindLabel(request.Label) != null)
					throw new DuplicateNameException("Label", request.Label);

				_store.Labels.Add(new StoredLabel { Id = _store.NextId(), Name = request.Label, Comment = request.Comment ?? "", Username = user.Name, Date = DateTime.UtcNow });
				return new CreateLabelResponse();
			});
		}

		public RenameLabelResponse RenameLabel(RenameLabelRequest request)
		{
			return Serve(request, user =>
			{
				StoredLabel label = FindLabel(request.OldLabel);
				StoredLabel other = _store.FindLabel(request.NewLabel);
				if(other != null && other != label)
					throw new DuplicateNameException("Label", request.NewLabel);

				label.Name = request.NewLabel;
				return new RenameLabelResponse();
			});
		}

		/// <summary>
		/// Applies the label to the revision of the rule application the request names, and takes
		/// it off the rule application's other revisions.
		/// </summary>
		public ApplyLabelResponse ApplyLabel(ApplyLabelRequest request)
		{
			return Serve(request, user =>
			{
				StoredLabel label = FindLabel(request.Label);
				StoredRuleApp app = FindApp(request.AppDef.Guid);
				StoredRevision revision = FindRevision(app, request.AppDef.Revision, null);
				foreach(StoredRevision other in app.Revisions)
					other.Labels.Remove(label);
				revision.Labels.Add(label);
				return new ApplyLabelResponse();
			});
		}

		/// <summary>
		/// Takes the label off the given revision of the rule application, or off whichever
		/// revision carries it where the request gives revision 0.
		/// </summary>
		public RemoveLabelResponse RemoveLabel(RemoveLabelRequest request)
		{
			return Serve(request, user =>
			{
				StoredLabel label = FindLabel(request.Label);
				StoredRuleApp app = FindApp(request.AppDefGuid);
				if(request.Revision == 0)
				{
					foreach(StoredRevision revision in app.Revisions)
						revision.Labels.Remove(label);
				}
				else
				{
					FindRevision(app, request.Revision, null).Labels.Remove(label);
				}
				return new RemoveLabelResponse();
			});
		}

		/// <summary>
		/// For each revision of the def that stands in a labelled revision of a rule application,
		/// the labels on those rule application revisions.
		/// </summary>
		public GetLabelsForDefResponse GetLabelsForDef(GetLabelsForDefRequest request)
		{
			return Serve(request, user =>
			{
				var labels = new Dictionary<Def, List<LabelInfo>>();
				foreach(StoredRuleApp app in _store.RuleApps.Values)
				{
					StoredDef def;
					if(!app.Defs.TryGetValue(request.DefGuid, out def))
						continue;

					foreach(StoredRevision revision in app.Revisions.Where(r => r.Labels.Count > 0 && r.DefRevisions.ContainsKey(def.Guid)))
					{
						Def key = Def.Create(def.Guid, revision.DefRevisions[def.Guid], def.Type);
						List<LabelInfo> infos;
						if(!labels.TryGetValue(key, out infos))
							labels.Add(key, infos = new List<LabelInfo>());
						infos.AddRange(revision.Labels.Select(ToLabelInfo));
					}
				}
				return new GetLabelsForDefResponse { Labels = labels };
			});
		}

		public GetDefsForLabelResponse GetDefsForLabel(GetDefsForLabelRequest request)
		{
			return Serve(request, user => new GetDefsForLabelResponse { Defs = LabelledRuleApps(FindLabel(request.Label)) });
		}

		public GetAllLabelsResponse GetAllLabels(GetAllLabelsRequest request)
		{
			return Serve(request, user => new GetAllLabelsResponse { Labels = _store.Labels.ToDictionary(ToLabelInfo, LabelledRuleApps) });
		}
	}
}
