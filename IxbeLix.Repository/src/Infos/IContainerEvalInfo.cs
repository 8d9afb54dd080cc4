/*
 * Evaluation contract that adds a reference to an IContainerInfo to IEvalInfo. This links an
 * evaluation to the container definition it concerns.
 */
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using System.Reflection.Emit;
using IxbeLix.Repository.Serialization;
using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime;
using IxbeLix.Common;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
    internal interface IContainerEvalInfo : IEvalInfo, IInfo
    {
        IContainerInfo ContainerInfo { get; }
    }
}
