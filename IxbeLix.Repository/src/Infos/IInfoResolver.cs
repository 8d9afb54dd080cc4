/*
 * Maps int info ids and Guid container or definition ids to names, source def ids, display text
 * and info objects. It also exposes the rule application identity, caches state container info and
 * creates trace events. Unlike most types here, it does not derive from IInfo.
 */
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using System;

namespace IxbeLix.Repository.Infos
{
    internal interface IInfoResolver
    {
        Guid ResolveSourceDefId(int infoId);

        string ResolveInfoName(int infoId);

        string RuleApplicationName { get; }

        Guid RuleApplicationDefId { get; }

        Guid RuleApplicationInfoId { get; }

        IInfo ResolveInfo(int infoId);

        RuleApplicationDef GetRuleApplicationDef();

        /// <summary>
        /// As with any out parameters, implementations must assign both outputs on every return,
        /// including a false one.
        /// </summary>
        bool IsBLRuleElement(int infoId, out Guid containerDefId, out bool isSyntheticLanguageRule);

        string ResolveDefContainerName(Guid containerDefId);

        /// <summary>
        /// Only the parent event id, root frame and activity type are required; the rest default to
        /// null, false or default(Guid).
        /// </summary>
        TraceEvent CreateTraceEvent(int parentEventId, ITraceFrame rootFrame, TraceActivityType activityType, string displayNameOverride = null, string result = null, bool valueChanged = false, Guid languageRuleDefId = default(Guid), Guid legacyDecisionTableDefId = default(Guid));

        string ResolveStateContainerName(Guid containerId);

        string ResolveDefDisplayText(Guid defId);

        string ResolveStateId(Guid containerId, int infoId);

        void CacheStateContainerInfo(Guid containerId, IContainerInfo containerInfo, int typeLoadSequence);

        string ResolveAuthoringContext(ILogicalContainerInfo logicalContainerInfo);

        string ResolveDefName(ILogicInfo logicInfo);

        bool IsDecisionTableRuleElement(int infoId, out Guid legacyDecisionTableDefId);
    }
}
