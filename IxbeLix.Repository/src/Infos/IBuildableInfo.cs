/*
 * Contract for infos that build themselves. Build receives the running BuildEngine and the current
 * BuildTaskFrame. Because the interface also extends IBuildErrorOwner, every implementer must meet
 * that contract too.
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
using System.Diagnostics.CodeAnalysis;

namespace IxbeLix.Repository.Infos
{
    internal interface IBuildableInfo : IInfo, IxbeLix.Repository.Infos.Builders.IBuildErrorOwner
    {
        void Build(IxbeLix.Repository.Infos.Builders.BuildEngine engine, IxbeLix.Repository.Infos.Builders.BuildTaskFrame taskFrame);
    }
}
