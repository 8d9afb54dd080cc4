namespace IxbeLix.Repository.RuleElements
{
    /// <summary>
    /// Context and call data for running a JavaScript function from a rule.
    /// </summary>
    internal interface IExecuteJavaScriptFunctionDef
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
		/// Gets the name of the function.
		/// </summary>
		/// <value>The name of the function.</value>
        string FunctionName { get; }
		
		/// <summary>
		/// Gets the parameter values.
		/// </summary>
		/// <value>The parameter values.</value>
        ExecuteJavaScriptFunctionActionParamDefCollection ParameterValues { get; }
    }
}
