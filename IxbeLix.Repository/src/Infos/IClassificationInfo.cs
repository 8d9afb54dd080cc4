/*
 * Field contract for a classification. It adds the classification name and the owner's info id to
 * IFieldInfo. The owner is given as an integer id, not as an object reference.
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
    internal interface IClassificationInfo : IFieldInfo, IValueInfo, IInfo, IExecutableInfo
    {
        int ClassificationOwnerInfoId { get; }
        string ClassificationName { get; }
    }
}
