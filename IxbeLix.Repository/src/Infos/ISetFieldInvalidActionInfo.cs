/*
 * Marks a field invalid using a message eval. Its IsAutoRetractable and RetractionLogic members
 * match ISupportAutoRetract, and the retract-field-invalid info points back to this type.
 */
using IxbeLix.Repository.EndPoints;
using System.ComponentModel.DataAnnotations;
using IxbeLix;
using IxbeLix.Repository.Vocabulary;
using System.Security.Cryptography;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISetFieldInvalidActionInfo : IActionInfo
    {
      bool IsAutoRetractable { get; }
      ILogicInfo RetractionLogic { get; }
      IEvalInfo MessageEvalInfo { get; }
      IEvalInfo TargetFieldEvalInfo { get; }
      IEvalInfo TargetIsInvalidFieldEvalInfo { get; }

    }
}
#pragma warning restore 1591
