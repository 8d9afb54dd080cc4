/*
 * A vocabulary info that holds a collection of expression templates and a flag for whether it has
 * any.
 */
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IVocabularyInfo : IInfo
    {
      IVocabularyInfoExpressionTemplatesCollection ExpressionTemplates { get; }
      bool ExpressionTemplates_HasMembers { get; }

    }
}
#pragma warning restore 1591
