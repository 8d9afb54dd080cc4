using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.ViewsAndControllers;
using System.Collections.Generic;

namespace IxbeLix.Repository.Utilities
{
	class CircularReferenceHandler
	{
		/// <summary>
		/// Returns fields that close a cycle back to the entity: its own self-typed fields, plus
		/// for each other reference a field found along a path toward an entity that references it.
		/// Temporary-state fields are ignored.
		/// </summary>
		internal static FieldDef[] GetFieldsCausingCircularRef(EntityDef entity, List<EntityDef> recursedEntList, EntityReferenceMap entRefMap)
		{
			List<FieldDef> validRefFields = new List<FieldDef>();
			
			// This is the map's own list, so the Remove calls below alter the map for later
			// callers.
			List<FieldDef> unprocessedRefFields = entRefMap.GetReferences(entity);
			List<FieldDef> entityFields = entRefMap.GetEntityFields(entity);
			
			//first go through Entity's fields that are References to an Entity of the same type. 
			foreach (FieldDef fDef in entityFields)
			{
				if (fDef.StateLocation != StateLocation.TemporaryState)
				{
					if (fDef.DataTypeEntityName == entity.Name)
					{
						validRefFields.Add(fDef);
						unprocessedRefFields.Remove(fDef);
					}
				}
			}

			//if there are references from entities of other types back into the initial entity type.  e.g. Case-->Attachment, and Attachment-->Case
			if (unprocessedRefFields.Count > 0)
			{
				//then go through all entity fields and find entity references 
				foreach (FieldDef fDef in entityFields)
				{
					if (fDef.StateLocation != StateLocation.TemporaryState)
					{
						// Each outgoing field gets its own copy of the visited list so branches do
						// not block one another.
						List<EntityDef> recEntList = new List<EntityDef>(recursedEntList);
						EntityDef entInRef = entRefMap.GetEntityForReference(fDef);
						if (!recEntList.Contains(entInRef))
						{
							FieldDef fld = RecurseEntityFields(entInRef, unprocessedRefFields, recEntList, entRefMap);
							if (fld != null)
							{
								validRefFields.Add(fld);
							}
						}

					}
				}
			}

			return validRefFields.ToArray();
		}

		//---------helper method that does the recursion the EntityFields.
		private static FieldDef RecurseEntityFields(EntityDef entity, List<FieldDef> fieldsRefEnt, List<EntityDef> recursedEntListforField, EntityReferenceMap entRefMap)
		{
			List<FieldDef> entFields = entRefMap.GetEntityFields(entity);

			foreach (FieldDef fDef in entFields)
			{
				if (fDef.StateLocation != StateLocation.TemporaryState)
				{
					foreach (FieldDef unPFGef in fieldsRefEnt)
					{
						// Matches by target type name, so the first field pointing at an entity
						// type that also references the start entity ends the search.
						if (fDef.DataTypeEntityName == unPFGef.DataTypeEntityName)
						{
							return fDef;
						}
					}
					EntityDef entInRef = entRefMap.GetEntityForReference(fDef);
					if (!recursedEntListforField.Contains(entInRef))
					{
						recursedEntListforField.Add(entInRef);
						// Follows each unvisited branch in turn and returns the first field found,
						// trying later fields when a branch yields null.
						FieldDef found = RecurseEntityFields(entInRef, fieldsRefEnt, recursedEntListforField, entRefMap);
						if (found != null)
						{
							return found;
						}
					}
				}				
			}

			return null;
		}
	}
}
