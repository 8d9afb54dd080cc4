namespace IxbeLix.Repository.RuleElements
{
    /// <summary>
    /// Names the calculation to run and the parameter values passed to it.
    /// </summary>
    public interface IExecuteActionDef
    {
		
		/// <summary>
		/// Gets or sets the target calculation.
		/// </summary>
		/// <value>The target.</value>
        CalcDef Target { get; set; }

		/// <summary>
		/// Gets or sets the name of the target.
		/// </summary>
		/// <value>The name of the target.</value>
        string TargetName { get; set; }
		
		/// <summary>
		/// Gets or sets the parameter values.
		/// </summary>
		/// <value>The parameter values.</value>
        ExecuteActionParamDefCollection ParameterValues { get; set; }


		/// <summary>
		/// Gets the synced parameter values.
		/// </summary>
		/// <returns></returns>
		ExecuteActionParamDefCollection GetSyncedParameterValuesList();
    }
}
