/*
 * Describes a value held in a container. It covers the value's data type, parent containers,
 * ordering numbers (ring number, intra-ring sequence, load sequence, element ordinal), bound
 * member name, value-changed actions, and flags for dirty marking, storing results and assignment.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Vocabulary;
using System.ServiceModel;
using System.ComponentModel.DataAnnotations;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IValueInfo : IInfo, IExecutableInfo
    {
      ISourceDefInfo SourceDefInfo { get; }
      IDataTypeInfo DataType { get; }
      /// <summary>
      /// The logical parent is exposed both as an id and as a resolved container, separately from
      /// ParentContainer.
      /// </summary>
      int LogicalParentContainerInfoId { get; }
      IContainerInfo ParentContainer { get; }
      int RingNumber { get; }
      int IntraRingSequence { get; }
      bool IsMarkedAsTempField { get; }
      string BoundMemberName { get; }
      IValueInfoOnValueChangedActionsCollection OnValueChangedActions { get; }
      bool OnValueChangedActions_HasMembers { get; }
      string LogicalGroupKey { get; }
      int LoadSequence { get; }
      int ElementOrdinal { get; }
      bool IsMetric { get; }
      ILogicalContainerInfo LogicalParentContainer { get; }
      bool DependencyPublisher { get; }
      MarkDirtyBehavior MarkDirtyBehavior { get; }
      bool ShowRuleValueChangeMessage { get; }
      bool StoresExecutionResult { get; }
      bool IsAssignable { get; }

    }
}
#pragma warning restore 1591
