// Stand-in for the rule catalog server (see README): checking defs out and in, undoing the check-out
// of a rule application, of single defs or of one check-out set, deleting a user's workspace, the
// check-outs in the catalog and the check-in history of a def.
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data;
using IxbeLix.Repository.Service.Data.Requests;
using IxbeLix.Repository.Service.Data.Responses;
using IxbeLix.Security;

namespace IxbeLix.CatalogServer
{
	internal sealed partial class CatalogService
	{
		private static bool IsUser(string username, StoredUser user)
		{
			return string.Equals(username, user.Name, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Checks the defs out to the user as one check-out set and answers each with the revision
		/// it gets at check-in. A def checked out to another user stops the check-out.
		/// </summary>
		public CheckoutDefsResponse CheckoutDefs(CheckoutDefsRequest request)
		{
			return Serve(request, user =>
			{
				StoredRuleApp app = FindApp(request.AppDef.Guid);
				var checkout = new StoredCheckout { Id = _store.NextId(), Username = user.Name, Date = DateTime.UtcNow, Comment = request.Comment ?? "" };
				var checkedOut = new List<Def>();
				foreach(Def requested in request.Defs ?? new List<Def>())
				{
					StoredDef def;
					if(!app.Defs.TryGetValue(requested.Guid, out def))
						throw new InvalidIdException(requested.Guid.ToString(), "Def");

					string owner = app.CheckedOutTo(def.Guid);
					if(owner != null && !IsUser(owner, user))
						throw new AlreadyCheckedOutException(def.Name, owner);
					if(owner == null)
						checkout.DefGuids.Add(def.Guid);
					checkedOut.Add(Def.Create(def.Guid, def.PublicRevision + 1, def.Type));
				}
				if(checkout.DefGuids.Count > 0)
					app.Checkouts.Add(checkout);

				string workingXml;
				if(!app.WorkingXml.TryGetValue(user.Name, out workingXml))
					workingXml = app.Latest.Xml;
				SetWorkingCopy(app, RuleApplicationDef.LoadXml(workingXml), user);
				return new CheckoutDefsResponse { CheckedOutDefs = checkedOut };
			});
		}

		/// <summary>
		/// Makes the rule application the user sends its new revision; the defs the user has
		/// checked out get new revisions and their check-outs end.
		/// </summary>
		public CheckinRuleAppResponse CheckinRuleApp(CheckinRuleAppRequest request)
		{
			return Serve(request, user =>
			{
				StoredRuleApp app = FindApp(request.AppDef.Guid);
				List<StoredCheckout> checkouts = app.Checkouts.FindAll(c => IsUser(c.Username, user));
				if(checkouts.Count == 0)
					throw new NotCheckedOutException(app.Defs[app.Guid].Id);

				var checkedOut = new HashSet<Guid>(checkouts.SelectMany(c => c.DefGuids));
				StoredRevision revision = AddRevision(app, LoadRuleApp(request.Metadata, app.Guid), user, request.Comment, checkedOut.Contains);
				DropCheckouts(app, user);
				return new CheckinRuleAppResponse { RuleAppXml = ToDefXml(revision.Xml) };
			});
		}

		/// <summary>
		/// Ends the user's check-outs on the rule application (any user's, where the request allows):
		/// all of them, answering its latest checked-in revision (none where nothing was checked out);
		/// or those of the given defs, or the one check-out set with the given id, answering the rule
		/// application as it then stands for the user.
		/// </summary>
		public UndoCheckoutResponse UndoCheckout(UndoCheckoutRequest request)
		{
			return Serve(request, user =>
			{
				StoredRuleApp app = FindApp(request.AppDef.Guid);
				bool forSet = request.CheckoutType == UndoCheckoutRequest.UndoCheckoutType.ForCheckoutId;
				List<StoredCheckout> undone = app.Checkouts.FindAll(c => (request.AllowAnyUser || IsUser(c.Username, user)) && (!forSet || c.Id == request.CheckoutId));
				if(request.CheckoutType != UndoCheckoutRequest.UndoCheckoutType.ForRuleApp)
					return new UndoCheckoutResponse { RuleAppXml = ToDefXml(UndoDefCheckouts(app, undone, guid => forSet || request.Defs.Exists(d => d.Guid == guid), user)) };
				if(undone.Count == 0)
					return new UndoCheckoutResponse();

				foreach(StoredCheckout checkout in undone)
				{
					app.Checkouts.Remove(checkout);
					app.WorkingXml.Remove(checkout.Username);
				}
				return new UndoCheckoutResponse { RuleAppXml = ToDefXml(app.Latest.Xml) };
			});
		}

		/// <summary>
		/// Ends the check-out of the defs <paramref name="undo"/> names in the check-out sets; a set
		/// left empty goes. In each owner's working copy those defs go back to their latest checked-in
		/// revision, while the defs the owner still has checked out, also within a def undone, keep
		/// their saved edits; an owner left with no check-out loses the working copy. Answers the rule
		/// application as it then stands for the user.
		/// </summary>
		private string UndoDefCheckouts(StoredRuleApp app, List<StoredCheckout> checkouts, Predicate<Guid> undo, StoredUser user)
		{
			foreach(IGrouping<string, StoredCheckout> owned in checkouts.GroupBy(c => c.Username))
			{
				List<Guid> undone = owned.SelectMany(c => c.DefGuids.FindAll(undo)).ToList();
				foreach(StoredCheckout checkout in owned)
					checkout.DefGuids.RemoveAll(undo);
				app.Checkouts.RemoveAll(c => c.DefGuids.Count == 0);

				StoredUser owner = _store.FindUser(owned.Key);
				List<Guid> kept = app.Checkouts.Where(c => IsUser(c.Username, owner)).SelectMany(c => c.DefGuids).ToList();
				string workingXml;
				if(kept.Count == 0 || !app.WorkingXml.TryGetValue(owner.Name, out workingXml))
				{
					app.WorkingXml.Remove(owner.Name);
					continue;
				}

				RuleApplicationDef saved = RuleApplicationDef.LoadXml(workingXml);
				RuleApplicationDef ruleApp = RuleApplicationDef.LoadXml(workingXml);
				foreach(Guid guid in undone)
					ruleApp = ReplaceByLatest(ruleApp, app.Defs[guid]);
				// ReplaceSchema marks the schema shared; its sharing state stays as saved.
				ruleApp.SchemaCatalogSharingState = saved.SchemaCatalogSharingState;
				// A def still checked out gets its saved edits back, unless it holds a def undone.
				foreach(RuleRepositoryDefBase def in kept.Where(guid => guid != app.Guid).Select(saved.LookupItemReturnNull).Where(d => d != null))
				{
					var within = new List<Guid>();
					def.VisitDefs(d => { within.Add(d.Guid); return true; });
					RuleRepositoryDefBase replaced = ruleApp.LookupItemReturnNull(def.Guid);
					if(replaced != null && !within.Intersect(undone).Any())
						ReplaceDef(replaced, DefXml.ToDef(DefXml.FromDef(def)));
				}
				SetWorkingCopy(app, ruleApp, owner);
			}
			string xml;
			return app.WorkingXml.TryGetValue(user.Name, out xml) ? xml : app.Latest.Xml;
		}

		/// <summary>
		/// Deletes the user's workspace on the rule application: the user's check-outs on it and the
		/// working copy.
		/// </summary>
		public DeleteWorkspaceResponse DeleteWorkspace(DeleteWorkspaceRequest request)
		{
			return Serve(request, user =>
			{
				DropCheckouts(FindApp(request.AppGuid), FindUser(new Identifier(request.UserId)));
				return new DeleteWorkspaceResponse();
			});
		}

		public GetCheckedOutDefsResponse GetCheckedOutDefs(GetCheckedOutDefsRequest request)
		{
			return Serve(request, user => new GetCheckedOutDefsResponse
			{
				Defs = _store.RuleApps.Values.SelectMany(app => app.Checkouts
					.Where(c => request.ForAllUsers || IsUser(c.Username, user))
					.Select(c =>
					{
						var info = new CheckoutInfo { Id = c.Id, Username = c.Username, Date = c.Date, Comment = c.Comment, RuleApp = Def.CreateForRuleApplication(app.Guid, app.Latest.PublicRevision) };
						foreach(Guid guid in c.DefGuids)
						{
							StoredDef def = app.Defs[guid];
							DefInfo defInfo = ToDefInfo(app, def, def.PublicRevision);
							defInfo.Key = Def.Create(def.Guid, def.PublicRevision + 1, def.Type);
							defInfo.IsCheckedOutRevision = true;
							info.Defs.Add(defInfo);
						}
						return info;
					})).ToList()
			});
		}

		/// <summary>
		/// The check-ins that made the def's revisions, by the def's public revision.
		/// </summary>
		public GetCheckinHistoryResponse GetCheckinHistoryForDef(GetCheckinHistoryRequest request)
		{
			return Serve(request, user =>
			{
				foreach(StoredRuleApp app in _store.RuleApps.Values)
				{
					StoredDef def;
					if(app.Defs.TryGetValue(request.DefGuid, out def))
						return new GetCheckinHistoryResponse { Checkins = new Dictionary<int, CheckinInfo>(def.History) };
				}
				throw new InvalidIdException(request.DefGuid.ToString(), "Def");
			});
		}
	}
}
