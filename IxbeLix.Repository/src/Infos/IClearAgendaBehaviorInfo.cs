/*
 * Defines AgendaClearMode, either Everything or NoContainers, and an internal contract that pairs
 * a mode with BelowRingNumber. Everything is 0, so an unset mode reads as Everything.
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
    public enum AgendaClearMode
    {
        Everything
        , NoContainers
    }

    internal interface IClearAgendaBehaviorInfo : IInfo
    {
        int BelowRingNumber { get; }
        AgendaClearMode ClearMode { get; }
    }
}
