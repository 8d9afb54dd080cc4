/*
 * Holds the effective date and created date expressions, as strings, for version selection.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IVersionSelectionFormulasInfo : IInfo
    {
      string EffectiveDateExpression { get; }
      string CreatedDateExpression { get; }

    }
}
#pragma warning restore 1591
