/*
 * Indexes a rule application's entity-typed fields three ways: each entity's outgoing entity
 * fields, each field's target entity, and each entity's incoming referencing fields. Create fills
 * all three indexes in one pass over every entity's fields, using a name lookup it builds first.
 */
using System.Collections.Generic;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Utilities
{
    class EntityReferenceMap
    {
        private readonly Dictionary<EntityDef, List<FieldDef>> _referencesByEntity;
        private readonly Dictionary<FieldDef, EntityDef> _entitiesByReference;
        private readonly Dictionary<EntityDef, List<FieldDef>> _entityFieldsByEntity;

        /// <summary>
        /// Entities are matched by Name, and with duplicate names the later entity owns the name.
        /// Fields targeting an unknown name are left out. Example: Case.Attachments of type
        /// Attachment gives fields-of Case = [Attachments], target of Attachments = Attachment, and
        /// references-to Attachment = [Attachments].
        /// </summary>
        public static EntityReferenceMap Create(RuleApplicationDef ruleAppDef)
        {
            if (ruleAppDef == null)
            {
                throw new RuleException("RuleApp must not be null");
            }
            EntityDefCollection entities = ruleAppDef.Entities;

            int numEntities = entities.Count;

            Dictionary<string, EntityDef> entityMap = new Dictionary<string, EntityDef>(numEntities);

            Dictionary<string, List<FieldDef>> entityToReferencesMap = new Dictionary<string, List<FieldDef>>(numEntities);
            for (int i = 0; i < numEntities; i++)
            {
                EntityDef entity = entities[i];
                entityMap[entity.Name] = entity;
            }

            EntityReferenceMap erm = new EntityReferenceMap(numEntities);

            for (int i = 0; i < numEntities; i++)
            {
                EntityDef entity = entities[i];
                FieldDef[] fields = entity.GetAllFields();
                List<FieldDef> referencingEntityFields = new List<FieldDef>(fields.Length);
                for (int j = 0; j < fields.Length; j++)
                {
                    FieldDef field = fields[j];
                    if (field.DataType == DataType.Entity && entityMap.ContainsKey(field.DataTypeEntityName))
                    {
                        referencingEntityFields.Add(field);
                        erm._entitiesByReference[field] = entityMap[field.DataTypeEntityName];

                        List<FieldDef> referencesToEntity;
                        if (entityToReferencesMap.TryGetValue(field.DataTypeEntityName, out referencesToEntity))
                        {
                            referencesToEntity.Add(field);
                        }
                        else
                        {
                            referencesToEntity = new List<FieldDef>();
                            referencesToEntity.Add(field);
                            entityToReferencesMap[field.DataTypeEntityName] = referencesToEntity;
                        }
                    }
                }

                // Every entity gets an entry, empty when it has no entity fields, so
                // GetEntityFields works for any entity of this app.
                erm._entityFieldsByEntity[entity] = referencingEntityFields;
            }

            // Only entities with at least one incoming reference get an entry in
            // _referencesByEntity.
            foreach (string entityName in entityMap.Keys)
            {
                List<FieldDef> references;
                if (entityToReferencesMap.TryGetValue(entityName, out references))
                {
                    erm._referencesByEntity[entityMap[entityName]] = references;
                }
            }

            return erm;
        }

        private EntityReferenceMap(int entityCount)
        {
            _referencesByEntity = new Dictionary<EntityDef, List<FieldDef>>(entityCount);
            _entitiesByReference = new Dictionary<FieldDef, EntityDef>(entityCount);
            _entityFieldsByEntity = new Dictionary<EntityDef, List<FieldDef>>(entityCount);
        }

        /// <summary>
        /// Returns the stored list itself, so removing items from it changes the map. An entity
        /// without incoming references gets a new empty list on each call.
        /// </summary>
        public List<FieldDef> GetReferences(EntityDef entity)
        {
            List<FieldDef> references;
            return (_referencesByEntity.TryGetValue(entity, out references)) ? references : new List<FieldDef>();
        }

        public List<FieldDef> GetEntityFields(EntityDef entity)
        {
            return _entityFieldsByEntity[entity];
        }

        /// <summary>
        /// Throws KeyNotFoundException for a field Create did not record, such as a non-entity
        /// field.
        /// </summary>
        public EntityDef GetEntityForReference(FieldDef reference)
        {
            return _entitiesByReference[reference];
        }
    }
}
