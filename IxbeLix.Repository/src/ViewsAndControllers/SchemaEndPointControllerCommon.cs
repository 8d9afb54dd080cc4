/*
 * Applies an edited schema endpoint to its rule application. Apply first saves any unsaved view
 * edits, then renames existing entities and fields to their new names, then calls the rule app's
 * ApplySchema. If the rule app asks for it, Apply then deletes entities that were selected when
 * the controller was built but are gone now. The controller's OnEntryEntityDefsInfo snapshot is
 * the "before" state for both the rename step and the orphan step. The controller must also be a
 * RuleDefController, because it is cast to one.
 */
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.SchemaOperations;

namespace IxbeLix.Repository.ViewsAndControllers
{
	internal static class SchemaEndPointControllerCommon
	{
		public static IEnumerable<string> Apply(ISchemaEndPoint model, ISchemaEndpointControllerInternal controller)
		{
			// The cast fails unless the controller derives from RuleDefController. The save is
			// skipped when no view is attached or when a save has already happened.
			if (((RuleDefController)controller).View != null && ! ((RuleDefController)controller).IsAlreadySaved)
				((RuleDefController)controller).Save();
			// Renames run before ApplySchema, so the rule app's defs already carry the new names
			// when the schema is applied.
			SyncUpNameChanges(model, controller);
			if (((RuleRepositoryDefBase)model).ThisRuleApp == null)
				throw new RuleException(string.Format("Schema def '{0}' must be part of a ruleapp to Apply.", model.Name));
			List<string> actionsTaken = ((RuleRepositoryDefBase)model).ThisRuleApp.ApplySchema(model).ToList();
			RuleApplicationDef ruleAppDef = ((EndPointDef)model).GetRuleApp();
			
			// Compares the on-entry snapshot with the current info; entities renamed by
			// SyncUpNameChanges keep matching under their new name.
			if (ruleAppDef.RemoveOrphanedSchemaEntities)
				actionsTaken.AddRange(RemoveOrphanedEntities(controller.OnEntryEntityDefsInfo.EntityDefInfos, model.EntityDefsInfo.EntityDefInfos, ruleAppDef));
			return actionsTaken;
		}
		/// <summary>
		/// For each currently selected entity that SchemaUtils matches to a prior entry, renames
		/// the rule app's entity from its prior name to its current name, then does the same for
		/// its selected fields.
		/// </summary>
		private static void SyncUpNameChanges(ISchemaEndPoint model, ISchemaEndpointControllerInternal controller)
		{
			List<EntityDefInfo> priorEntityDefInfos = new List<EntityDefInfo>(controller.OnEntryEntityDefsInfo.EntityDefInfos);
			IEnumerable<EntityDefInfo> currentSelectedEntityDefInfos = model.EntityDefsInfo.EntityDefInfos.Where(entity=>entity.IsSelected);
			foreach (EntityDefInfo currentEntityDefInfo in currentSelectedEntityDefInfos)
			{
				EntityDefInfo matchingPriorEntityDefInfo;
				if (SchemaUtils.TryMatchEntityDefInfo(priorEntityDefInfos, currentEntityDefInfo, out matchingPriorEntityDefInfo))
				{
					// Looks the entity up by its prior name, because the rule app still holds the
					// old name at this point; a null result skips the whole entity.
					EntityDef entity=model.ThisRuleApp.Entities[matchingPriorEntityDefInfo.Name];
					if (entity != null)
					{
						if (matchingPriorEntityDefInfo.Name != currentEntityDefInfo.Name)
							entity.Name = currentEntityDefInfo.Name;
						// Records the prior fields already matched, so one prior field cannot be
						// matched to two current fields.
						HashSet<FieldDefInfo> priorFieldDefInfosAlreadyMatched = new HashSet<FieldDefInfo>();
						foreach (FieldDefInfo currentFieldDefInfo in currentEntityDefInfo.Fields)
						{
							if (!currentFieldDefInfo.IsSelected)
								continue;
							// Fields that SchemaUtils reports as model group collections are left
							// out of rename matching.
							if (SchemaUtils.FieldIsModelGroupCollection(currentFieldDefInfo))
								continue;
							FieldDefInfo matchingPriorFieldDefInfo;
							if (SchemaUtils.TryMatchFieldDefInfo(matchingPriorEntityDefInfo, currentFieldDefInfo, priorFieldDefInfosAlreadyMatched, out matchingPriorFieldDefInfo))
							{
								priorFieldDefInfosAlreadyMatched.Add(matchingPriorFieldDefInfo);
								if (matchingPriorFieldDefInfo.Name != currentFieldDefInfo.Name)
								{
									// Looks the field up under its prior name in the entity; a
									// field that is not present is silently left alone.
									FieldDef field = entity.Fields[matchingPriorFieldDefInfo.Name];
									if (field != null)
										field.Name = currentFieldDefInfo.Name;
								}
							}
						}
					}
				}
			}
		}
		public static void CheckAllSelectedDependentEntities(ISchemaEndPoint model, EntityDefInfo aJustSelectedEntity)
		{
			// Marks the entity as selected before asking SchemaUtils to select the entities that
			// depend on it.
			aJustSelectedEntity.IsSelected = true;
			SchemaUtils.CheckAllSelectedDependentEntities(model.EntityDefsInfo, aJustSelectedEntity);
		}
		/// <summary>
		/// Removes the entities this schema made (selected on entry) that are no longer in it.
		/// </summary>
		private static IEnumerable<string> RemoveOrphanedEntities(EntityDefInfoCollection priorEntities, EntityDefInfoCollection newEntities, IContainsEntities ruleAppDef)
		{
			List<string> messages=new List<string>();
			// The list is copied into an array first because entities are removed from the same
			// collection inside the loop. For example, with A and B selected on entry and only B
			// present now, A is removed and B stays. Entities that were not selected on entry are
			// never touched.
			foreach (EntityDef entity in ruleAppDef.Entities.Cast<EntityDef>().Where(entity=>priorEntities[entity.Name]?.IsSelected == true && !newEntities.Contains(entity.Name)).ToArray())
			{
				ruleAppDef.Entities.Remove(entity);
				messages.Add(string.Format("Entity '{0}' was orphaned and removed from the schema.", entity.Name));
			}
			return messages;
		}
	}
}
