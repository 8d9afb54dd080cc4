/*
 * Action contract for adding a collection member. It adds the Action evaluation and a flag for
 * whether member assignments exist. Its base list repeats IActionInfo's own bases exactly; C#
 * allows that, and it adds nothing.
 */
using System;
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
    internal interface IAddCollectionMemberActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, IExecutableInfo, ITraceEventInfo
    {
        IEvalInfo Action { get; }
        bool MemberAssignments_HasMembers { get; }

    }
}
