using System.ComponentModel;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Hidden from the editor but public; context and data for calling a method by alias name.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public interface IExecuteMethodDef
	{
		
		/// <summary>
		/// Gets the rule app - this. 
		/// </summary>
		/// <value>The rule app.</value>
        RuleApplicationDef ThisRuleApp { get; }

		/// <summary>
		/// Gets the entity.
		/// </summary>
		/// <value>The entity.</value>
        EntityDef ThisEntity { get; }

		/// <summary>
		/// Gets the rule set.
		/// </summary>
		/// <value>The rule set.</value>
        RuleSetDef ThisRuleSet { get; }

		/// <summary>
		/// Gets this definition.
		/// </summary>
		/// <value>The this definition.</value>
        RuleRepositoryDefBase ThisDefBase { get; }

		/// <summary>
		/// Gets the name of the alias.
		/// </summary>
		/// <value>The name of the alias.</value>
        string AliasName { get; }

		/// <summary>
		/// Gets the name of the method.
		/// </summary>
		/// <value>The name of the method.</value>
        string MethodName { get; }
		
		/// <summary>
		/// Gets the parameter values.
		/// </summary>
		/// <value>The parameter values.</value>
        ExecuteMethodActionParamDefCollection ParameterValues { get; }
    }
}
