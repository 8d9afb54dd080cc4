// ReSharper disable once CheckNamespace
namespace IxbeLix.Repository
{
	using Expressions;

	/// <summary>
	/// Ref parameters let the handler flag a change and return updated culture state.
	/// </summary>
	internal delegate void UpgraderRefactorCallback(RuleRepositoryDefBase refactorPoint, Expression expression, ref bool changedExpression, ref CultureState cultureState);
}
