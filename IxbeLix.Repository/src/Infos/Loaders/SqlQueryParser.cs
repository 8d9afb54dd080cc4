/*
 * Splits a simple SELECT … FROM query into field names, a table name and optional WHERE and ORDER
 * BY text using regular expressions. ParseQuery throws BuildException when the text does not have
 * the SELECT-FROM form or names no field. ParseQueryTableName runs the same parse and keeps only
 * the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Infos.Loaders
{
	internal static class SqlQueryParser
	{
		internal static string ParseQueryTableName(string query)
		{
			string[] requestedFields;
			string tableName, whereExpression, orderBy;
			ParseQuery(query, out requestedFields, out tableName, out whereExpression, out orderBy);
			return tableName;
		}

		internal static void ParseQuery(string query, out string[] requestedFields, out string tableName, out string whereExpression, out string orderBy)
		{
			var match = _inlineSqlPattern.Match(query);
			if (!match.Success)
				throw new BuildException(AuthoringErrorMessages.Factory.SqlQueryNotMatchSelectFromPattern());

			var requestedFieldsList = new List<string>();
			// Field tokens are runs without whitespace or commas, so 'a, b ,c' gives a, b and c,
			// while an expression that contains spaces splits into several fields.
			var fieldMatch = _inlineSqlPatternFieldList.Match(match.Groups[1].Value);
			if (!fieldMatch.Success)
				throw new BuildException(AuthoringErrorMessages.Factory.SqlQueryMustHaveAtLeastOneSelectField());
			while (fieldMatch.Success)
			{
				requestedFieldsList.Add(fieldMatch.Groups[1].Value);
				fieldMatch = fieldMatch.NextMatch();
			}
			requestedFields = requestedFieldsList.ToArray();
			// The field group is greedy, so when FROM appears more than once, the last FROM
			// followed by a token decides the table name.
			tableName = match.Groups[2].Value;
			whereExpression = null;
			var whereMatch = _inlineSqlPatternWhere.Match(match.Groups[3].Value);
			if (whereMatch.Success)
			{
				// ORDER BY text found inside the WHERE text is cut off. Its leading whitespace
				// belongs to the match, so 'x=1 ORDER BY y' leaves the WHERE expression as 'x=1'.
				var orderByMatch = _inlineSqlPatternOrderBy.Match(whereMatch.Groups[2].Value);
				if (orderByMatch.Success)
					whereExpression = whereMatch.Groups[2].Value.Substring(0, orderByMatch.Index);
				else
					whereExpression = whereMatch.Groups[2].Value;
				whereExpression = whereExpression.Replace("\r", " ").Replace("\n", " ");
			}
			orderBy = null;
			// ORDER BY is searched again across the whole remainder, so it is found with or
			// without a WHERE clause; for 'FROM T WHERE x=1 ORDER BY y' this gives 'y'.
			var orderByMatch2 = _inlineSqlPatternOrderBy.Match(match.Groups[3].Value);
			if (orderByMatch2.Success)
			{
				orderBy = orderByMatch2.Groups[2].Value.Replace("\r", " ").Replace("\n", " ");
			}
		}

		//Group 1 == fields; Group 2 == table name; Group 3 = additions (WHERE Clause(Group 1), ORDER BY Clause(Group 2))
		private static Regex _inlineSqlPattern = new Regex(@"^\s*SELECT\s+(.*)\s+FROM\s+([^\s]+)\s*(.*)$",
			RegexOptions.IgnoreCase | RegexOptions.Singleline);

		private static Regex _inlineSqlPatternWhere = new Regex(@"\s*(WHERE)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static Regex _inlineSqlPatternOrderBy = new Regex(@"\s*(ORDER\s+BY)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static Regex _inlineSqlPatternFieldList = new Regex(@"\s*([^\s,]+)\s*,{0,1}", RegexOptions.IgnoreCase | RegexOptions.Singleline); //Matches 'field' substring without trailing commas/whitespace
	}
}
