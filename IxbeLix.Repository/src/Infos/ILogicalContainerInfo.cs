
/*
 * Schema context for child logic. It supplies child defaults for execution model, dependency role
 * and parallelism, decides group-key naming, and gives right-hand element ids for children.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface ILogicalContainerInfo : ISchemaContext, IInfo, Info
    {
        ContainerInfo ContainerInfo { get; }

        /// <summary>
        /// T is constrained to LogicInfo, so the new child comes back already typed as T.
        /// </summary>
        T AddNewChild<T>(string logicGroupKey) where T : LogicInfo;

        bool ChildrenCanOwnDependencies { get; }

        bool ChildrenCanRunInParallel { get; }

        ExecutionModel DefaultChildExecutionModel { get; }

        LogicDependencyRole DefaultChildLogicDependencyRole { get; }

        int MaxExecutionCount { get; }

        bool IncludeGroupKeyInChildrenFullName(string logicGroupKey);

        string GetRightHandElementId(ValueInfo forChildValueInfo);
    }
}
