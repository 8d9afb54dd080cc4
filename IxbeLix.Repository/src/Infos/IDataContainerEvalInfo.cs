/*
 * Evaluation contract for a container drawn from a data source. It exposes the IDataInfo source
 * and evaluations for the source name, effective date and created date. It also exposes
 * pass-through parameters, with a flag telling whether any exist.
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
using System.Xml.Serialization;
using IxbeLix.Common;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
    internal interface IDataContainerEvalInfo : IEvalInfo, IInfo
    {
        IDataInfo SourceInfo { get; }
        IEvalInfo SourceNameEval { get; }
        IEvalInfo EffectiveDateEval { get; }
        IEvalInfo CreatedDateEval { get; }
        IDataContainerEvalInfoPassThroughParametersCollection PassThroughParameters { get; }
        bool PassThroughParameters_HasMembers { get; }
    }
}
