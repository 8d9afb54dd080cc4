/*
 * One template placeholder: its name and the source expression for it.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ITemplatedLogicPlaceholderInfo : IInfo
    {
      string PlaceholderName { get; }
      string PlaceholderSourceExpression { get; }

    }
}
#pragma warning restore 1591
