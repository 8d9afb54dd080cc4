namespace IxbeLix.Repository.RuleElements
{
    /// <summary>
    /// A SQL query with parameters, column mappings and how results are assigned.
    /// </summary>
    internal interface IExecuteSqlQueryDef
	{
		
		/// <summary>
		/// Gets the SQL query def.
		/// </summary>
		/// <value>The SQL query def.</value>
        SqlQueryDef SqlQueryDef { get; }

		/// <summary>
		/// Gets or sets the parameter values.
		/// </summary>
		/// <value>The parameter values.</value>
        ExecuteSqlQueryActionParameterValueDefCollection ParameterValues { get; set; }

		/// <summary>
		/// Gets or sets the query return assign to.
		/// </summary>
		/// <value>The query return assign to.</value>
        string QueryReturnAssignTo { get; set; }

		/// <summary>
		/// Gets or sets the default return value.
		/// </summary>
		/// <value>The default return value.</value>
        string DefaultReturnValue { get; set; }

		/// <summary>
		/// Gets or sets the SQL query.
		/// </summary>
		/// <value>The SQL query.</value>
        string SqlQuery { get; set; }

		/// <summary>
		/// Gets or sets the column mappings.
		/// </summary>
		/// <value>The column mappings.</value>
        NameExpressionPairDefCollection ColumnMappings { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [return first row].
		/// </summary>
		/// <value><c>true</c> if [return first row]; otherwise, <c>false</c>.</value>
        bool ReturnFirstRow { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to [append to target collection].
		/// </summary>
		/// <value><c>true</c> if [append to target collection]; otherwise, <c>false</c>.</value>
        bool AppendToTargetCollection { get; set; }
    }
}
