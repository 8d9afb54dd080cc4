/*
 * Kinds of relation between defs. Members 0 to 21 come in adjacent pairs named for the two
 * directions of one relation, such as Consumes 0 and ConsumedBy 1, or BoundTo 18 and Binds 19.
 */
namespace IxbeLix.Repository.Infos
{
    public enum DefUsageType
    {
        Consumes,
        ConsumedBy,
        ChildOf,
        ParentOf,
        Updates,
        UpdatedBy,
        Executes,
        ExecutedBy,
        Activates,
        ActivatedBy,
        Deactivates,
        DeactivatedBy,
        Invalidates,
        InvalidatedBy,
        BoundTo,
        Binds,
        CategoryOf,
        HasCategoryMember,
        Classifies,
        ClassifiedBy,
        UsesType,
        TypeUsedBy,
        /// <summary>
        /// References that do not make one def depend on another.
        /// </summary>
        Citation,
        /// <summary>
        /// From here on, members have no paired counterpart.
        /// </summary>
        PostAction,
        PreAction,
        EntitySchemaSchema,
        EntitySchemaEntity,
        EntitySchemaVocabulary,
        EntitySchemaAttribute,
        RepositoryAnnotation,
        TestScenarioEntityDataSchemaErrorPatch,
        DependencyOrphanedByDeletionOfDependentArtifact
    }
}
